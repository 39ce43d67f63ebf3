/*
 * Draws a borderless window over an owner control that takes no focus and is cut by a clipping
 * region down to one-pixel outlines and the grips. It also turns grip drags into move or resize
 * requests. After Show(owner), the host sets SelectionBounds in owner client coordinates.
 * LayoutFrame then places the grips, rebuilds the region through UpdateClippingRegion and moves
 * the window on screen. The three Grip handlers share drag state: MouseDown records the start,
 * MouseMove raises MoveSelection with the total offset so far, and MouseUp ends the drag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using Common;

namespace Common.Controls
{
	public partial class SelectionFrame : Form
	{
		/// <summary>
		/// Marks the control whose Enabled state shows or hides the frame
		/// </summary>
		public interface ISelectionFrameParent
		{
		}

		#region Events

		public event EventHandler<MoveSelectionEventArgs> MoveSelection;
		public event EventHandler MoveSelectionEnd;

		#endregion

		#region Properties

		private Control[] GripControls { get { return new Control[] { mGripMove, mLeft, mRight, mTop, mBottom, mLeftTop, mLeftBottom, mRightTop, mRightBottom }; } }

		public bool ShowGrip
		{
			get
			{
				return mShowGrip;
			}
			set
			{
				if (mShowGrip == value) return;
				mShowGrip = value;
				foreach (Control control in GripControls)
				{
					control.Visible = value;
				}

				// The region holds the grips only while both frame and grips are shown, so it is
				// rebuilt here from the current window bounds, in owner client coordinates.
				UpdateClippingRegion(mOwnerControl.RectangleToClient(this.Bounds));
			}
		}

		int mGripSize = 5;
		public int GripSize
		{
			get
			{
				return mGripSize;
			}
			set
			{
				if (mGripSize != value)
				{
					mGripSize = value;
					// Grip sizes and the window size both depend on GripSize, so this relays out
					// and forces a new clip region.
					LayoutFrame(true);
				}
			}
		}

		bool mShowFrame = true;
		public bool ShowFrame
		{
			get
			{
				return mShowFrame;
			}
			set
			{
				if (mShowFrame == value) return;
				mShowFrame = value;
				// No forced region update is needed here: toggling the frame changes the inflated
				// width by 2 × GripSize, so LayoutFrame sees a size change and rebuilds the region
				// anyway.
				LayoutFrame(false);
			}
		}

		bool mShowGrip = true;

		public Rectangle SelectionBounds
		{
			get
			{
				return mSelectionBounds;
			}
			set
			{
				mSelectionBounds = value;
				// On the first set only, this walks up from the owner to the first
				// ISelectionFrameParent, or to the topmost control if there is none, and follows
				// its EnabledChanged from then on. Show(owner) must have run first, since
				// mOwnerControl is read.
				if (mSelectionFrameParent == null)
				{
					mSelectionFrameParent = mOwnerControl;
					while (mSelectionFrameParent.Parent != null && !(mSelectionFrameParent is ISelectionFrameParent))
					{
						mSelectionFrameParent = mSelectionFrameParent.Parent;
					}
					mSelectionFrameParent.EnabledChanged += new EventHandler(FrameParent_EnabledChanged);
				}

				// An empty rectangle hides the frame. A non-empty one is laid out and shown only
				// while the parent is enabled; otherwise FrameParent_EnabledChanged shows it later.
				if (mSelectionBounds.IsEmpty)
				{
					this.Visible = false;
				}
				else if (mSelectionFrameParent.Enabled)
				{
					LayoutFrame(true);
					this.Visible = true;
				}
			}
		}

		public Rectangle[] SelectedItemsBounds
		{
			get { return mSelectedItemsBounds; }
			set
			{
				// The array is copied, so later edits to the caller's array do not move the holes
				// until the property is set again.
				if (!Helpers.Equals<Rectangle>(mSelectedItemsBounds, value))
				{
					if (value != null) mSelectedItemsBounds = (Rectangle[])value.Clone();
					else mSelectedItemsBounds = null;

					UpdateClippingRegion(mOwnerControl.RectangleToClient(this.Bounds));
				}
			}
		}

		public bool IsDragging { get { return mDragging; } }

		#endregion

		/// <summary>
		/// Showing the frame leaves the focus where it is.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		#region Fields

		/// <summary>
		/// These are owner client coordinates; LayoutFrame converts them to screen coordinates.
		/// </summary>
		Rectangle mSelectionBounds;
		/// <summary>
		/// Sent with every MoveSelection, so the host can apply the total offset to the rectangle
		/// as it was when the drag began.
		/// </summary>
		Rectangle mSelectionBoundsAtStart;

		/// <summary>
		/// Empty while no button is down; otherwise it is the drag threshold box in the pressed
		/// grip's client coordinates.
		/// </summary>
		Rectangle mDragBoxFromMouseDown;
		Point mStartPosition;
		Point mLastPositon;
		Rectangle mStartBounds;
		Control mOwnerControl;
		Rectangle[] mSelectedItemsBounds;
		bool mDragging = false;
		Control mSelectionFrameParent;
		#endregion

		#region Methods

		public SelectionFrame()
		{
			InitializeComponent();
			TabStop = false;
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public void Show(Control owner)
		{
			mOwnerControl = owner;
			Owner = owner.FindForm();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Keyboard focus goes back to the owner, so the overlay never keeps it.
			mOwnerControl.Focus();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Every close is cancelled, so the window stays alive and is only hidden.
			e.Cancel = true;
			base.OnClosing(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			if (mSelectionFrameParent != null)
			{
				mSelectionFrameParent.EnabledChanged -= new EventHandler(FrameParent_EnabledChanged);
			}
			base.OnClosed(e);
		}

		private void FrameParent_EnabledChanged(object sender, EventArgs e)
		{
			// Setting SelectionBounds again reruns the layout and shows the frame at the stored
			// rectangle.
			if (mSelectionFrameParent.Enabled)
			{
				SelectionBounds = mSelectionBounds;
			}
			else
			{
				this.Visible = false;
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			if (mShowFrame)
			{
				// The whole client area is filled, but the clip region leaves only the outlines
				// and grips visible.
				pe.Graphics.FillRectangle(SystemBrushes.Highlight, this.DisplayRectangle);
			}
			base.OnPaint(pe);
		}

		void LayoutFrame(bool updateClipRegion)
		{
			// The window stays hidden while grips and bounds change, and is shown again at the end
			// only if the parent, found by the first SelectionBounds, is enabled. While a grip is
			// pressed it stays shown: hiding it would end the drag (Mono releases the mouse of a
			// hidden window).
			if (mDragBoxFromMouseDown.IsEmpty)
				this.Visible = false;

			if (Owner == null) Owner = mOwnerControl.FindForm();
			Rectangle bounds = mSelectionBounds;
			if (mShowFrame)
			{
				bounds.Inflate(GripSize, GripSize);
			}

			// This makes room for the move grip above the frame. Example: a 100×50 selection at
			// (10,20), GripSize 5 and a move grip Bottom of 15. The inflate gives (5,15,110,60),
			// and these two lines turn it into (5,0,110,75). selectionRectangle then becomes
			// (0,15,105,55), which puts mLeft at (0,42) and mRightBottom at (105,70).
			bounds.Y -= mGripMove.Bottom;
			bounds.Height += mGripMove.Bottom;

			Rectangle selectionRectangle = new Rectangle(0, mGripMove.Bottom, bounds.Width - GripSize, bounds.Height - GripSize - mGripMove.Bottom);

			if (!mShowFrame)
			{
				// Without a frame, the window moves up one pixel and the grip layout moves down
				// one, so the grips keep their screen height.
				bounds.Y -= 1;
				selectionRectangle.Y += 1;
			}

			mLeft.Location = new Point(selectionRectangle.Left, (selectionRectangle.Top + selectionRectangle.Bottom) / 2);
			mRight.Location = new Point(selectionRectangle.Right, mLeft.Location.Y);
			mTop.Location = new Point((selectionRectangle.Left + selectionRectangle.Right) / 2, selectionRectangle.Top);
			mBottom.Location = new Point(mTop.Location.X, selectionRectangle.Bottom);
			mLeftTop.Location = new Point(mLeft.Location.X, mTop.Location.Y);
			mRightTop.Location = new Point(mRight.Location.X, mTop.Location.Y);
			mLeftBottom.Location = new Point(mLeft.Location.X, mBottom.Location.Y);
			mRightBottom.Location = new Point(mRight.Location.X, mBottom.Location.Y);

			foreach (Control control in GripControls)
			{
				if (control != mGripMove)
				{
					control.Size = new Size(mGripSize, mGripSize);
				}
			}

			// The region uses window-local coordinates, so a plain move keeps it valid; it is
			// rebuilt only on a size change or when forced.
			if (this.Bounds.Size != bounds.Size || updateClipRegion)
			{
				UpdateClippingRegion(bounds);
			}

			if (this.Bounds != bounds)
			{
				bounds = mOwnerControl.RectangleToScreen(bounds);
				this.Bounds = bounds;
			}

			if (mSelectionFrameParent != null && mSelectionFrameParent.Enabled)
			{
				this.Visible = true;
			}
		}

		void UpdateClippingRegion(Rectangle bounds)
		{
			// With no selection there is nothing to outline, and the previous region stays in
			// place.
			if (mSelectionBounds.IsEmpty)
				return;

			Region region = new Region(Rectangle.Empty);
			if (mShowFrame)
			{
				// Make the thick border a hole in the form
				Rectangle innerRectangle = new Rectangle(GripSize / 2 + 1, mGripMove.Bottom + GripSize / 2 + 1, mSelectionBounds.Width + GripSize - 1, mSelectionBounds.Height + GripSize - 1);
				Region complement = new Region(innerRectangle);
				// Inflating by one and taking the complement leaves the one-pixel ring between the
				// two rectangles. In the example above, the inner rectangle is (3,18,104,54) and
				// the ring lies on the edge of (2,17,106,56).
				innerRectangle.Inflate(1, 1);
				complement.Complement(innerRectangle);
				region.Union(complement);
				complement.Dispose();
			}

			if (mSelectedItemsBounds != null)
			{
				foreach (Rectangle selectedItemRectangle in mSelectedItemsBounds)
				{
					// Make the item a hole in the form
					Rectangle innerRectangle = new Rectangle(selectedItemRectangle.X - bounds.Left + 1, selectedItemRectangle.Y - bounds.Top + 1, selectedItemRectangle.Width - 2, selectedItemRectangle.Height - 2);
					Region complement = new Region(innerRectangle);
					innerRectangle.Inflate(1, 1);
					complement.Complement(innerRectangle);
					region.Union(complement);
					complement.Dispose();
				}
			}


			// Make the grip controls a part of the form
			if (mShowFrame && mShowGrip)
				foreach (Control control in GripControls)
				{
					// Without both the frame and the grips shown, the grips are clipped away even
					// when their controls are visible.
					region.Union(control.Bounds);
				}

			Region = region;
			ShapeMonoWindow();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			ShapeMonoWindow();
		}

		#region Window shape under Mono

		// Mono only clips the painting to a form's Region, the window stays a rectangle over the
		// selected items. There the region's rectangles become the shape of the X window (libXext).
		static readonly Type sMonoHwnd = Type.GetType("Mono.Runtime") == null ? null : typeof(Control).Assembly.GetType("System.Windows.Forms.Hwnd");

		struct XRectangle
		{
			public short X, Y;
			public ushort Width, Height;
		}

		[DllImport("libXext")]
		static extern void XShapeCombineRectangles(IntPtr display, IntPtr window, int kind, int x, int y, XRectangle[] rectangles, int count, int operation, int ordering);

		void ShapeMonoWindow()
		{
			if (sMonoHwnd == null || !IsHandleCreated || Region == null)
				return;
			object hwnd = sMonoHwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { Handle });
			IntPtr window = (IntPtr)sMonoHwnd.GetProperty("WholeWindow").GetValue(hwnd, null);
			IntPtr display = (IntPtr)typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("DisplayHandle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			XRectangle[] rectangles = Array.ConvertAll(Region.GetRegionScans(new System.Drawing.Drawing2D.Matrix()),
				r => new XRectangle { X = (short)r.X, Y = (short)r.Y, Width = (ushort)r.Width, Height = (ushort)r.Height });
			// ShapeBounding (0), ShapeSet (0), Unsorted (0); the input shape follows the bounding shape
			XShapeCombineRectangles(display, window, 0, 0, 0, rectangles, rectangles.Length, 0, 0);
		}

		#endregion


		private void Grip_MouseDown(object sender, MouseEventArgs e)
		{
			// Only the first press of a gesture records state; mouse up clears it again.
			if (mDragBoxFromMouseDown.IsEmpty)
			{
				// Remember the point where the mouse down occurred. The DragSize indicates
				// the size that the mouse can move before a drag event should be started.               
				Size dragSize = SystemInformation.DragSize;

				// Create a rectangle using the DragSize, with the mouse position being
				// at the center of the rectangle.
				mDragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2),
									   e.Y - (dragSize.Height / 2)), dragSize);

				// The start point is kept in screen coordinates, so the offset stays correct while
				// the window moves under the cursor.
				mStartPosition = (sender as Control).PointToScreen(e.Location);
				mLastPositon = mStartPosition;
				mStartBounds = this.Bounds;
				mSelectionBoundsAtStart = mSelectionBounds;
				mOwnerControl.Focus();
			}
		}

		private void Grip_MouseUp(object sender, MouseEventArgs e)
		{
			// MoveSelectionEnd is raised only when the drag threshold was crossed.
			if (mDragging)
			{
				mDragging = false;
				if (MoveSelectionEnd != null)
					MoveSelectionEnd(this, EventArgs.Empty);
			}
			// Reset the drag rectangle when the mouse button is raised.
			mDragBoxFromMouseDown = Rectangle.Empty;
		}

		private void Grip_MouseMove(object sender, MouseEventArgs e)
		{
			if (!mDragBoxFromMouseDown.IsEmpty)
			{
				// A drag starts only once the cursor leaves the threshold box, so a plain click
				// never raises MoveSelection.
				if (!mDragging && !mDragBoxFromMouseDown.Contains(e.Location))
				{
					mDragging = true;
				}
				if (mDragging)
				{
					Point endPosition = (sender as Control).PointToScreen(e.Location);
					if (mLastPositon != endPosition)
					{
						mLastPositon = endPosition;
						// The offset is measured from the drag start, not from the last event: a
						// start of (200,300) and a cursor at (212,295) give (12,-5).
						Point d = new Point(endPosition.X - mStartPosition.X, endPosition.Y - mStartPosition.Y);
						if (MoveSelection != null)
						{
							bool ctrlKeyDown = new Microsoft.VisualBasic.Devices.Keyboard().CtrlKeyDown;
							eHitTest hitTest;
							// The move grip, or any grip with Ctrl held, moves the whole
							// selection.
							if (sender == mGripMove || ctrlKeyDown)
							{
								hitTest = eHitTest.MouseMove;
							}
							else
							{
								hitTest = eHitTest.MouseSize;

								// Side flags are combined, so mLeftTop yields SideLeft | SideTop.
								// mTop and mBottom keep MouseSize and only get the vertical side
								// added.
								if (sender == mLeft || sender == mLeftTop || sender == mLeftBottom)
								{
									hitTest = eHitTest.SideLeft;
								}
								else if (sender == mRight || sender == mRightTop || sender == mRightBottom)
								{
									hitTest = eHitTest.SideRight;
								}

								if (sender == mTop || sender == mLeftTop || sender == mRightTop)
								{
									hitTest |= eHitTest.SideTop;
								}
								else if (sender == mBottom || sender == mLeftBottom || sender == mRightBottom)
								{
									hitTest |= eHitTest.SideBottom;
								}
							}

							MoveSelection(this, new MoveSelectionEventArgs(hitTest, d, mSelectionBoundsAtStart));
						}
						else
						{
							// With no subscriber, the window simply follows the cursor from its
							// start bounds.
							Rectangle bounds = mStartBounds;
							bounds.Offset(d);
							this.Bounds = bounds;
						}
					}
				}
			}
		}


		#endregion


	}
}
