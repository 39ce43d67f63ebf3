namespace Common.Framework.Document
{
	/// <summary>
	/// One item found by a search, with the text that matched
	/// </summary>
	public class SearchResult
	{
		public SearchResult(IDocumentItem item, string text)
		{
			Item = item;
			Text = text;
		}

		public IDocumentItem Item { get; private set; }

		public string Text { get; private set; }
	}
}
