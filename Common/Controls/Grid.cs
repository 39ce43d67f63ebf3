/*
 * Draws a background grid on an editing control and snaps item positions and sizes to its cells,
 * with the grid lines shifted to follow the control's scroll position. Changes to cell size,
 * visibility or color drop the cached grid bitmaps, repaint the control and raise GridChanged. The
 * grid listens to the attached GridController's ItemMoved event to shift items back into view and
 * resize the scroll range. It also listens to the IGridControl's Scroll and Disposed events, and
 * disposing that control disposes the grid.
 */
namespace Common.Controls
{
	[System.ComponentModel.DesignTimeVisible(true)]
	public sealed class Grid:System.ComponentModel.Component
	{
		#region Constructor & co
		public Grid()
		{
		}
		protected override void Dispose(bool disposing)
		{
			// Clearing GridControl first unhooks the Disposed and Scroll handlers before the
			// bitmaps are released.
			GridControl = null;
			GridController = null;
			DisposeBitmaps();

			base.Dispose (disposing);
		}
		private void DisposeBitmaps()
		{
			if (mGridBitmap!=null)
			{
				mGridBitmap.Dispose();
				mGridBitmap = null;
			}
			if (mGridBitmap8x8!=null)
			{
				mGridBitmap8x8.Dispose();
				mGridBitmap8x8 = null;
			}
		}
		#endregion
		
		#region GridItemMoverControl
		private GridController mGridController;
		[System.ComponentModel.Browsable(true)]
		public GridController GridController
		{
				get {return mGridController;}
				set 
				{
					// The same-value guard keeps one handler from being subscribed twice to the
					// same controller.
					if (mGridController == value)
						return;
					if (mGridController != null)
						mGridController.ItemMoved -= new System.EventHandler<GridEventArgs>(mGridController_ItemMoved);
					mGridController = value;
					if (mGridController != null)
						mGridController.ItemMoved += new System.EventHandler<GridEventArgs>(mGridController_ItemMoved);
				}
		}
		void mGridController_ItemMoved(object sender, GridEventArgs e)
		{
			System.Windows.Forms.ScrollableControl Scroller = this.ScrollableControl;
			// Only moves that report no single item control are handled here; all other moves are
			// ignored.
			if (e.GridItemControl == null)
			{
				// Both start at 0, so only selected items above or left of the origin change them.
				// For example, a selected item at left -12, top 5 gives MinLeft -12, MinTop 0, and
				// every item then shifts 12 pixels right.
				int MinLeft=0;
				int MinTop=0;
				// The union starts from an empty rectangle at the origin, so the scroll extent
				// always covers (0,0).
				System.Drawing.Rectangle ScrollMinSize = new System.Drawing.Rectangle();
				foreach(System.Windows.Forms.Control C in this.Control.Controls)
				{
					IGridItemControl G = C as IGridItemControl;
					if (G!=null)
					{
						ScrollMinSize = System.Drawing.Rectangle.Union(ScrollMinSize, G.Bounds);
						if (G.GridItem.Selected)
						{
							if (G.Bounds.Left < MinLeft) MinLeft = G.Bounds.Left;
							if (G.Bounds.Top < MinTop) MinTop = G.Bounds.Top;
						}
					}
				}


				if (MinLeft!=0 || MinTop!=0)
				{
					this.Control.SuspendLayout();
					foreach(System.Windows.Forms.Control C in this.Control.Controls)
					{
						IGridItemControl G = C as IGridItemControl;
						if (G!=null)
						{
							// Every grid item is shifted, not just the selected ones, so their
							// relative layout stays the same.
							System.Drawing.Rectangle R = G.GridItem.Bounds;
							R.Offset(-MinLeft,-MinTop);
							G.GridItem.Bounds = R;
						}
					}
					this.Control.ResumeLayout();
				}

				if (Scroller!=null && Scroller.AutoScroll)
				{
					// AutoScrollPosition is zero or negative when scrolled, so subtracting it
					// turns view coordinates into content coordinates. Subtracting MinLeft and
					// MinTop adds the shift just applied, because the union was taken before the
					// shift.
					Scroller.AutoScrollMinSize = new System.Drawing.Size(ScrollMinSize.Right - MinLeft - this.ScrollableControl.AutoScrollPosition.X,
						ScrollMinSize.Bottom - MinTop - this.ScrollableControl.AutoScrollPosition.Y);
					foreach(IGridItemControl I in mGridController.GridOwnerControl.SelectedGridItemControls)
					{
						Scroller.ScrollControlIntoView(I as System.Windows.Forms.Control);
					}
					// Forces the selection frame and grid to redraw for the new scroll state.
					this.ScrollableControl_Scroll(null,null);
				}
			}
		}
		#endregion
		
