using System.Collections;

namespace Common.Framework.Document
{
	/// <summary>
	/// Collects the results of a search through document items
	/// </summary>
	public interface ISearch
	{
		/// <summary>
		/// The text being searched for
		/// </summary>
		string SearchText { get; }

		/// <summary>
		/// Add a found result
		/// </summary>
		void Add(SearchResult result);

		/// <summary>
		/// Search through each of the given items
		/// </summary>
		void SearchFor(IEnumerable items);

		/// <summary>
		/// Search through the given item
		/// </summary>
		void SearchFor(IDocumentItem item);
	}
}
