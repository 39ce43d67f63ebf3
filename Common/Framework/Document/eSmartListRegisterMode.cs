using System;

namespace Common.Framework.Document
{
	/// <summary>
	/// What a smart list registers with
	/// </summary>
	[Flags]
	public enum eSmartListRegisterMode : int
	{
		CommandStack = 1,
		DocumentCommands = 2,

		/// <summary>
		/// Items that have a parent already keep it
		/// </summary>
		NoParent = 4,

		/// <summary>
		/// The list's items may also be listed elsewhere
		/// </summary>
		Multiple = 8,

		/// <summary>
		/// Moving an item in or out of the list is undone with its parent
		/// </summary>
		UndoParent = 16,

		/// <summary>
		/// Changes of the list count as changes of the document
		/// </summary>
		TrackModifications = 32,
	}
}
