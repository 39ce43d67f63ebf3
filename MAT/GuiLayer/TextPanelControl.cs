/*
 * Draws a panel with a two-colour linear gradient background, an optional square or rounded border
 * and a single aligned text string, with all painting done in OnPaint. The gradient brush is built
 * from two anchor points that VSFormHelpers.GetGradPointLocation computes on the client rectangle.
 * It is rebuilt whenever a gradient colour, an anchor point or the control size changes. Setters
 * for colours, text, alignment and radius repaint only when the value actually changes. Pens and
 * brushes for border and text are cached and replaced, with the old one disposed, on each colour
 * change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MAT.GuiLayer
{
	public class TextPanelControl : Panel
	{
		/// <summary>
		/// Cached gradient brush; null until the first UpdateBackgroundBrush call, which OnPaint
		/// makes if a resize has not already done so.
		/// </summary>
		private Brush backgroundBrush;

		private Color mGradientColor_1 = SystemColors.Control;

		private Color mGradientColor_2 = SystemColors.Control;

		/// <summary>
		/// Start and end anchors of the gradient line; each is mapped to a pixel of the client
		/// rectangle when the brush is rebuilt.
		/// </summary>
		private eGradPointLocations mGradientFirstPoint;

		private eGradPointLocations mGradientSecondPoint = eGradPointLocations.BottomRight;

		private Color mBorderColor = SystemColors.ControlDark;

		/// <summary>
		/// Each cached pen or brush mirrors its colour field and is recreated only in that colour's
		/// setter, so the two always match.
		/// </summary>
		private Pen mBorderColorPen = new Pen(SystemColors.ControlDark);

		private Color mBorderColorHighLight = SystemColors.ControlLight;

		private Pen mBorderColorHighLightPen = new Pen(SystemColors.ControlLight);

		private Color mForeColor = Color.Black;

		private Brush mForeColorBrush = new SolidBrush(Color.Black);

		private ContentAlignment mTextAllign = ContentAlignment.TopLeft;

		private float mBorderRadius = 5;

		private string mText;

		private IContainer components;

		public TextPanelControl()
		{
			InitializeComponent();
			// Turns on user painting so the control draws itself through OnPaint.
			SetStyle(ControlStyles.UserPaint, true);
		}

		public Color GradientColor_1
		{
			get
			{
				return mGradientColor_1;
			}
			set
			{
				// Skips the brush rebuild and repaint when the same colour is assigned again.
				if (!mGradientColor_1.Equals(value))
				{
					mGradientColor_1 = value;
					UpdateBackgroundBrush();
					Refresh();
				}
			}
		}

		public Color GradientColor_2
		{
			get
			{
				return mGradientColor_2;
			}
			set
			{
				if (!mGradientColor_2.Equals(value))
				{
					mGradientColor_2 = value;
					UpdateBackgroundBrush();
					Refresh();
				}
			}
		}

		public eGradPointLocations GradientFirstPoint
		{
			get
			{
				return mGradientFirstPoint;
			}
			set
			{
				if (mGradientFirstPoint != value)
				{
					mGradientFirstPoint = value;
					UpdateBackgroundBrush();
					Refresh();
				}
			}
		}

		public eGradPointLocations GradientSecondPoint
		{
			get
			{
				return mGradientSecondPoint;
			}
			set
			{
				if (mGradientSecondPoint != value)
				{
					mGradientSecondPoint = value;
					UpdateBackgroundBrush();
					Refresh();
				}
			}
		}

		public override string Text
		{
			get
			{
				return mText;
			}
			set
			{
				if (mText != value)
				{
					mText = value;
					Refresh();
				}
			}
		}

		public Color BorderColor
		{
			get
			{
				return mBorderColor;
			}
			set
			{
				if (!mBorderColor.Equals(value))
				{
					mBorderColor = value;
					// The old pen is disposed before being replaced, so the GDI object is not left
					// for finalisation.
					mBorderColorPen.Dispose();
					mBorderColorPen = new Pen(mBorderColor);
					Refresh();
				}
			}
		}

		[Browsable(true)]
		public Color BorderColorHighLight
		{
			get
			{
				return mBorderColorHighLight;
			}
			set
			{
				if (!mBorderColorHighLight.Equals(value))
				{
					mBorderColorHighLight = value;
					mBorderColorHighLightPen.Dispose();
					mBorderColorHighLightPen = new Pen(mBorderColorHighLight);
					Refresh();
				}
			}
		}

		[Browsable(true)]
		public Color ForeColor
		{
			get
			{
				return mForeColor;
			}
			set
			{
				if (!mForeColor.Equals(value))
				{
					mForeColor = value;
					mForeColorBrush.Dispose();
					mForeColorBrush = new SolidBrush(mForeColor);
					Refresh();
				}
			}
		}

		public ContentAlignment TextAllign
		{
			get
			{
				return mTextAllign;
			}
			set
			{
				if (!mTextAllign.Equals(value))
				{
					mTextAllign = value;
					Refresh();
				}
			}
		}

		[Browsable(true)]
		public float BorderRadius
		{
			get
			{
				return mBorderRadius;
			}
			set
			{
				if (mBorderRadius != value)
				{
					mBorderRadius = value;
					// Padding.All is -1 when the sides differ, so mixed padding is also reset to
					// uniform; for example, radius 8 with padding 3 makes padding 8 on every side,
					// which the corner arcs in OnPaint use as their offsets.
					if (base.Padding.All < mBorderRadius)
					{
						base.Padding = new Padding(((int)mBorderRadius));
					}
					Refresh();
				}
			}
		}

		/// <summary>
		/// Disposes any previous brush, then spans a new gradient between the two anchor points
		/// using the current client size, so it must run again after every size change.
		/// </summary>
		private void UpdateBackgroundBrush()
		{
			if (!(this.backgroundBrush == null))
			{
				this.backgroundBrush.Dispose();
			}
			Point point = VSFormHelpers.GetGradPointLocation(base.ClientRectangle, this.GradientFirstPoint);
			Point point1 = VSFormHelpers.GetGradPointLocation(base.ClientRectangle, this.GradientSecondPoint);
			this.backgroundBrush = new LinearGradientBrush(point, point1, this.mGradientColor_1, this.mGradientColor_2);
		}

		/// <summary>
		/// Rebuilds the gradient so its anchors follow the new client rectangle.
		/// </summary>
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			this.UpdateBackgroundBrush();
		}

		/// <summary>
		/// Left empty so the base panel background is not painted first; OnPaint covers the whole
		/// client area itself.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (this.backgroundBrush == null)
			{
				this.UpdateBackgroundBrush();
			}
			// With a radius, only the rounded shape gets the gradient and the area outside it is
			// filled with transparent; with no radius, the gradient fills the whole rectangle.
			if ((double)this.BorderRadius > 0)
			{
				e.Graphics.FillRectangle(System.Drawing.Brushes.Transparent, base.ClientRectangle);
			}
			else
			{
				e.Graphics.FillRectangle(this.backgroundBrush, base.ClientRectangle);
			}
			if (this.BorderStyle == System.Windows.Forms.BorderStyle.FixedSingle)
			{
				e.Graphics.DrawRectangle(this.mBorderColorPen, base.ClientRectangle);
			}
			// Each arc box is BorderRadius wide and high, placed from the padding; e.g. width 100,
			// padding 5, radius 5 puts the top-right box at x 90..95, ending 5 pixels from the
			// edge.
			if ((double)this.BorderRadius > 0)
			{
				GraphicsPath graphicsPath = new GraphicsPath();
				graphicsPath.AddArc((float)base.Padding.Left, (float)base.Padding.Top, this.mBorderRadius, this.mBorderRadius, -180, 90);
				graphicsPath.AddArc((float)(base.Width - base.Padding.Horizontal), (float)base.Padding.Top, this.mBorderRadius, this.mBorderRadius, 270, 90);
				graphicsPath.AddArc((float)(base.Width - base.Padding.Horizontal), (float)(base.Height - base.Padding.Vertical), this.mBorderRadius, this.mBorderRadius, 0, 90);
				graphicsPath.AddArc((float)base.Padding.Left, (float)(base.Height - base.Padding.Vertical), this.mBorderRadius, this.mBorderRadius, 90, 90);
				graphicsPath.CloseFigure();
				e.Graphics.FillPath(this.backgroundBrush, graphicsPath);
				graphicsPath.Dispose();
			}
			if (!string.IsNullOrEmpty(this.Text))
			{
				// Alignment is taken against the full control size, not the padded area, and the
				// resulting point is truncated to whole pixels.
				System.Drawing.SizeF size = e.Graphics.MeasureString(this.Text, base.Font);
				System.Drawing.PointF pointF = VSFormHelpers.GetObjectLocation((System.Drawing.SizeF)base.Size, size, this.TextAllign);
				e.Graphics.DrawString(this.Text, base.Font, this.mForeColorBrush, pointF);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ((disposing && this.components != null))
			{
				this.components.Dispose();
			}
			// Releases the cached gradient brush and the pens and brush owned by this control.
			if (disposing)
			{
				if (this.backgroundBrush != null)
				{
					this.backgroundBrush.Dispose();
				}
				this.mBorderColorPen.Dispose();
				this.mBorderColorHighLightPen.Dispose();
				this.mForeColorBrush.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}



	}
}