		#region Event GridChanged
		private System.EventHandler _EventHandlerGridChanged;
		public event System.EventHandler GridChanged
		{
			add {_EventHandlerGridChanged += value;}
			remove {_EventHandlerGridChanged -= value;}
		}
		#endregion

		#region GridControl
		private IGridControl mGridControl;
		public IGridControl GridControl
		{
			get {return mGridControl;}
			set
			{
				if (mGridControl == value)
					return;
				if (mGridControl != null)
				{
					this.Control.Disposed -= new System.EventHandler(Control_Disposed);
					this.Control.Paint -= new System.Windows.Forms.PaintEventHandler(Control_Paint);
				}
				if (this.ScrollableControl!=null)
					this.ScrollableControl.Scroll -= new System.Windows.Forms.ScrollEventHandler(ScrollableControl_Scroll);
				mGridControl = value;
				if (mGridControl != null)
				{
					this.Control.Disposed += new System.EventHandler(Control_Disposed);
					this.Control.Paint += new System.Windows.Forms.PaintEventHandler(Control_Paint);
				}
				if (this.ScrollableControl!=null)
					this.ScrollableControl.Scroll += new System.Windows.Forms.ScrollEventHandler(ScrollableControl_Scroll);
			}
		}
		private void Control_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Paint(e.Graphics, e.ClipRectangle);
		}
		private void ScrollableControl_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// The grid and selection frame are drawn relative to the scroll position, so both must
			// be refreshed after every scroll.
			if (mGridController != null)
				mGridController.UpdateSelectionFrame(null);
			this.Control.Invalidate();
		}
		private System.Windows.Forms.Control Control
		{
			get {return mGridControl as System.Windows.Forms.Control;}
		}
		private System.Windows.Forms.ScrollableControl ScrollableControl
		{
			get {return mGridControl as System.Windows.Forms.ScrollableControl;}
		}
		#endregion
		
		#region Size
		/// <summary>
		/// The default "4,4" string is converted to a Size through the attribute, so the field
		/// starts from the same value the designer treats as default.
		/// </summary>
		private System.Drawing.Size mSize = (System.Drawing.Size)new System.ComponentModel.DefaultValueAttribute(typeof(System.Drawing.Size),DefaultSize).Value;
		private const string DefaultSize = "4,4";
		
		/// <summary>
		/// Width & Height of a regular cell
		/// </summary>
		[RuntimePropertyAttribute()]
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Size),Common.Controls.Grid.DefaultSize)]
		public System.Drawing.Size Size
		{
			get
			{
				return mSize;
			}
			set
			{
				// Width and height are divisors in painting and snapping, so values below 1 are
				// rejected.
				if (value.Width < 1 || value.Height < 1)
					throw new System.ArgumentException(string.Format("Invalid grid size: {0};{1}\r\n\r\nThe grid size has to be positive !", value.Width, value.Height));
				if (mSize == value)
					return;
				mSize = value;
				OnGridChanged();
			}
		}
		
		#endregion
		
		#region Visible
		private bool mVisible = DefaultVisibility;
		private const bool DefaultVisibility = false;
		/// <summary>
		/// Visibility of the grid
		/// </summary>
		[System.ComponentModel.DefaultValue(Common.Controls.Grid.DefaultVisibility)]
		public bool Visible
		{
			get
			{
				return mVisible;
			}
			set
			{
				if (mVisible == value)
					return;
				mVisible = value;
				OnGridChanged();
			}
		}
		#endregion
		
		#region Enabled
		private bool mEnabled = DefaultEnabled;
		private const bool DefaultEnabled = true;
		/// <summary>
		/// Should Gridsnapping be enabled
		/// </summary>
		[System.ComponentModel.DefaultValue(Common.Controls.Grid.DefaultEnabled)]
		public bool Enable
		{
			get
			{
				return mEnabled;
			}
			// Only snapping depends on this flag, so changing it neither repaints nor raises
			// GridChanged.
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
			}
		}
		#endregion

		#region Color
		private System.Drawing.Color mColor = System.Drawing.Color.FromName(DefaultColor);
		private const string DefaultColor = "Control";
		/// <summary>
		/// The grid color
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color),DefaultColor)]
		public System.Drawing.Color Color
		{
			get {return mColor;}
			set
			{
				if (value == mColor)
					return;
				mColor = value;
				OnGridChanged();
			}
		}
		#endregion

		#region Grid Bitmaps
		private System.Drawing.Bitmap mGridBitmap;
		public System.Drawing.Bitmap Grid1x1
		{
			get
			{
				if (mGridBitmap == null)
				{
					// 1 minus an int can never equal that int, so this background color always
					// differs from the grid color and can be keyed out as transparent.
					System.Drawing.Color BgColor = System.Drawing.Color.FromArgb(1-mColor.ToArgb());
					mGridBitmap = new System.Drawing.Bitmap(mSize.Width, mSize.Height);
					using(System.Drawing.Graphics G = System.Drawing.Graphics.FromImage(mGridBitmap))
					{
						using(System.Drawing.Brush B = new System.Drawing.SolidBrush(BgColor))
							G.FillRectangle(B, 1, 1, mSize.Width, mSize.Height);

						using(System.Drawing.Pen p = new System.Drawing.Pen(mColor))
						{
							G.DrawLine(p , 0, 0, mSize.Width, 0);
							G.DrawLine(p , 0, 0, 0, mSize.Height);
						}
					}
					// After keying out the fill, each cell bitmap holds only its top and left edge
					// lines. It stays cached until DisposeBitmaps runs.
					mGridBitmap.MakeTransparent(BgColor);
				}
				return mGridBitmap;
			}
		}

		private System.Drawing.Bitmap mGridBitmap8x8;
		public System.Drawing.Bitmap Grid8x8
		{
			get
			{
				if (mGridBitmap8x8 == null)
				{
					System.Drawing.Color BgColor = System.Drawing.Color.FromArgb(1-mColor.ToArgb());
					mGridBitmap8x8 = new System.Drawing.Bitmap( mSize.Width * 8, mSize.Height * 8);
					using(System.Drawing.Graphics G = System.Drawing.Graphics.FromImage(mGridBitmap8x8))
					{
						using(System.Drawing.Brush B = new System.Drawing.SolidBrush(BgColor))
							G.FillRectangle(B, 0, 0, mSize.Width * 8, mSize.Height * 8);
						// Tiles 64 single cells into one bitmap so painting draws one image per
						// 8x8 block.
						for(int h = 0; h < 8; h++)
							for(int w = 0; w < 8; w++)
								G.DrawImage(Grid1x1,  w*Size.Width , h*Size.Height );
					}
					mGridBitmap8x8.MakeTransparent(BgColor);
				}
				return mGridBitmap8x8;
			}
		}
		#endregion

		private void Control_Disposed(object sender, System.EventArgs e)
		{
			// Component.Dispose() calls the Dispose(bool) override, so the grid releases its
			// bitmaps and handlers along with its control.
			base.Dispose();
		}
		private System.Drawing.Point ScrollPosition
		{
			get
			{
				System.Windows.Forms.ScrollableControl SC = mGridControl as System.Windows.Forms.ScrollableControl;
				if (SC != null)
					return SC.AutoScrollPosition;
				return new System.Drawing.Point();
			}
		}
		private void Paint( System.Drawing.Graphics g, System.Drawing.Rectangle Rect)
		{
			if (!mVisible)
				return;
			if (g.IsVisibleClipEmpty)
				return;

			// Drawing is limited to the part of the requested rectangle that lies inside the clip
			// region.
			Rect.Intersect(new System.Drawing.Rectangle((int)g.VisibleClipBounds.X, (int)g.VisibleClipBounds.Y, (int)g.VisibleClipBounds.Width, (int)g.VisibleClipBounds.Height));
						
			if (Rect.IsEmpty)
				return;


			// Aligns the left and top edges down to a cell boundary while keeping the right and
			// bottom edges. For example, with width 4 and X 10, the width grows by 2 and X becomes
			// 8.
			Rect.Width += Rect.X % Size.Width;
			Rect.X -= Rect.X % Size.Width;
			Rect.Height += Rect.Y % Size.Height;
			Rect.Y -= Rect.Y % Size.Height;

			System.Drawing.Point p = new System.Drawing.Point(Rect.Left, Rect.Top);

			// The start is offset by the scroll remainder so grid lines move with the content. A
			// negative scroll position gives a zero or negative remainder, which moves the start
			// up or left by less than one cell.
			p.Y += ScrollPosition.Y % mSize.Height;
			for (; p.Y<Rect.Bottom; p.Y += mSize.Height*8)
			{
				p.X = Rect.X;
				p.X += ScrollPosition.X % mSize.Width;
				for (; p.X<Rect.Right; p.X += mSize.Width*8)
					g.DrawImageUnscaled(Grid8x8, p);
			}
		}
		#region GridChanged Event handling
		private void OnGridChanged()
		{
			// Cached bitmaps depend on size and color, so they are rebuilt on the next paint.
			DisposeBitmaps();
			if (this.Control!=null && this.Control.IsHandleCreated)
				this.Control.Invalidate(false);
			if (_EventHandlerGridChanged != null)
				_EventHandlerGridChanged(this, System.EventArgs.Empty);
		}
		#endregion
		
		#region Point & Rectangle GridSnapping
		/// <summary>
		/// Adjusts the given rectangle coordinates, so that they match the grid ratio
		/// </summary>
		public void SnapToGrid(IGridItem Item, bool AdjustSize)
		{
			System.Drawing.Rectangle R = Item.Bounds;
			SnapToGrid(ref R, AdjustSize);
			// Bounds are written back only when snapping changed them.
			if (Item.Bounds != R)
				Item.Bounds = R;
		}
		
		/// <summary>
		/// Adjusts the given rectangle coordinates, so that they match the grid ratio
		/// </summary>
		public void SnapToGrid(ref System.Drawing.Rectangle Bounds, bool AdjustSize)
		{
			Bounds.X = SnapToGridX(Bounds.X);
			Bounds.Y = SnapToGridY(Bounds.Y);
			if (AdjustSize)
			{
				// Rounds width and height up to whole cells. For example, a width of 9 with cell
				// width 4 gives (9+3)/4 = 3 cells, so 12; a width of 0 stays 0.
				Bounds.Width = Size.Width * ((Bounds.Width + Size.Width -1)/Size.Width);
				Bounds.Height = Size.Height * ((Bounds.Height + Size.Height -1)/Size.Height);
			}
		}

		
		/// <summary>
		/// Adjusts the given Point coordinates, so that they match the grid ratio
		/// </summary>
		public int SnapToGridX(int X)
		{
			if (!mEnabled)
				return X;
			
			// Adding half a cell makes the truncation below round to the nearest grid line. For
			// example, with width 4 and scroll X -6 the remainder is -2, and X 9 becomes 11, then
			// 13, then 12, then 10, which lies on a line drawn at positions equal to 2 modulo 4.
			// C# remainders keep the sign, so negative intermediate values round toward zero.
			X += Size.Width / 2;
			X -= ScrollPosition.X % Size.Width;
			X -= X % Size.Width;
			X += ScrollPosition.X % Size.Width;
			return X;
		}

		/// <summary>
		/// Adjusts the given Point coordinates, so that they match the grid ratio
		/// </summary>
		public int SnapToGridY(int Y)
		{
			if (!mEnabled)
				return Y;
			
			// Same rounding as SnapToGridX, applied to cell height and vertical scroll position.
			Y += Size.Height / 2;
			Y -= ScrollPosition.Y % Size.Height;
			Y -= Y % Size.Height;
			Y += ScrollPosition.Y % Size.Height;
			return Y;
		}
		#endregion
	}
}
