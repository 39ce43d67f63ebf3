/*
 * Draws a text gauge: OnPaint writes the control's Text in the model's foreground colour, at the
 * model's font height in pixels, inside the client area shrunk by 3 pixels per side, and
 * OnTextChanged repaints at once so new text shows immediately. CreateInstance places a new 100 by
 * 100 text model on the page and returns that model.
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

namespace MAT.GuiLayer
{
    /// <summary>
    /// Gauge visualizer for Text Label element. 
    /// </summary>
    [Visualizer(typeof(DisplayElementText))]
    [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "TextGaugeToolItem", "Toolbox_TextGauge", typeof(DisplayElementTextVisualizer), typeof(DisplayPageBaseControl))]
    public class DisplayElementTextVisualizer : DisplayElementVisualizer
    {
        public static object CreateInstance(object parent, IToolListItem item, Point location)
        {
            DisplayElementText gauge = new DisplayElementText();
            gauge.Bounds = new Rectangle(location, new Size(100, 100));
            DisplayPageBaseControl.AddGauge(parent, gauge);
            return gauge;
        }

        #region Variable

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor
        public DisplayElementTextVisualizer()
        {
            InitializeComponent();
        }

        public DisplayElementTextVisualizer(DisplayElementText displayElement) : base(displayElement)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accepts any display element, not only a text model; OnPaint reads only ForeColor and
        /// FontHeight from the base model field.
        /// </summary>
        public DisplayElementTextVisualizer(DisplayElement displayElement) : base(displayElement)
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
                StringFormat formatString = GetStringFormat();
                RectangleF rect = ClientRectangle;
                // Shrinks each side by 3 pixels: a 100 by 100 client area becomes a 94 by 94 rect
                // at (3, 3).
                rect.Inflate(-3, -3);
                // Only the family comes from the control's Font; the size is the model's
                // FontHeight in pixels, so it does not follow the control's Font size.
                using (Font fnt = new Font(Font.FontFamily, mDisplayElement.FontHeight, GraphicsUnit.Pixel))
                {
                    pe.Graphics.DrawString(Text, fnt, foreBrush, rect, formatString);
                }
                formatString.Dispose();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Text does not repaint the gauge on its own, so the repaint is forced here after the
            // base raises the event.
            Refresh();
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

        #region Component Designer generated code

        /// <summary>
        /// Creates the container that Dispose later disposes; AllowDrop stays off, so this gauge
        /// takes no drops.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
