/*
 * Windows Forms control that renders a DisplayElement. It draws an optional single or double frame
 * and a caption centred along the top edge. It also gives derived visualizers the inner content
 * area and a StringFormat that matches the element's alignment. Frame style, alignment and frame
 * colour are read from the element on each paint, while the caption text and caption height are
 * held in the control. The setter-only properties in the IGridItemControl region mirror element
 * property names: most of them just repaint, and the colour ones pass a DisplayColor's Color to
 * the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MAT.Document;
using Common.Framework.Document;
using Common.Framework.CommandStack;
using Common.Controls;

namespace MAT.GuiLayer
{
    public class DisplayElementVisualizer : Control, IGridItemControl
    {
        #region Fields

        /// <summary>
        /// Stays null when the parameterless constructor is used. OnPaint and GetBorder dereference
        /// it, so painting needs the element constructor.
        /// </summary>
        protected DisplayElement mDisplayElement = null;
        protected PropertyValueHelper mPropertyHelper = null;
        private string mCaption = null;

        #endregion

        #region InitializeComponent
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Pixel size of the caption font, used when measuring the caption, when drawing it and
        /// when computing the top border.
        /// </summary>
        private byte mCaptionHeight = 16;

        #endregion
        #region Constructors

        public DisplayElementVisualizer()
        {
            InitializeComponent();
            ResizeRedraw = true;
            DoubleBuffered = true;
        }

        public DisplayElementVisualizer(DisplayElement displayElement)
        {
            mDisplayElement = displayElement;
            mPropertyHelper = new PropertyValueHelper(this, mDisplayElement);

            // These assignments use the DisplayColor setters declared below, which forward the
            // colours to Control.BackColor and Control.ForeColor.
            BackColor = DisplayColors.White;
            ForeColor = DisplayColors.Black;
            InitializeComponent();
            ResizeRedraw = true;
            DoubleBuffered = true;
        }
        #endregion

        #region Properties

        protected bool IsInitialized
        {
            // Returns false before a helper exists, after the handle is destroyed, or while the
            // helper reports that it is not initialised.
            get { return (null != mPropertyHelper) && mPropertyHelper.IsInitialized; }
        }
        #endregion

        #region Methods

        #region Protected
        protected override void OnHandleDestroyed(EventArgs e)
        {
            mPropertyHelper = null;
            base.OnHandleDestroyed(e);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            System.Drawing.Drawing2D.GraphicsState state = pe.Graphics.Save();

            if (mDisplayElement.Frame != DisplayElement.FrameKind.None)
            {
                Rectangle rect = ClientRectangle;
                // The caption area is cut out of the clip so the frame line does not run through
                // the text. Example: a client width of 100 and a caption width of 40 give a cut
                // from X 28 with width 44, which leaves 2 pixels either side of the centred text.
                if (!string.IsNullOrEmpty(mCaption))
                {
                    using (Font f = new Font(Font.FontFamily, mCaptionHeight, GraphicsUnit.Pixel))
                    {
                        SizeF size = pe.Graphics.MeasureString(mCaption, f);
                        pe.Graphics.ExcludeClip(
                                new Rectangle((int)(rect.Left + rect.Right - size.Width) / 2 - 2, 0, (int)size.Width + 4, (int)size.Height));
                    }
                }
                // The frame is inset by half the border, so it sits inside the padding that
                // GetContentRect removes in full. Example: a Single frame, no caption and a 100 by
                // 50 client give border 3, an inset of 1 and a shrink of 3, so the rectangle is
                // (1, 1) sized 97 by 47.
                Padding border = GetBorder();
                rect.X += border.Left / 2;
                rect.Y += border.Top / 2;
                rect.Width -= border.Horizontal / 2;
                rect.Height -= border.Vertical / 2;
                using (Pen pen = new Pen(mDisplayElement.ForeColor.Color))
                {
                    switch (mDisplayElement.Frame)
                    {
                        case DisplayElement.FrameKind.Single:
                            pe.Graphics.DrawRectangle(pen, rect);
                            break;
                        case DisplayElement.FrameKind.Double:
                            // Double draws one rectangle 1 pixel inside the inset rectangle and a
                            // second 1 pixel outside it.
                            rect.Inflate(-1, -1);
                            pe.Graphics.DrawRectangle(pen, rect);
                            rect.Inflate(2, 2);
                            pe.Graphics.DrawRectangle(pen, rect);
                            break;
                    }
                }
            }
            // Restoring the saved state lifts the caption clip, so the caption itself can be
            // drawn.
            pe.Graphics.Restore(state);

            if (!string.IsNullOrEmpty(mCaption))
            {
                using (Brush brush = new SolidBrush(mDisplayElement.ForeColor.Color))
                {
                    using (StringFormat format = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near, FormatFlags = StringFormatFlags.NoWrap })
                    {
                        // The caption box is the client rectangle narrowed by 3 pixels on each
                        // side; the text is top-aligned, centred and not wrapped.
                        RectangleF rect = ClientRectangle;
                        rect.Inflate(-3, 0);
                        using (Font f = new Font(Font.FontFamily, mCaptionHeight, GraphicsUnit.Pixel))
                            pe.Graphics.DrawString(mCaption, f, brush, rect, format);
                    }
                }
            }
        }

        /// <summary>
        /// Frame padding is 3 pixels for Single, 5 for Double and 0 otherwise. A caption adds its
        /// font height to Top even when no frame is drawn.
        /// </summary>
        protected Padding GetBorder()
        {
            Padding result;
            switch (mDisplayElement.Frame)
            {
                case DisplayElement.FrameKind.Single:
                    result = new Padding(3);
                    break;
                case DisplayElement.FrameKind.Double:
                    result = new Padding(5);
                    break;
                default:
                    result = new Padding(0);
                    break;
            }

            if (!string.IsNullOrEmpty(mCaption))
            {
                using (Font f = new Font(Font.FontFamily, mCaptionHeight, GraphicsUnit.Pixel))
                    result.Top += f.Height;
            }

            return result ;
        }

        /// <summary>
        /// Client rectangle minus the full border from GetBorder. For example, a 100 by 50 client
        /// with a Single frame and no caption gives (3, 3, 94, 44).
        /// </summary>
        protected RectangleF GetContentRect()
        {
            RectangleF result = ClientRectangle;
            Padding border = GetBorder();
            result.X += border.Left;
            result.Width -= border.Horizontal;
            result.Y += border.Top;
            result.Height -= border.Vertical;
            return result;
        }

        /// <summary>
        /// Alignment starts centred on both axes; Left and Top map to Near, and Right and Bottom
        /// map to Far. The caller owns the returned StringFormat and must dispose it.
        /// </summary>
        protected StringFormat GetStringFormat()
        {
            StringFormat result = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap };
            switch (mDisplayElement.HorizontalAlignment)
            {
                case DisplayElement.HorizontalAlignmentKind.Left:
                    result.Alignment = StringAlignment.Near;
                    break;
                case DisplayElement.HorizontalAlignmentKind.Right:
                    result.Alignment = StringAlignment.Far;
                    break;
            }

            switch (mDisplayElement.VerticalAlignment)
            {
                case DisplayElement.VerticalAlignmentKind.Top:
                    result.LineAlignment = StringAlignment.Near;
                    break;
                case DisplayElement.VerticalAlignmentKind.Bottom:
                    result.LineAlignment = StringAlignment.Far;
                    break;
            }
            return result;
        }
        #endregion
        #endregion

        #region IGridItemControl

        /// <summary>
        /// The value is ignored, because the repaint reads the frame style from the element; the
        /// two alignment setters below work the same way.
        /// </summary>
        public DisplayElement.FrameKind Frame
        {
            set { Refresh(); }
        }

        public DisplayElement.HorizontalAlignmentKind HorizontalAlignment
        {
            set { Refresh(); }
        }

        public DisplayElement.VerticalAlignmentKind VerticalAlignment
        {
            set { Refresh(); }
        }

        //This property has been set to hide the Inherited from base class
        public new int FontHeight
        {
            set
            {
                // Sets the protected Control.FontHeight and then repaints.
                base.FontHeight = value;
                Refresh();
            }
        }

        public new DisplayColor ForeColor
        {
            set { ((Control)this).ForeColor = value.Color; }
        }

        public new DisplayColor BackColor
        {
            set { ((Control)this).BackColor = value.Color; }
        }

        public string Caption
        {
            set
            {
                mCaption = value;
                Refresh();
            }
        }

        public byte CaptionHeight
        {
            set
            {
                mCaptionHeight = value;
                Refresh();
            }
        }

        IGridItem IGridItemControl.GridItem
        {
            get { return mDisplayElement; }
        }

        /// <summary>
        /// This explicit implementation forwards to the control's own Bounds.
        /// </summary>
        Rectangle IGridItemControl.Bounds
        {
            get { return Bounds; }
            set { Bounds = value; }
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
