/*
 * Passes a grid item's control to event handlers, with flags that tell the handler whether to
 * clear the existing selection and whether to select that item.
 */
using System;
using System.Windows.Forms;


namespace Common.Controls
{
	public class GridEventArgs : EventArgs
	{
		public readonly bool ClearSelection;
		public readonly bool  Select;
		public IGridItem GridItem { get { return GridItemControl.GridItem; } }
		public readonly IGridItemControl GridItemControl;

		/// <summary>
		/// Both flags default to true here.
		/// </summary>
		public GridEventArgs(IGridItemControl Item)
		{
			GridItemControl = Item;
			ClearSelection = true;
			Select = true;
		}

		public GridEventArgs(bool clearSelection, bool select, IGridItemControl Item)
		{
			GridItemControl = Item;
			ClearSelection = clearSelection;
			Select = select;
		}
	}     
}
