/*
 * Hosts palette entries in a scrolling table panel, stretches each entry to the client width and
 * paints the entry backgrounds itself. OnControlAdded hooks every child's paint, mouse and focus
 * events to shared handlers, and OnControlRemoved unhooks them. Focus decides the selected entry
 * and mouse moves decide the hovered entry. A left-button move past the system drag box starts a
 * copy drag that carries the entry itself.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Controls
{
	public class ToolList : TableLayoutPanel
	{
		public ToolList()
		{
			mColors = new SelectionColors(this, SelectionColors.DefaultToolboxEffect);
			InitializeComponent();
			AutoScroll = true;
		}
		protected override void OnCreateControl()
		{
			// At design time, child entries are removed when the control is created, so the
			// palette shows empty in the designer.
			if (DesignMode == true)
			{
				Controls.Clear();
			}
			base.OnCreateControl();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
            foreach (Control ctl in Controls)
            {
                // Children follow the client width rather than Width, so a vertical scrollbar does
                // not make entries wider than the visible area.
                ctl.Width = this.ClientRectangle.Width;
            }
		}


		protected override void OnControlAdded(ControlEventArgs e)
		{
			e.Control.Margin = new Padding(0);
			e.Control.Width = this.Width;
			e.Control.Paint += new PaintEventHandler(Item_Paint);
			e.Control.MouseLeave += new EventHandler(Item_MouseLeave);
			e.Control.MouseUp += new MouseEventHandler(Item_MouseUp);
			e.Control.MouseDown += new MouseEventHandler(Item_MouseDown);
			e.Control.MouseMove += new MouseEventHandler(Item_MouseMove);
			e.Control.GotFocus += new EventHandler(Item_GotFocus);
			e.Control.LostFocus += new EventHandler(Item_LostFocus);
			base.OnControlAdded(e);
		}
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			// A newly created delegate for the same method and target compares equal to the one
			// added, so each handler really is unhooked.
			e.Control.Paint -= new PaintEventHandler(Item_Paint);
			e.Control.MouseLeave -= new EventHandler(Item_MouseLeave);
			e.Control.MouseUp -= new MouseEventHandler(Item_MouseUp);
			e.Control.MouseDown -= new MouseEventHandler(Item_MouseDown);
			e.Control.MouseMove -= new MouseEventHandler(Item_MouseMove);
			e.Control.GotFocus -= new EventHandler(Item_GotFocus);
			e.Control.LostFocus -= new EventHandler(Item_LostFocus);
			base.OnControlRemoved(e);
		}

		/// <summary>
		/// Get or set the selected item
		/// </summary>
		public System.Windows.Forms.Control SelectedItem
		{
			get { return mSelectedItem; }
			set
			{
				// Both the old and new entries are invalidated so that the highlight moves. Select
				// then gives the new entry focus, which raises GotFocus and re-enters this setter,
				// but the equality check returns at once.
				if (value == mSelectedItem)
					return;
				if (mSelectedItem != null)
				{
					mSelectedItem.Invalidate();
				}
				mSelectedItem = value;
				if (mSelectedItem != null)
				{
					mSelectedItem.Invalidate();
					mSelectedItem.Select();
				}
			}
		}
		private System.Windows.Forms.Control MouseOverItem
		{
			get { return mMouseOverItem; }
			set
			{
				if (mMouseOverItem == value)
					return;
				if (mMouseOverItem != null)
					mMouseOverItem.Invalidate();
				mMouseOverItem = value;
				if (mMouseOverItem != null)
					mMouseOverItem.Invalidate();
			}
		}
		/// <summary>
		/// States combine: an entry can be selected, focused and hovered at once. Hover is painted
		/// as MouseDown while a drag box is pending, which is only between a press and its release.
		/// </summary>
		protected void Item_Paint(object sender, System.Windows.Forms.PaintEventArgs pe)
		{
			System.Windows.Forms.Control item = sender as System.Windows.Forms.Control;
			SelectionColors.eState state = SelectionColors.eState.Normal;
			if (item == mSelectedItem)
				state |= SelectionColors.eState.Selected;
			if (item.Focused == true)
			{
				state |= SelectionColors.eState.HasFocus | SelectionColors.eState.Focused;
			}
			if (item == mMouseOverItem)
			{
				if (mDragBoxFromMouseDown.IsEmpty == true)
					state |= SelectionColors.eState.MouseOver;
				else
					state |= SelectionColors.eState.MouseDown;
			}
			mColors.DrawBackground(pe.Graphics, item.ClientRectangle, state);
			mColors.DrawFrame(pe.Graphics, item.ClientRectangle, state);
		}
		protected void Item_GotFocus(object sender, System.EventArgs e)
		{
			SelectedItem = sender as System.Windows.Forms.Control;
		}
		/// <summary>
		/// Only the selected entry is repainted, so it loses its focus look but stays selected.
		/// </summary>
		protected void Item_LostFocus(object sender, System.EventArgs e)
		{
			if (mSelectedItem != null)
				mSelectedItem.Invalidate();
		}
		protected void Item_MouseLeave(object sender, System.EventArgs e)
		{
			if (mMouseOverItem != null)
				MouseOverItem = null;
		}
		protected void Item_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Control item = sender as System.Windows.Forms.Control;
			item.Focus();
			item.Invalidate();
			// Example: with a 4x4 drag size and a press at (10, 10), the box spans (8, 8) to (12,
			// 12). Moving outside it with the left button held starts the drag.
			Size dragSize = SystemInformation.DragSize;
			// Create a rectangle using the DragSize, 
			// with the mouse position being at the center of the rectangle.
			mDragBoxFromMouseDown = new Rectangle(
				new Point(e.X - (dragSize.Width / 2),
				e.Y - (dragSize.Height / 2)), dragSize);
		}
		protected void Item_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (mMouseOverItem != null)
				mMouseOverItem.Invalidate();
			mDragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
		}
		protected void Item_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Control item = sender as System.Windows.Forms.Control;
			switch (e.Button)
			{
				case MouseButtons.None:
					// Hover is updated only when the location really changes, because MouseMove
					// can be raised without movement.
					if (mLastMouseMoveLocation != e.Location)
					{
						mLastMouseMoveLocation = e.Location;
						MouseOverItem = item;
					}
					break;
				// The drag data is the entry control itself; the drop target reads it back as an
				// IToolListItem.
				case MouseButtons.Left:
					// If the mouse moves outside the rectangle, start the drag.
					if (mDragBoxFromMouseDown.Contains(e.X, e.Y) == false)
					{
						DragDropEffects dropEffect = DragDropEffects.Copy;
						if (dropEffect != DragDropEffects.None)
						{
							// Proceed with the drag-and-drop, passing in the list item.                    
							item.DoDragDrop(sender, dropEffect);
							mDragBoxFromMouseDown = System.Drawing.Rectangle.Empty;
							item.Invalidate();
						}
					}
					break;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			// mColors is cleared after disposal, so a second Dispose call skips it.
			if (mColors != null)
			{
				mColors.Dispose();
				mColors = null;
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.ResumeLayout(false);

		}
        private SelectionColors mColors;
        private System.Windows.Forms.Control mSelectedItem;
        private System.Windows.Forms.Control mMouseOverItem;
        private System.Drawing.Rectangle mDragBoxFromMouseDown;
        private System.Drawing.Point mLastMouseMoveLocation;
        private System.ComponentModel.IContainer components;
	}
}
