/*
 * Event data holding the item selected in a project node, set once by its constructor.
 */
using System;

namespace MAT.Document
{
    public class ProjectNodeSelectionEventArgs : EventArgs
    {
        public readonly object SelectedItem;

        internal ProjectNodeSelectionEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }
    }

}
