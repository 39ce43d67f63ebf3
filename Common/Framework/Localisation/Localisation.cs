using System.Resources;
using System.Windows.Forms;
using Common.Framework.CommandStack;
using Common.Framework.Document;

namespace Common.Framework.Localisation
{
	public interface ILocalizable
	{
		/// <summary>
		/// The culture has been changed - this method should instruct this item
		/// to reload its resources to get the text associated with the new culture...
		/// </summary>
		void CultureChanged();
	}

	/// <summary>
	/// Provides string and object resources by name, with strings that can
	/// also be set in memory.
	/// </summary>
	public interface IResourceManager
	{
		string GetString(string resourceName);

		void SetString(string resourceName, string text);

		object GetObject(string resourceName);
	}
}
