namespace Common.Framework.Document
{
	/// <summary>
	/// A top-level item of a document, held in Document.Sections
	/// </summary>
	public interface IDocumentSection : IDocumentItem
	{
	}
}
