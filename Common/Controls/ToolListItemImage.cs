/*
 * A palette entry control that paints an optional image and a single-line label inside its
 * padding, and carries the attribute that decides where the tool may be dropped. Setting Text or
 * Image invalidates the control so that OnPaint redraws it, and setting an image also resizes the
 * height to fit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Common.Controls
{
	public class ToolListItemImage : Control, IToolListItem
	{
        private Image mImage;
        private string mText;
        private ToolListItemAttribute mAttribute;
        private System.ComponentModel.IContainer components;
		public string Text
		{
			get { return mText; }
			set
			{
				if (mText == value)
					return;
				mText = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// True when the attribute's ContainerType is the given type or a base of it. Attribute
		/// must be set before this is called.
		/// </summary>
		public bool CanDroppedIntoContainer(System.Type container)
		{
			return Attribute.ContainerType.IsAssignableFrom(container);
		}
		public ToolListItemAttribute Attribute
		{
			get
			{
				return mAttribute;
			}
			set
			{
				if (mAttribute != value)
				{
					mAttribute = value;
				}
			}
		}
		public ToolListItemImage()
		{
			InitializeComponent();
		}
		public Image Image
		{
			get
			{
				return mImage;
			}
			set
			{
				if (mImage == value)
					return;
				mImage = value;
				// Example: a 32-pixel image with the default padding of 1 gives a height of 34. A
				// null image keeps the current height.
				if (mImage != null)
					Height = mImage.Height + Padding.Vertical;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			StringFormat fmt = new StringFormat(StringFormatFlags.NoWrap);
			fmt.Alignment = StringAlignment.Near;
			fmt.LineAlignment = StringAlignment.Center;
			bool HasString = !string.IsNullOrEmpty(Text);
			bool HasImage = mImage != null;
			Point pt = new Point(Padding.Left, Padding.Top);
			RectangleF rect = new RectangleF(Padding.Left, Padding.Top,
				Width - Padding.Horizontal,
				Height - Padding.Vertical);

			if (HasImage == true)
			{
				// An image with no label is centred horizontally: width 169, padding 1 and a
				// 16-pixel image give X = 1 + (167 - 16) / 2 = 76.
				if (HasString == false)
					pt.X += (Width - Padding.Horizontal - mImage.Width) / 2;
				rect.X = pt.X + mImage.Width + 8;
			}
			if (HasImage == false)
				fmt.Alignment = StringAlignment.Center;

			if (HasString == true)
				e.Graphics.DrawString(Text, Font, SystemBrushes.ControlText, rect, fmt);
			if (HasImage == true)
			{
				pt.Y = pt.Y + (Height - mImage.Height - Padding.Vertical) / 2;
				e.Graphics.DrawImage(mImage, pt);
			}
			fmt.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Padding = new System.Windows.Forms.Padding(1);
			this.Size = new System.Drawing.Size(169, 34);
			this.ResumeLayout(false);

		}
	}
}
