using System;

namespace Common.Framework.Document
{
	/// <summary>
	/// States of a document item that its visualizers may need to know
	/// </summary>
	[Flags]
	public enum DocumentItemState
	{
		None = 0,

		/// <summary>
		/// The item is being read from XML
		/// </summary>
		Loading = 1
	}
}
