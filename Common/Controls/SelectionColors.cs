/*
 * Works out selection, hover, inactive and frame colours for a Windows Forms control from the
 * control's own colours and the system highlight, and caches brushes and a pen built from them.
 * SetupColors builds the cache and subscribes to the control's colour, size and handle events;
 * ReleaseColors disposes the cache and unsubscribes. The mDisposed flag records which of the two
 * ran last. Callers ask for a brush or pen by item state, or let DrawBackground and DrawFrame
 * paint. For a ListBox, setting ListBoxDrawItem hooks DrawItem so each item gets its background,
 * then the caller's content, then the frame.
 */
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace Common.Controls
{
	public sealed class SelectionColors : System.IDisposable
	{
		/// <summary>
		/// Bits combined by the Default constants and tested by mask; when brushes are built,
		/// GradientEffect wins over MouseOverEffect.
		/// </summary>
		public enum eEffects
		{
			None = 0,
			MouseOverEffect = 0x01,
			GradientEffect = 0x02,
			EnableInactiveDisplay = 0x04,
		}

	    /// <summary>
	    /// Selected, Focused, MouseOver and MouseDown describe one item, while HasFocus says
	    /// whether the control itself holds keyboard focus.
	    /// </summary>
	    [System.Flags()]
	    public enum eState
	    {
	        Normal = 0,
            Selected = 0x01,
            Focused = 0x02,
            MouseOver = 0x04,
            MouseDown = 0x08,
            HasFocus = 0x80
	    }

		public const SelectionColors.eEffects DefaultMouseOverEffect = (SelectionColors.eEffects.MouseOverEffect | SelectionColors.eEffects.GradientEffect);
		public const SelectionColors.eEffects DefaultToolboxEffect = SelectionColors.eEffects.GradientEffect;
		public const SelectionColors.eEffects DefaultListboxEffect = (SelectionColors.eEffects.GradientEffect | SelectionColors.eEffects.EnableInactiveDisplay);

		private SelectionColors.eEffects mEffects = eEffects.None;
		private System.Windows.Forms.Control mControl = null;

		/// <summary>
		/// A null brush here means either the matching system brush is used or the current effects
		/// do not need it; the getters fall back to SystemBrushes in that case.
		/// </summary>
		private System.Drawing.Brush mTextBrush;
		private System.Drawing.Brush mBackgroundBrush;
		private System.Drawing.Brush mSelectedBrush;
		private System.Drawing.Brush mInactiveBrush;
		private System.Drawing.Brush mMouseOverBrush;
		private System.Drawing.Pen mFramePen;

		/// <summary>
		/// Moves each RGB channel t percent from Color1 toward Color2 with integer division, which
		/// truncates, and drops alpha so the result is opaque. Example: R from 0 to 255 at t=50
		/// gives 0 + 12750/100 = 127. Keep t within 0..100 so channels stay in the 0..255 range
		/// FromArgb accepts.
		/// </summary>
		public static Color MixColor(int t, Color Color1, Color Color2)
		{
			int R = Color1.R + (((Color2.R - Color1.R) * t) / 100);
			int G = Color1.G + (((Color2.G - Color1.G) * t) / 100);
			int B = Color1.B + (((Color2.B - Color1.B) * t) / 100);
			return Color.FromArgb(R, G, B);
		}

		public static Color GetMouseOverColor()
		{
			return MixColor(50, SystemColors.Highlight, Color.White);
		}

		/// <summary>
		/// Only 10% toward the highlight, so gradients built from it start close to the plain
		/// background.
		/// </summary>
		public static Color GetSelectedColorFrom(Color backColor)
		{
			Color col = backColor;
			col = MixColor(10, col, SystemColors.Highlight);
			return col;
		}

		/// <summary>
		/// Trace for a red channel going from back 255 to highlight 0: 255 + (-17850/100) = 77,
		/// then 77 + (3560/100) = 112.
		/// </summary>
		public static Color GetSelectedColor(Color backColor)
		{
			Color col = backColor;
			col = MixColor(70, col, SystemColors.Highlight);
			col = MixColor(20, col, Color.White);
			return col;
		}
		public static Color GetFrameColor()
		{
			return MixColor(25, SystemColors.Highlight, Color.White);
		}

        /// <summary>
        /// True means no brushes are built and no events are hooked, so it starts true and the
        /// first SetupColors builds everything.
        /// </summary>
        private bool mDisposed = true;

	    /// <summary>
	    /// Nothing is built or hooked here; the first getter or Draw call does that through
	    /// SetupColors.
	    /// </summary>
	    public SelectionColors(Control control, eEffects effects)
	    {
	        mControl = control;
	        mEffects = effects;
        }

        ~SelectionColors()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        public void Dispose()
        {
            // Dispose of the brushes.
            Dispose(true);
        }

		public eEffects Effects
		{
			get { return mEffects; }
			set
			{
				// An unchanged value returns early; otherwise the cache is rebuilt for the new
				// effects and the control repaints.
				if (mEffects == value)
				    return;

				mEffects = value;
				ReleaseColors();
				SetupColors();
				mControl.Invalidate();
			}
		}

		public bool MouseOverEffect
		{
			get { return ((mEffects & SelectionColors.eEffects.MouseOverEffect) != 0); }
		}

		public bool GradientEffect
		{
			get { return ((mEffects & SelectionColors.eEffects.GradientEffect) != 0); }
		}

		public Color GetSelectedColor()
		{
			return GetSelectedColor(mControl.BackColor);
		}

		/// <summary>
		/// Rebuilds every brush on each call, so the result follows the control's current width and
		/// colours. With the mouse-over effect, hover and press beat selection. A selected item
		/// gets the active brush when the control has focus or inactive display is off, and
		/// otherwise gets the inactive brush.
		/// </summary>
		public Brush GetBackgroundBrush(eState state)
		{
			ReleaseColors();
			SetupColors();

			if (MouseOverEffect)
			{
			    if ((state & eState.MouseOver) != 0)
				{
					return mMouseOverBrush;
				}
			    if ((state & eState.MouseDown) != 0)
					return mSelectedBrush;
			}

		    if ((state & eState.Selected) != 0)
			{
				if ((state & eState.HasFocus) != 0 || (mEffects & eEffects.EnableInactiveDisplay) == 0)
				{
					if (mSelectedBrush == null)
						return SystemBrushes.Highlight;
					return mSelectedBrush;
				}

				if (mInactiveBrush == null)
					return SystemBrushes.InactiveCaption;
				return mInactiveBrush;
			}
			else
			{
				// This is null only when BackColor is a system colour, so FromSystemColor always
				// receives the system colour it requires.
				if (mBackgroundBrush == null)
					return SystemBrushes.FromSystemColor(mControl.BackColor);
				return mBackgroundBrush;
			}
		}

		public Brush GetTextBrush(eState state)
		{
			SetupColors();

			// Without the mouse-over effect a selected item uses the system highlight text colour;
			// with it the normal text colour is kept.
			if (!MouseOverEffect && (state & eState.Selected) != 0)
			{
				return SystemBrushes.HighlightText;
			}

			if (mTextBrush == null)
				return SystemBrushes.FromSystemColor(mControl.ForeColor);
			return mTextBrush;
		}

		/// <summary>
		/// Gives a frame for a hovered or pressed item, or for the focused item while the control
		/// has focus, and null otherwise. mFramePen is itself null unless one of the two effects is
		/// set.
		/// </summary>
		public Pen GetFramePen(eState state)
		{
			SetupColors();

			if ((state & (eState.MouseOver | eState.MouseDown)) != 0)
			{
				return mFramePen;
			}

			if ((state & eState.HasFocus) != 0 && (state & eState.Focused) != 0)
			{
				return mFramePen;
			}

			return null;
		}

		public void DrawBackground(Graphics graphics, Rectangle bounds, eState state)
		{
			Brush bg = GetBackgroundBrush(state);
			if (bg != null)
			{
				graphics.FillRectangle(bg, bounds);
			}
		}

		public void DrawFrame(Graphics graphics, Rectangle bounds, eState state)
		{
			// With either effect the cached pen draws the frame; otherwise a focused item in a
			// focused control gets the standard dotted focus rectangle through DrawItemEventArgs.
			if (MouseOverEffect || (GradientEffect && (state & eState.Focused) != 0))
			{
				Pen framePen = GetFramePen(state);
				if (framePen != null)
				{
					// Width and height are reduced by one because DrawRectangle's outline reaches
					// one pixel past the right and bottom edges.
					graphics.DrawRectangle(framePen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
				}
			}
			else if ((state & eState.HasFocus) != 0 && (state & eState.Focused) != 0)
			{
				DrawItemEventArgs e = new DrawItemEventArgs(graphics, mControl.Font, bounds, 0, DrawItemState.Focus);
				e.DrawFocusRectangle();
			}
		}

        private void Dispose(bool disposing)
        {
            ListBoxDrawItem = null;

            if (!mDisposed)
            {
                // ReleaseColors sets the flag back to true. Clearing ListBoxDrawItem removes the
                // DrawItem handler.
                ReleaseColors();

                if (disposing)
                {
                    System.GC.SuppressFinalize(this);
                }

                mDisposed = true;
            }
        }

        private void control_ColorsChanged(object sender, System.EventArgs e)
        {
            // Size changes count as well, because the gradient brushes span the control's width.
            ReleaseColors();
            SetupColors();
        }

        private void control_HandleDestroyed(object sender, System.EventArgs e)
        {
            // After this, a later getter call rebuilds the cache and hooks the events again,
            // because the flag is true once more.
            ReleaseColors();
        }

        private void ReleaseColors()
		{
            if (!mDisposed)
            {
                // The flag is set first, and the whole release runs only when the cache is
                // currently built.
                mDisposed = true;

                if (mTextBrush != null)
                {
                    mTextBrush.Dispose();
                    mTextBrush = null;
                }
                if (mBackgroundBrush != null)
                {
                    mBackgroundBrush.Dispose();
                    mBackgroundBrush = null;
                }
                if (mSelectedBrush != null)
                {
                    mSelectedBrush.Dispose();
                    mSelectedBrush = null;
                }
                if (mInactiveBrush != null)
                {
                    mInactiveBrush.Dispose();
                    mInactiveBrush = null;
                }
                if (mMouseOverBrush != null)
                {
                    mMouseOverBrush.Dispose();
                    mMouseOverBrush = null;
                }
                if (mFramePen != null)
                {
                    mFramePen.Dispose();
                    mFramePen = null;
                }

                // Unhook the Control events.
                mControl.BackColorChanged -= new System.EventHandler(this.control_ColorsChanged);
                mControl.ForeColorChanged -= new System.EventHandler(this.control_ColorsChanged);
                mControl.SizeChanged -= new System.EventHandler(this.control_ColorsChanged);
                mControl.HandleDestroyed -= new System.EventHandler(this.control_HandleDestroyed);
            }
        }

        /// <summary>
        /// Runs only after a release or at start, so events are never subscribed twice. Gradient
        /// brushes need a width above zero, since LinearGradientBrush rejects an empty rectangle;
        /// while they stay null, the getters use system brushes.
        /// </summary>
        private void SetupColors()
        {
            if (mDisposed)
            {
                // Hook-up the Control events.
                mControl.BackColorChanged += new System.EventHandler(this.control_ColorsChanged);
                mControl.ForeColorChanged += new System.EventHandler(this.control_ColorsChanged);
                mControl.SizeChanged += new System.EventHandler(this.control_ColorsChanged);
                mControl.HandleDestroyed += new System.EventHandler(this.control_HandleDestroyed);

                if (!mControl.ForeColor.IsSystemColor)
                {
                    mTextBrush = new SolidBrush(mControl.ForeColor);
                }
                if (!mControl.BackColor.IsSystemColor)
                {
                    mBackgroundBrush = new SolidBrush(mControl.BackColor);
                }
                if (GradientEffect)
                {
                    if (mControl.Width > 0)
                    {
                        // The gradient is horizontal, so only the x extent matters. Colour runs
                        // from the near-background tint at the left edge to the full colour at the
                        // control's right edge.
                        Rectangle gradBounds = new Rectangle(0, 0, mControl.Width, 15);
                        Color selBackColor = GetSelectedColorFrom(mControl.BackColor);
                        mSelectedBrush = new LinearGradientBrush(gradBounds, selBackColor, this.GetSelectedColor(), LinearGradientMode.Horizontal);
                        mMouseOverBrush = new LinearGradientBrush(gradBounds, selBackColor, GetMouseOverColor(), LinearGradientMode.Horizontal);
                        mInactiveBrush = new LinearGradientBrush(gradBounds, selBackColor, SystemColors.InactiveCaption, LinearGradientMode.Horizontal);
                    }
                    mFramePen = new Pen(GetFrameColor());
                }
                else if (MouseOverEffect)
                {
                    mSelectedBrush = new SolidBrush(this.GetSelectedColor());
                    mMouseOverBrush = new SolidBrush(GetMouseOverColor());
                    mFramePen = new Pen(GetFrameColor());
                }
                mDisposed = false;
            }
        }

        public delegate void ListBoxDrawItemDelegate(object item, DrawItemEventArgs e);
        private ListBoxDrawItemDelegate mListBoxDrawItem;
        public ListBoxDrawItemDelegate ListBoxDrawItem
        {
            get { return mListBoxDrawItem; }
            set
            {
                // Only a ListBox is hooked; for other controls the delegate is just stored. The
                // old handler is removed before the new value is assigned, so at most one
                // subscription exists.
                ListBox list = mControl as ListBox;

                if (mListBoxDrawItem != null && list != null)
                    list.DrawItem -= new System.Windows.Forms.DrawItemEventHandler(OnListBoxDrawItem);

                mListBoxDrawItem = value;

                if (mListBoxDrawItem != null && list != null)
                    list.DrawItem += new System.Windows.Forms.DrawItemEventHandler(OnListBoxDrawItem);
            }
        }

        private void OnListBoxDrawItem(object sender, DrawItemEventArgs e)
        {
            ListBox list = sender as ListBox;
            if (list != null)
            {
                SelectionColors.eState state = SelectionColors.eState.Normal;
                if ((e.State & DrawItemState.Focus) != 0)
                    state |= eState.Focused;
                if ((e.State & DrawItemState.Selected) != 0)
                    state |= eState.Selected;
                if (list.Focused)
                    state |= eState.HasFocus;
                // The background is painted before the caller's delegate and the frame after it,
                // so the frame stays on top of the item content.
                DrawBackground(e.Graphics, e.Bounds, state);

                ListBox listBox = sender as ListBox;
                if (listBox != null)
                {
                    // Index is -1 when there is no item to draw, for example in an empty list, and
                    // the delegate then receives a null item.
                    object item = (e.Index >= 0) ? listBox.Items[e.Index] : null;
                    mListBoxDrawItem(item, e);
                }

                DrawFrame(e.Graphics, e.Bounds, state);
            }
        }
    }
}
