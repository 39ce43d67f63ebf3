/*
 * Draws a bar gauge as coloured bands and lets the user bind it to a data element by dragging one
 * onto it. OnPaint asks GetBarRect for the lower and upper limit bands inside the content rect,
 * cuts the upper band to its inner half, fills the gap between the bands with the bar colour, and
 * paints each band over the fill in its own colour. The drag handlers share mDropPossible and
 * mDragElement: OnDragEnter sets them, OnDragOver reads them to offer a copy, and OnDragDrop or
 * OnDragLeave clears them, with an accepted drop writing the element into the model's Label. The
 * public setters ignore their value and only repaint, because painting reads every setting from
 * the model.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Common.Controls;
using Common.Framework;
using Common.Framework.Document;
using MAT;

using MAT.Document;
using MAT.Data;

namespace MAT.GuiLayer
{
    /// <summary>
    /// Gauge visualizer for Bar element. 
    /// </summary>
    [Visualizer(typeof(DisplayElementBar))]
    [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "BarGaugeToolItem", "Toolbox_BarGauge", typeof(DisplayElementBarVisualizer), typeof(DisplayPageBaseControl))]
    public class DisplayElementBarVisualizer : DisplayElementVisualizer
    {
        /// <summary>
        /// Builds a new bar model 100 by 100 pixels with its top-left corner at the given location,
        /// hands it to the page through AddGauge, and returns the model rather than a visualizer.
        /// </summary>
        public static object CreateInstance(object parent, IToolListItem item, Point location)
        {
            DisplayElementBar gauge = new DisplayElementBar();
            gauge.Bounds = new Rectangle(location, new Size(100, 100));
            DisplayPageBaseControl.AddGauge(parent, gauge);
            return gauge;
        }

        #region Variable

        /// <summary>
        /// Drag state set in OnDragEnter and cleared in OnDragLeave and OnDragDrop; mDragElement is
        /// only read while mDropPossible is true.
        /// </summary>
        bool mDropPossible = false;
        DisplayDataElement mDragElement = null;
        /// <summary>
        /// Disposed in Dispose when set; this class's InitializeComponent leaves it null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor
        public DisplayElementBarVisualizer()
        {
            InitializeComponent();
        }

        public DisplayElementBarVisualizer(DisplayElementBar displayElement)
            : base(displayElement)
        {
            InitializeComponent();
        }
        #endregion

        #region Method

        /// <summary>
        /// Retrieve the upper/lower rect, with respect to the entire gauge 
        /// </summary>
        private RectangleF GetBarRect(RectangleF rect, bool bLower)
        {
            double value = bLower ? DisplayElement.LowerLimit : DisplayElement.UpperLimit;
            // Untouched copy of the full rect, needed by the mirroring steps below after rect has
            // been cut down to one band.
            RectangleF allRect = rect;
            // A limit on or outside Min..Max is replaced by Min for the lower band and Max for the
            // upper, so that band shrinks to zero size instead of running past the gauge. Example:
            // Min 0, Max 100, LowerLimit 120 gives value 0 and a zero-width lower band.
            if (value <= DisplayElement.Min || DisplayElement.Max <= value)
            {
                value = bLower ? DisplayElement.Min : DisplayElement.Max;
            }

            // Fraction of the range below the limit, 0 at Min and 1 at Max; example: Min 0, Max
            // 100, limit 20 gives 0.2.
            double scale = (value - DisplayElement.Min) / (DisplayElement.Max - DisplayElement.Min);
            double split;
            switch (DisplayElement.Direction)
            {
                case DisplayElementBar.DirectionKind.Horizontal:
                case DisplayElementBar.DirectionKind.Horizontal_Reversed:
                    // The split is measured from the left: the lower band runs from the left edge
                    // to the split, the upper band from the split to the right edge. Example: Left
                    // 0, Width 200, scale 0.2 gives split 40 and lower band 0..40; scale 0.8 gives
                    // split 160 and upper band 160..200.
                    split = rect.Left + rect.Width * scale;
                    // Limit on the left must be less than the value
                    if (bLower)
                    {
                        rect.Width = (float)split - rect.X;
                    }
                    else
                    {
                        // Limit on the right must be greater than the value
                        rect.Width = rect.Right - (float)split;
                        rect.X = (float)split;
                    }

                    // Adjust for the reversed case
                    if (DisplayElement.Direction == DisplayElementBar.DirectionKind.Horizontal_Reversed)
                    {
                        // Mirrors the band inside the full rect while keeping its width, so it is
                        // measured from the right edge; with the numbers above the lower band
                        // 0..40 becomes 160..200 and the upper band 160..200 becomes 0..40.
                        rect.X = allRect.Right - (rect.Left - allRect.Left) - rect.Width;
                    }
                    break;

                case DisplayElementBar.DirectionKind.Vertical:
                case DisplayElementBar.DirectionKind.Vertical_Reversed:
                    // Vertical bars grow upward, so the split is measured from the bottom: the
                    // lower band runs from the split down to the bottom edge, the upper band from
                    // the top edge down to the split. Example: Top 0, Height 100, scale 0.2 gives
                    // split 80 and lower band 80..100.
                    split = rect.Bottom - rect.Height * scale;
                    // Limit on the bottom
                    if (bLower)
                    {
                        rect.Height = rect.Bottom - (float)split;
                        rect.Y = (float)split;
                    }
                    else
                    {
                        // Limit on the top must be greater than the value
                        rect.Height = (float)split - rect.Y;
                    }

                    // Adjust for the reversed case
                    if (DisplayElement.Direction == DisplayElementBar.DirectionKind.Vertical_Reversed)
                    {
                        // Mirrors the band top to bottom inside the full rect, so in the reversed
                        // case the lower band sits at the top; the band 80..100 above becomes
                        // 0..20.
                        rect.Y = allRect.Bottom - (rect.Top - allRect.Top) - rect.Height;
                    }
                    break;

                default:
                    // An unknown direction yields empty bands, which OnPaint neither trims nor
                    // paints.
                    return RectangleF.Empty;
            }
            return rect;
        }
        #endregion

        #region Override

        /// <summary>
        /// Common paint function should be implemeneted in ALL inherited class 
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // Base painting runs first, so the fill and bands below are drawn on top of it.
            base.OnPaint(pe);

            // Draw Bar
            RectangleF rcContent = GetContentRect();
            // Both bands are cut from the same content rect and must exist before the switch,
            // because the fill is derived from their inner edges.
            RectangleF lower = GetBarRect(rcContent, true);
            RectangleF upper = GetBarRect(rcContent, false);
            RectangleF rcFill;
            // In every known direction the upper band keeps only its half next to the fill, and
            // the fill spans the gap between the two bands. Horizontal example with content 0..200
            // and bands 0..40 and 160..200: the upper band becomes 160..180 and the fill 40..160.
            switch (DisplayElement.Direction)
            {
                case DisplayElementBar.DirectionKind.Horizontal:
                    // Upper (right) bar must be smaller than half
                    upper.Width = upper.Width / 2;

                    // Fill in middle
                    rcFill = new RectangleF(
                        lower.Right,
                        rcContent.Top,
                        upper.Left - lower.Right,
                        rcContent.Height
                        );
                    break;

                // The mirrored upper band lies on the left, 0..40 in the example, so it moves
                // right by half its width to keep 20..40 beside the fill, which runs from 40 to
                // the lower band's left edge at 160.
                case DisplayElementBar.DirectionKind.Horizontal_Reversed:
                    // Lower (right) bar must be smaller than half
                    upper.X += upper.Width / 2;
                    upper.Width = upper.Width / 2;

                    // Fill in middle
                    rcFill = new RectangleF(
                        upper.Right,
                        rcContent.Top,
                        lower.Left - upper.Right,
                        rcContent.Height
                        );
                    break;

                // The upper band is at the top, so it keeps its lower half; with height 100 and
                // band 0..20 it becomes 10..20, and the fill runs from 20 down to the lower band's
                // top at 80.
                case DisplayElementBar.DirectionKind.Vertical:
                    // Upper (right) bar must be smaller than half
                    upper.Y += upper.Height / 2;
                    upper.Height -= upper.Height / 2;

                    // Fill in middle
                    rcFill = new RectangleF(
                        rcContent.Left,
                        upper.Bottom,
                        rcContent.Width,
                        lower.Top - upper.Bottom
                        );
                    break;

                // The mirrored upper band is at the bottom, so keeping its top half turns 80..100
                // into 80..90, and the fill runs from the lower band's bottom at 20 down to 80.
                case DisplayElementBar.DirectionKind.Vertical_Reversed:
                    // Lower (right) bar must be smaller than half
                    upper.Height -= upper.Height / 2;

                    // Fill in middle
                    rcFill = new RectangleF(
                        rcContent.Left,
                        lower.Bottom,
                        rcContent.Width,
                        upper.Top - lower.Bottom
                        );
                    break;

                default:
                    // No bands in this case, so the bar colour covers the whole content rect.
                    rcFill = rcContent;
                    break;
            }

            // The fill is painted before the bands so the limit colours lie on top of it; each
            // brush is disposed right after its single use.
            using (Brush brush = new SolidBrush(DisplayElement.BarColor.Color))
            {
                pe.Graphics.FillRectangle(brush, rcFill);
            }

            // Bands that GetBarRect returned empty are not painted.
            if (!lower.IsEmpty)
            {
                using (Brush brush = new SolidBrush(DisplayElement.LowerLimitColor.Color))
                {
                    pe.Graphics.FillRectangle(brush, lower);
                }
            }

            if (!upper.IsEmpty)
            {
                using (Brush brush = new SolidBrush(DisplayElement.UpperLimitColor.Color))
                {
                    pe.Graphics.FillRectangle(brush, upper);
                }
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Only the "IDataElement[]" format is handled here and the base is then not called;
            // any other payload goes to the base class. A drop is allowed only for exactly one
            // element that is a DisplayDataElement; a multi-selection or another element type
            // leaves mDropPossible false, so OnDragOver offers no copy.
            IDataElement[] selectedElements = e.Data.GetData("IDataElement[]") as IDataElement[];
            if (selectedElements != null)
            {
                mDropPossible = selectedElements.Length == 1 &&
                                selectedElements[0] is DisplayDataElement;
                if (mDropPossible)
                {
                    mDragElement = selectedElements[0] as DisplayDataElement;
                }
            }
            else
            {
                base.OnDragEnter(e);
            }
        }

        protected override void OnDragLeave(EventArgs e)
        {
            // Clearing here keeps a drag that left the gauge from binding the remembered element
            // on a later drop.
            mDragElement = null;
            mDropPossible = false;
            base.OnDragLeave(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            if (mDropPossible)
            {
                // Set on every drag-over event while the element is bindable; the base call comes
                // after this and sees the effect.
                e.Effect = DragDropEffects.Copy;
            }
            base.OnDragOver(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            // The element goes into the model's Label; the visualizer's own Label setter does
            // nothing, and the shown text comes through LabelName.
            if (mDropPossible)
            {
                // Bar gauge view follows the method of the bar gauge model. 
                DisplayElement.Label = mDragElement;
            }
            // Cleared whether or not the drop was accepted, so the next drag starts from
            // OnDragEnter again.
            mDropPossible = false;
            mDragElement = null;
            base.OnDragDrop(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Typed view of the base model field; the as-cast gives null for a model that is not a
        /// bar, and painting and dropping dereference it.
        /// </summary>
        private DisplayElementBar DisplayElement
        {
            get { return mDisplayElement as DisplayElementBar; }
        }

        public string LabelName
        {
            set
            {
                // Ignores the assigned value and rebuilds Text from the model, wrapped in double
                // angle brackets: a name of Speed shows as <<Speed>>.
                Text = string.Format("<<{0}>>", DisplayElement.LabelName);
                Refresh();
            }
        }

        public DisplayDataElement Label
        {
            set
            {
                // This should not get the visual update - the LabelName will get updated. 
            }
        }

        /// <summary>
        /// This and the setters below ignore their value and only repaint, since OnPaint and
        /// GetBarRect read these settings straight from the model.
        /// </summary>
        public float Max
        {
            set
            {
                Refresh();
            }
        }

        public float Min
        {
            set
            {
                Refresh();
            }
        }

        public DisplayElementBar.DirectionKind Direction
        {
            set
            {
                Refresh();
            }
        }

        public DisplayColor BarColor
        {
            set
            {
                Refresh();
            }
        }

        public float LowerLimit
        {
            set
            {
                Refresh();
            }
        }

        public DisplayColor LowerLimitColor
        {
            set
            {
                Refresh();
            }
        }

        public float UpperLimit
        {
            set
            {
                Refresh();
            }
        }

        public DisplayColor UpperLimitColor
        {
            set
            {
                Refresh();
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Enables drops on the control; without AllowDrop WinForms raises none of the drag events
        /// overridden above.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AllowDrop = true;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
