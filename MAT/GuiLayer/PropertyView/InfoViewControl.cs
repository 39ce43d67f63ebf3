/*
 * Stands in for the missing information list of the data setup compare control: an owner-drawn
 * two-column list of header and text pairs (AddInfoItem). The rows lie on a background gradient
 * between GradientColor_1 and GradientColor_2, running from GradientFirstPoint to
 * GradientSecondPoint of the control, and while GridLines is set each row ends in a line that
 * fades from GradientLineColor_1 to GradientLineColor_2. Headers are drawn in InfoHeaderFont and
 * InfoHeaderForeColor (an item with a font of its own uses that one), texts in InfoTextFont and
 * InfoTextForeColor. Rows are RowHeight high, or with RowHeightAutoSize share the height of the
 * control less RowHeightAutoSizeSpace.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace MAT.GuiLayer.PropertyView
{
    public class InfoViewControl : ListView
    {
        #region Fields

        /// <summary>
        /// Both gradient colours start as the control colour, so the background stays flat until
        /// one of them is changed.
        /// </summary>
        private Color mGradientColor_1 = SystemColors.Control;
        private Color mGradientColor_2 = SystemColors.Control;
        /// <summary>
        /// By default the gradient runs corner to corner; when both points resolve to the same
        /// point, CreateBackgroundBrush falls back to a solid brush in GradientColor_1.
        /// </summary>
        private eGradPointLocations mGradientFirstPoint = eGradPointLocations.TopLeft;
        private eGradPointLocations mGradientSecondPoint = eGradPointLocations.BottomRight;
        private Color mGradientLineColor_1 = SystemColors.ControlDarkDark;
        private Color mGradientLineColor_2 = SystemColors.Control;
        /// <summary>
        /// Backs the GridLines property that hides ListView.GridLines; only OnDrawItem reads it, to
        /// draw a faded line under each row.
        /// </summary>
        private bool mGridLines;
        private Font mInfoHeaderFont = new Font("Arial", 9.75F, FontStyle.Bold);
        private Color mInfoHeaderForeColor = SystemColors.ControlDarkDark;
        private Font mInfoTextFont = new Font("Arial", 9.75F, FontStyle.Regular);
        private Color mInfoTextForeColor = SystemColors.WindowText;
        /// <summary>
        /// Matches the 20-pixel image height set in InitializeComponent, so the first
        /// UpdateRowHeight call does not need to change the image list.
        /// </summary>
        private int mRowHeight = 20;
        private bool mRowHeightAutoSize;
        /// <summary>
        /// Subtracted from the client height before that height is divided among the rows when
        /// RowHeightAutoSize is set.
        /// </summary>
        private float mRowHeightAutoSizeSpace;

        private ColumnHeader colHeader;
        private ColumnHeader colText;
        /// <summary>
        /// Its images are 1 pixel wide, and their height is the row height; InitializeComponent
        /// makes it the SmallImageList.
        /// </summary>
        private ImageList imlRowHeight;
        private IContainer components;

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent has to run first, because UpdateRowHeight reads imlRowHeight; double
        /// buffering lets each row's gradient be painted without flicker.
        /// </summary>
        public InfoViewControl()
        {
            InitializeComponent();
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            UpdateRowHeight();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each appearance setter stores its value and calls Invalidate, so the next paint picks it
        /// up; the row height setters go through UpdateRowHeight, which invalidates as well.
        /// </summary>
        public Color GradientColor_1
        {
            get { return mGradientColor_1; }
            set { mGradientColor_1 = value; Invalidate(); }
        }

        public Color GradientColor_2
        {
            get { return mGradientColor_2; }
            set { mGradientColor_2 = value; Invalidate(); }
        }

        public eGradPointLocations GradientFirstPoint
        {
            get { return mGradientFirstPoint; }
            set { mGradientFirstPoint = value; Invalidate(); }
        }

        public eGradPointLocations GradientSecondPoint
        {
            get { return mGradientSecondPoint; }
            set { mGradientSecondPoint = value; Invalidate(); }
        }

        public Color GradientLineColor_1
        {
            get { return mGradientLineColor_1; }
            set { mGradientLineColor_1 = value; Invalidate(); }
        }

        public Color GradientLineColor_2
        {
            get { return mGradientLineColor_2; }
            set { mGradientLineColor_2 = value; Invalidate(); }
        }

        /// <summary>
        /// Draws the gradient line under each row (instead of the list's own grid lines)
        /// </summary>
        public new bool GridLines
        {
            get { return mGridLines; }
            set { mGridLines = value; Invalidate(); }
        }

        public Font InfoHeaderFont
        {
            get { return mInfoHeaderFont; }
            // The header column is measured in this font, so its width is recomputed; InfoTextFont
            // has no such step, because the text column only takes the remaining width.
            set { mInfoHeaderFont = value; UpdateColumnWidths(); Invalidate(); }
        }

        public Color InfoHeaderForeColor
        {
            get { return mInfoHeaderForeColor; }
            set { mInfoHeaderForeColor = value; Invalidate(); }
        }

        public Font InfoTextFont
        {
            get { return mInfoTextFont; }
            set { mInfoTextFont = value; Invalidate(); }
        }

        public Color InfoTextForeColor
        {
            get { return mInfoTextForeColor; }
            set { mInfoTextForeColor = value; Invalidate(); }
        }

        public int RowHeight
        {
            get { return mRowHeight; }
            // The field keeps the value as given; UpdateRowHeight clamps it to 1..256 only when it
            // applies it.
            set { mRowHeight = value; UpdateRowHeight(); }
        }

        public bool RowHeightAutoSize
        {
            get { return mRowHeightAutoSize; }
            set { mRowHeightAutoSize = value; UpdateRowHeight(); }
        }

        public float RowHeightAutoSizeSpace
        {
            get { return mRowHeightAutoSizeSpace; }
            set { mRowHeightAutoSizeSpace = value; UpdateRowHeight(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a row with a header and its text
        /// </summary>
        public ListViewItem AddInfoItem(string header, string text)
        {
            // Null header or text becomes an empty string; an empty text turns the row into a
            // title row in OnDrawSubItem.
            ListViewItem item = new ListViewItem(header ?? string.Empty);
            item.SubItems.Add(text ?? string.Empty);
            Items.Add(item);
            // With RowHeightAutoSize the height depends on Items.Count, so it changes with every
            // item added.
            UpdateRowHeight();
            UpdateColumnWidths();
            return item;
        }

        /// <summary>
        /// A list view takes its row height from the small image list
        /// </summary>
        private void UpdateRowHeight()
        {
            // Example with auto size: client height 100, space 10 and 3 items give (100 - 10) / 3
            // = 30; a space larger than the height gives a negative value, which the clamp raises
            // to 1.
            int height = mRowHeight;
            if (mRowHeightAutoSize && Items.Count > 0)
                height = (int)((ClientSize.Height - mRowHeightAutoSizeSpace) / Items.Count);
            // An ImageList accepts image sizes of at most 256, so larger heights are capped there.
            height = Math.Max(1, Math.Min(256, height));
            // Skips the reassignment when the height already matches, as on most resizes without
            // auto size.
            if (imlRowHeight.ImageSize.Height != height)
                imlRowHeight.ImageSize = new Size(1, height);
            Invalidate();
        }

        /// <summary>
        /// The header column is as wide as its widest header, the text column takes the rest
        /// </summary>
        private void UpdateColumnWidths()
        {
            int headerWidth = 0;
            foreach (ListViewItem item in Items)
            {
                // An item whose Font differs from the control's Font is drawn in its own font, so
                // it is left out of this measurement.
                if (item.Font == null || item.Font.Equals(Font))
                    headerWidth = Math.Max(headerWidth, TextRenderer.MeasureText(item.Text, mInfoHeaderFont).Width);
            }
            int width = Math.Max(0, ClientSize.Width);
            // Adds 8 pixels of padding and caps the column at half the width: a 200-pixel header
            // in a 300-pixel control gives min(208, 150) = 150, leaving 150 for the text.
            headerWidth = Math.Min(headerWidth + 8, width / 2);
            colHeader.Width = headerWidth;
            colText.Width = Math.Max(0, width - headerWidth);
        }

        /// <summary>
        /// The brush spans the whole client rectangle, so each row shows its own slice of one
        /// gradient instead of restarting it; the caller disposes it.
        /// </summary>
        private Brush CreateBackgroundBrush()
        {
            Rectangle bounds = ClientRectangle;
            Point first = VSFormHelpers.GetGradPointLocation(bounds, mGradientFirstPoint);
            Point second = VSFormHelpers.GetGradPointLocation(bounds, mGradientSecondPoint);
            // A linear gradient needs two distinct points.
            if (first == second)
                return new SolidBrush(mGradientColor_1);
            return new LinearGradientBrush(first, second, mGradientColor_1, mGradientColor_2);
        }

        #endregion

        #region Overrides

        protected override void OnResize(EventArgs e)
        {
            // Resizing changes both the auto-sized row height and the space left for the text
            // column.
            base.OnResize(e);
            UpdateRowHeight();
            UpdateColumnWidths();
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            // Column headers are hidden by HeaderStyle.None; any header still drawn uses the
            // default look.
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // Spans the full client width rather than the item bounds, so the area to the right of
            // the last column gets the background too.
            Rectangle bounds = new Rectangle(0, e.Bounds.Y, ClientSize.Width, e.Bounds.Height);
            using (Brush brush = CreateBackgroundBrush())
                e.Graphics.FillRectangle(brush, bounds);
            // The line brush runs from Left to Right, so very narrow rows skip the line instead of
            // building a degenerate gradient.
            if (mGridLines && bounds.Width > 1)
            {
                using (LinearGradientBrush lineBrush = new LinearGradientBrush(
                    new Point(bounds.Left, 0), new Point(bounds.Right, 0), mGradientLineColor_1, mGradientLineColor_2))
                {
                    // The line fills the row's bottom pixel row, inside the bounds just painted.
                    e.Graphics.FillRectangle(lineBrush, bounds.Left, bounds.Bottom - 1, bounds.Width, 1);
                }
            }
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            Font font;
            Color color;
            if (e.ColumnIndex == 0)
            {
                // Uses the same test as UpdateColumnWidths: only a font that differs from the
                // control's Font counts as the item's own.
                bool ownFont = e.Item.Font != null && !e.Item.Font.Equals(Font);
                font = ownFont ? e.Item.Font : mInfoHeaderFont;
                color = mInfoHeaderForeColor;
            }
            else
            {
                font = mInfoTextFont;
                color = mInfoTextForeColor;
            }
            Rectangle bounds = e.Bounds;
            // A header with an empty text, added through AddInfoItem with an empty text, is drawn
            // up to the right edge instead of being cut at the header column.
            if (e.ColumnIndex == 0 && e.Item.SubItems.Count > 1 && e.Item.SubItems[1].Text.Length == 0)
            {
                // A header without text (the title row) may use the whole row
                bounds.Width = ClientSize.Width - bounds.X;
            }
            // Leaves a 2-pixel margin on the left and right of each cell.
            bounds.Inflate(-2, 0);
            // Text is kept to one line, is cut with an ellipsis when too long, and shows '&'
            // literally instead of as a mnemonic.
            TextRenderer.DrawText(e.Graphics, e.SubItem.Text, font, bounds, color,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
            base.OnDrawSubItem(e);
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // The container owns imlRowHeight, which was created with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Details view with OwnerDraw set is what makes the list call the OnDraw overrides above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.colHeader = new ColumnHeader();
            this.colText = new ColumnHeader();
            this.imlRowHeight = new ImageList(this.components);
            this.SuspendLayout();
            // 
            // imlRowHeight
            // 
            this.imlRowHeight.ColorDepth = ColorDepth.Depth8Bit;
            this.imlRowHeight.ImageSize = new Size(1, 20);
            // 
            // InfoViewControl
            // 
            this.Columns.AddRange(new ColumnHeader[] { this.colHeader, this.colText });
            this.FullRowSelect = true;
            this.HeaderStyle = ColumnHeaderStyle.None;
            this.MultiSelect = false;
            this.OwnerDraw = true;
            this.SmallImageList = this.imlRowHeight;
            this.View = View.Details;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
