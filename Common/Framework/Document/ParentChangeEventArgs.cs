using System;

namespace Common.Framework.Document
{
	/// <summary>
	/// An item was moved from one parent to another
	/// </summary>
	public class ParentChangeEventArgs : EventArgs
	{
		public ParentChangeEventArgs(IDocumentItem oldParent, IDocumentItem newParent)
		{
			OldParent = oldParent;
			NewParent = newParent;
		}

		public IDocumentItem OldParent { get; private set; }

		public IDocumentItem NewParent { get; private set; }
	}
}
