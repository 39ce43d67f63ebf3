/*
 * Stands in for the missing toolbox entry made from a gauge template (*.matvis) inside a firmware
 * package. The entry shows the template's file name. The attribute it carries names this class,
 * so a drop onto a worksheet calls CreateInstance here, which imports the gauge from the
 * package's stream and adds it at the drop point.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Common.Controls;
using Common.Framework.ImportExport;

using MAT.Gauges;

namespace MAT.GuiLayer
{
    [ToolListItem("MAT", "Toolbox_Category_Templates", typeof(ToolListItemStream), typeof(WorksheetControl))]
    public class ToolListItemStream : Control, IToolListItem
    {
        private FirmwareInformation mFirmwareInformation;
        private string mPath;
        private string mText;
        private ToolListItemAttribute mAttribute;

        /// <summary>
        /// Toolbox factory: imports the gauge of the dropped entry and adds it to the worksheet or
        /// panel at the drop point. Returns null when the template cannot be read.
        /// </summary>
        public static object CreateInstance(object parent, IToolListItem item, Point location)
        {
            ToolListItemStream streamItem = item as ToolListItemStream;
            if (streamItem == null)
                return null;

            Gauge gauge;
            Stream stream = streamItem.mFirmwareInformation.OpenStream(streamItem.mPath);
            if (stream == null)
                return null;
            try
            {
                gauge = Importer.FromStream(parent, stream) as Gauge;
            }
            finally
            {
                stream.Close();
            }
            if (gauge == null)
                return null;

            gauge.Bounds = new Rectangle(location, gauge.Bounds.Size);
            WorksheetControl.AddGauge(parent, gauge);
            return gauge;
        }

        public ToolListItemStream(FirmwareInformation firmwareInformation, string path)
        {
            mFirmwareInformation = firmwareInformation;
            mPath = path;
            InitializeComponent();
            Text = Path.GetFileNameWithoutExtension(path);
        }

        #region IToolListItem Members

        public new string Text
        {
            get { return mText; }
            set
            {
                if (mText == value)
                    return;
                mText = value;
                Invalidate();
            }
        }

        public ToolListItemAttribute Attribute
        {
            get { return mAttribute; }
            set { mAttribute = value; }
        }

        /// <summary>
        /// A template is a gauge: it goes where the attribute's container type allows, or onto
        /// worksheets when the attribute names none
        /// </summary>
        public bool CanDroppedIntoContainer(Type container)
        {
            if (mAttribute != null && mAttribute.ContainerType != null)
                return mAttribute.ContainerType.IsAssignableFrom(container);
            return typeof(WorksheetControl).IsAssignableFrom(container);
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (string.IsNullOrEmpty(mText))
                return;
            RectangleF rect = new RectangleF(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                e.Graphics.DrawString(mText, Font, SystemBrushes.ControlText, rect, format);
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Padding = new Padding(1);
            this.Size = new Size(169, 34);
            this.ResumeLayout(false);
        }
    }
}
