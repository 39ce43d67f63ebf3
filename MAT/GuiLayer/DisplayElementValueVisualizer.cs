/*
 * Draws a numeric value gauge and lets the user bind it to a data element by drag and drop.
 * OnPaint draws a sample of the chosen number format in the content rect and, while the model has
 * no Label but Text is set, strikes a red line through the sample. The drag handlers share
 * mDropPossible and mDragElement: OnDragEnter accepts exactly one DisplayDataElement, OnDragOver
 * offers a copy, and OnDragDrop writes it into the model's Label before clearing the state. The
 * public setters ignore their value and only repaint, as OnPaint reads from the model.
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
    /// Gauge visualizer for Value element. 
    /// </summary>
    [Visualizer(typeof(DisplayElementValue))]
    [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "ValueGaugeToolItem", "Toolbox_ValueGauge", typeof(DisplayElementValueVisualizer), typeof(DisplayPageBaseControl))]
    public class DisplayElementValueVisualizer : DisplayElementVisualizer
    {
        public static object CreateInstance(object parent, IToolListItem item, Point location)
        {
            DisplayElementValue gauge = new DisplayElementValue();
            gauge.Bounds = new Rectangle(location, new Size(100, 100));
            DisplayPageBaseControl.AddGauge(parent, gauge);
            return gauge;
        }

        #region Variable

        /// <summary>
        /// Drag state set in OnDragEnter and cleared in OnDragLeave and OnDragDrop.
        /// </summary>
        bool mDropPossible = false;
        DisplayDataElement mDragElement = null;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor
        public DisplayElementValueVisualizer()
        {
            InitializeComponent();
        }

        public DisplayElementValueVisualizer(DisplayElementValue displayElement)
            : base(displayElement)
        {
            InitializeComponent();
        }
        #endregion

        #region Override

        /// <summary>
        /// Common paint function should be implemeneted in ALL inherited class 
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            using (Brush foreBrush = new SolidBrush(mDisplayElement.ForeColor.Color))
            {
                using (Font fnt = new Font(Font.FontFamily, mDisplayElement.FontHeight, GraphicsUnit.Pixel))
                {
                    StringFormat formatString = GetStringFormat();
                    RectangleF rect = GetContentRect();

                    string sampleText;
                    // Decimal builds a format such as {0:F2} from NumberDecimals and applies it to
                    // zero, giving 0.00 with the current culture's separator; the two time formats
                    // use fixed samples; any other kind falls back to Text.
                    switch (DisplayElement.NumberFormat)
                    {
                        case DisplayElementValue.NumberFormatKind.Decimal:
                            sampleText = string.Format(
                                string.Format("{{0:F{0}}}", DisplayElement.NumberDecimals),
                                0.0);
                            break;
                        case DisplayElementValue.NumberFormatKind.Time_mmsshh:
                            sampleText = "00:00.00";
                            break;
                        case DisplayElementValue.NumberFormatKind.Time_sshh:
                            sampleText = "00.00";
                            break;
                        default:
                            sampleText = Text;
                            break;
                    }
                    pe.Graphics.DrawString(sampleText, fnt, foreBrush, rect, formatString);

                    // If there is no valid label, highlight the area
                    SizeF textSize = pe.Graphics.MeasureString(sampleText, fnt, new SizeF(rect.Width, rect.Height), formatString);
                    formatString.Dispose();
                    // The strike uses the sample's size as measured within the content rect, is
                    // centred horizontally, and covers the pixel row at the vertical centre and
                    // the row above. Example: content 100 wide and 40 high from the origin, text
                    // width 40: it runs from x 30 to 70 on rows 19 and 20.
                    if (DisplayElement.Label == null && !String.IsNullOrEmpty(Text))
                    {
                        Point drawPoint = 
                            new Point(
                                (int)((rect.Left + rect.Right - textSize.Width) / 2),
                                (int)((rect.Top + rect.Bottom) / 2));
                        for (int i = drawPoint.Y - 1; i <= drawPoint.Y; i++)
                        {
                            pe.Graphics.DrawLine(Pens.Red, drawPoint.X, i, drawPoint.X + textSize.Width, i);
                        }
                    }
                }
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            // Only the "IDataElement[]" format is handled here, without calling the base; a drop
            // is allowed only for exactly one element that is a DisplayDataElement, and any other
            // payload goes to the base class.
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
                // Set on every drag-over event while the element is bindable, before the base call
                // sees it.
                e.Effect = DragDropEffects.Copy;
            }
            base.OnDragOver(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            if (mDropPossible)
            {
                // The model's Label is what OnPaint checks, so a bound gauge loses its red strike
                // on the next repaint.
                DisplayElement.Label = mDragElement;
            }
            // Cleared whether or not the drop was accepted.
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
        /// value gauge.
        /// </summary>
        private DisplayElementValue DisplayElement
        {
            get { return mDisplayElement as DisplayElementValue; }
        }

        public string LabelName
        {
            set
            {
                // Ignores the assigned value and rebuilds Text from the model, wrapped in double
                // angle brackets, e.g. <<Speed>>.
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
        /// This setter and the two below ignore their value and only repaint, since OnPaint reads
        /// the format settings from the model.
        /// </summary>
        public DisplayElementValue.NumberFormatKind NumberFormat
        {
            set
            {
                Refresh();
            }
        }

        public Int32 NumberLength
        {
            set
            {
                Refresh();
            }
        }

        public Int32 NumberDecimals
        {
            set
            {
                Refresh();
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Enables drops on the control; without AllowDrop the drag overrides above are never
        /// called.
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
