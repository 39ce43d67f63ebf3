/*
 * A scrolling drop target that owns a grid controller and a grid. It turns dropped palette entries
 * into new items and keeps a selection list in step with the item controls. A drop looks up a
 * public static CreateInstance(object, IToolListItem, Point) on the entry's class type and invokes
 * it with this surface, the entry and the drop point. Controls that the controller reports as
 * added join the component container and are selected while that creation runs. The SelectedItems
 * list's add and remove events bring controls to the front and raise SelectedItemsChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace Common.Controls
{
	public class Workbook : ScrollableControl, IGridOwnerControl, IGridControl
	{
		/// <summary>
		/// True only while CreateGridControl runs, so that controls added during that call start
		/// out selected.
		/// </summary>
		bool bAddingItem;
		private System.ComponentModel.IContainer components;
		private GridController mGridController;
		private Grid mGrid;

		#region GridController and Grid

		public GridController GridController
		{
			get { return mGridController; }
		}
		public Grid Grid
		{
			get { return mGrid; }
		}
		/// <summary>
		/// Always false here. When an override returns true, drags show no effect and drops fall
		/// through to the base handling.
		/// </summary>
		public virtual bool IsLocked
		{
			get { return false; }
		}
		protected Color GridColor
		{
			set { mGrid.Color = value; }
		}
		protected Size GridSize
		{
			set { mGrid.Size = value; }
		}
		protected bool GridEnabled
		{
			set { mGrid.Enable = value; }
		}
		protected bool GridVisible
		{
			set { mGrid.Visible = value; }
		}

		#endregion

		public Workbook()
		{
			InitializeComponent();
			AllowDrop = true;
			mGridController.GridItemControlAdded += new ControlEventHandler(GridController_ControlAdded);
			mGridController.GridItemControlRemoved += new ControlEventHandler(GridController_ControlRemoved);
			SetStyle(ControlStyles.Selectable, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			// InitializeComponent sets GridControl to null, so the grid is bound to this surface
			// only after that setup has run.
			mGrid.GridControl = this;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			mGridController.Owner = this;
		}
		protected void GridController_ControlAdded(object sender, ControlEventArgs e)
		{
			IGridItemControl gbkControl = e.Control as IGridItemControl;
			// Added item controls join the component container, so disposing this surface disposes
			// them as well.
			components.Add(e.Control);
			if (bAddingItem == true)
				gbkControl.GridItem.Selected = true;
		}
		protected void GridController_ControlRemoved(object sender, ControlEventArgs e)
		{
			IGridItemControl gbkControl = e.Control as IGridItemControl;
			gbkControl.GridItem.Selected = false;
			components.Remove(e.Control);
		}
		protected override void OnEnter(EventArgs e)
		{
			SetSelectionContainer(SelectedItems);
			base.OnEnter(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press on the surface itself clears the selection and passes on the now empty list.
			if (SelectedItems != null)
			{
				SelectedItems.Clear();
				SetSelectionContainer(SelectedItems);
			}
			base.OnMouseDown(e);
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if (IsLocked == false)
			{
				// Only the first data format is read; for a palette drag, that format holds the
				// entry control itself.
				IToolListItem toolListItem = e.Data.GetData(e.Data.GetFormats()[0]) as IToolListItem;
				if (toolListItem != null)
					if (toolListItem.CanDroppedIntoContainer(this.GetType()) == true)
					{
						e.Effect = DragDropEffects.Copy;
						return;
					}
			}
			base.OnDragOver(e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if (IsLocked == false)
			{
				IToolListItem toolListItem = e.Data.GetData(e.Data.GetFormats()[0]) as IToolListItem;
				if (toolListItem != null)
					if (toolListItem.CanDroppedIntoContainer(this.GetType()) == true)
					{
						// Drag coordinates are in screen space, so PointToClient converts them and
						// the new item is created at the cursor position on this surface.
						CreateGridControl(this, toolListItem, this.PointToClient(new Point(e.X, e.Y)));
						return;
					}
			}
			base.OnDragDrop(e);
		}

		public void CreateGridControl(Control parent, IToolListItem toolListItem, Point location)
		{
			// If the class has no public static method with exactly this signature, the drop does
			// nothing.
			System.Reflection.MethodInfo method = toolListItem.Attribute.ClassType.GetMethod("CreateInstance",
				 System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static,
				 null, new System.Type[] { typeof(System.Object), typeof(IToolListItem), typeof(Point) }, null);

			if (method != null)
			{
				bAddingItem = true;
				// The selection is cleared before creation, so the controls added during it, which
				// are marked Selected, are the only ones chosen.
				SelectedItems.Clear();

				Common.Framework.Document.IDocumentItem di = method.Invoke(null, new object[] { GetThisObject(), toolListItem, location }) as Common.Framework.Document.IDocumentItem;
				// The created document item's visual is looked up in VisualizerStore and is
				// focused only if it is a Control.
				Control ctl = Common.Framework.Document.VisualizerStore.Get(di) as Control;
				if (ctl != null)
					ctl.Focus();
				bAddingItem = false;
			}
		}
		protected virtual object GetThisObject()
		{
			return this;
		}

		/// <summary>
		/// Linear scan of the controller's controls; returns null when no control wraps the given
		/// item.
		/// </summary>
		protected IGridItemControl GetGridItemControl(IGridItem GridItem)
		{
			foreach (Control ctl in mGridController.Controls)
			{
				IGridItemControl gbkCtl = ctl as IGridItemControl;
				if (gbkCtl != null)
					if (gbkCtl.GridItem == GridItem)
						return gbkCtl;
			}
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// Setting SelectedItems to null unhooks the list's ItemAdded and ItemRemoved handlers.
			SelectedItems = null;
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mGridController = new GridController(this.components);
			this.mGrid = new Grid();
			this.SuspendLayout();
			this.mGridController.ItemSelected += new EventHandler<GridEventArgs>(this.OnGridItemSelected);
			this.mGrid.GridControl = null;
			this.mGrid.GridController = this.mGridController;
			this.AutoScrollMinSize = new System.Drawing.Size(50, 50);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ResumeLayout(false);

		}
		#region IGridOwnerControl Members

		int IGridOwnerControl.SelectedGridItemsCount
		{
			get { return SelectedItems.Count; }
		}

		IEnumerable IGridOwnerControl.SelectedGridItems
		{
			get
			{
				foreach (object item in SelectedItems)
				{
					if (item is IGridItem)
						yield return item;
				}
			}
		}

		/// <summary>
		/// Maps each selected IGridItem to its control. Items with no control are skipped, and
		/// nothing is yielded when the list is null.
		/// </summary>
		IEnumerable IGridOwnerControl.SelectedGridItemControls
		{
			get
			{
				if (SelectedItems != null)
				{
					foreach (object item in SelectedItems)
					{
						if (item is IGridItem)
						{
							IGridItemControl gbkControl = GetGridItemControl(item as IGridItem);
							if (gbkControl != null)
								yield return gbkControl;
						}
					}
				}
			}
		}


		#endregion
		#region Selected Items
		/// <summary>
		/// List of IGridItems that are currently selected
		/// </summary>
		[DefaultValue(null)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ISmartList SelectedItems
		{
			get { return mSelectedItems; }
			set
			{
				// The handlers move from the old list to the new one, so only the current list
				// raises selection events here.
				if (mSelectedItems != value)
				{
					if (mSelectedItems != null)
					{
						mSelectedItems.ItemAdded -= new EventHandler<SmartListEventArgs>(mSelectedItems_ItemAdded);
						mSelectedItems.ItemRemoved -= new EventHandler<SmartListEventArgs>(mSelectedItems_ItemRemoved);
					}
					mSelectedItems = value;
					if (mSelectedItems != null)
					{
						mSelectedItems.ItemAdded += new EventHandler<SmartListEventArgs>(mSelectedItems_ItemAdded);
						mSelectedItems.ItemRemoved += new EventHandler<SmartListEventArgs>(mSelectedItems_ItemRemoved);
					}
				}
			}
		}
        private ISmartList mSelectedItems;

		void mSelectedItems_ItemAdded(object sender, SmartListEventArgs e)
		{
			IGridItem gco = e.Item as IGridItem;
			IGridItemControl c = GetGridItemControl(gco);
			if (c != null)
            {
				(c as Control).BringToFront();
            }
			OnSelectedItemsChanged(e);
		}

		void mSelectedItems_ItemRemoved(object sender, SmartListEventArgs e)
		{
			OnSelectedItemsChanged(e);
		}

		public event EventHandler<SmartListEventArgs> SelectedItemsChanged;
		protected virtual void OnSelectedItemsChanged(SmartListEventArgs e)
		{
			if (SelectedItemsChanged != null)
				SelectedItemsChanged(this, e);
		}

		protected virtual void OnGridItemSelected(object sender, GridEventArgs e)
		{
			// With ClearSelection, earlier choices are dropped before the item's Selected flag is
			// set from e.Select; without it, they stay selected.
			if (e.ClearSelection == true)
				SelectedItems.Clear();
			if (e.GridItemControl != null)
				e.GridItemControl.GridItem.Selected = e.Select;
			SetSelectionContainer(SelectedItems);
		}

		/// <summary>
		/// Does nothing here. It is called on enter, on a surface press and on every controller
		/// selection, so subclasses can publish the list.
		/// </summary>
		public virtual void SetSelectionContainer(IList selectionContainer)
		{

		}
		#endregion
	}
}
