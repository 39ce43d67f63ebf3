/*
 * Stands in for the missing visualizer base of the data element gauges (ValueGaugeVisualizer,
 * TableGaugeVisualizer). The control is split in two: the upper panel shows the caption, which
 * is the channel name with the unit after it while HeaderUnitTextVisible is set, and the lower
 * panel holds the value controls of the derived class. The control follows the gauge: value
 * changes of the gauge's element arrive through OnValueUpdate (with mValueUpdating set), a new
 * element through OnDataElementChanged, and the caption height through CaptionHeight. Moving the
 * splitter writes the layout back to the gauge (OnUpdateLayoutProperties) and keeps it as the
 * default for new gauges (SaveDefaultSettings). A drop of "IDataElement[]" makes the first
 * element that CanDrop accepts the gauge's value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using App.Properties;

using Common.Controls;
using Common.Framework;
using Common.Framework.CommandStack;
using Common.Framework.Document;

using MAT.Data;
using MAT.Document;
using MAT.Gauges;

namespace MAT.GuiLayer
{
    [ControlShapeRectangular]
    public class LabelVisualizer : UserControl, IGridItemControl, IVisualizer
    {
        #region Fields

        protected DataElementGauge mGauge;
        protected bool mValueUpdating;
        protected SplitContainer splitContainer;

        private IContainer components;
        private Font mCaptionFont;
        private bool mHeaderUnitTextVisible = true;
        private int mCaptionHeight;
        private bool mLayoutUpdating;
        private bool mCalculatingLayout;

        #endregion

        #region Constructors

        public LabelVisualizer()
        {
            InitializeComponent();
        }

        public LabelVisualizer(DataElementGauge gauge)
        {
            mGauge = gauge;
            InitializeComponent();
            mCaptionHeight = mGauge.CaptionHeight;
            new PropertyValueHelper(this, mGauge);
            mGauge.PropertyChanged += Gauge_PropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Shows the unit in brackets after the channel name in the caption
        /// </summary>
        public bool HeaderUnitTextVisible
        {
            set
            {
                mHeaderUnitTextVisible = value;
                splitContainer.Panel1.Invalidate();
            }
        }

        /// <summary>
        /// The unit of the gauge's element, or an empty string
        /// </summary>
        public string Unit
        {
            get
            {
                if (mGauge == null || mGauge.Value == null || mGauge.Value.Unit == null)
                    return string.Empty;
                return mGauge.Value.Unit;
            }
        }

        /// <summary>
        /// The colour of the data provider the element comes from; grey while the gauge has no
        /// element
        /// </summary>
        public Color ChannelNameColor
        {
            get
            {
                if (mGauge == null || mGauge.Value == null)
                    return SystemColors.GrayText;
                if (mGauge.DataProvider != null && mGauge.DataProvider.Color.A != 0)
                    return mGauge.DataProvider.Color;
                return SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Set from the gauge: the height of the caption panel
        /// </summary>
        public int CaptionHeight
        {
            set
            {
                mCaptionHeight = value;
                ApplyCaptionHeight();
                OnCalcLayout();
            }
        }

        /// <summary>
        /// Set from the gauge whenever it gets another element (or the unit of its element
        /// changes)
        /// </summary>
        public IValueGet Value
        {
            set { OnDataElementChanged(); }
        }

        /// <summary>
        /// The caption: channel name, or the label name while the element is not found
        /// </summary>
        protected string CaptionText
        {
            get
            {
                if (mGauge == null)
                    return string.Empty;
                string text = mGauge.Value != null ? mGauge.Value.Name : mGauge.LabelName;
                if (mHeaderUnitTextVisible && Unit.Length > 0)
                    text = string.Format("{0} [{1}]", text, Unit);
                return text;
            }
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// The gauge got another element: repaints the caption, lays out again and shows the
        /// value
        /// </summary>
        protected virtual void OnDataElementChanged()
        {
            splitContainer.Panel1.Invalidate();
            OnCalcLayout();
            UpdateValue(new ValueChangedEventArgs(mGauge.Value));
        }

        /// <summary>
        /// The value of the element changed; mValueUpdating is set while this runs
        /// </summary>
        protected virtual void OnValueUpdate(ValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the layout of the control back to the gauge
        /// </summary>
        protected virtual void OnUpdateLayoutProperties()
        {
            if (!splitContainer.Panel1Collapsed)
                mGauge.CaptionHeight = splitContainer.SplitterDistance;
        }

        /// <summary>
        /// Sizes the caption font to the caption panel
        /// </summary>
        protected virtual void OnCalcLayout()
        {
            float height = Math.Max(1f, (splitContainer.Panel1.ClientSize.Height - 2) * 0.8f);
            if (mCaptionFont == null || mCaptionFont.Size != height)
            {
                if (mCaptionFont != null)
                    mCaptionFont.Dispose();
                mCaptionFont = new Font("Arial", height, GraphicsUnit.Pixel);
            }
            splitContainer.Panel1.Invalidate();
        }

        /// <summary>
        /// Whether a dragged element can become the gauge's value
        /// </summary>
        protected virtual bool CanDrop(IDataElement[] dragElements, IDataElement element)
        {
            return true;
        }

        /// <summary>
        /// Keeps the layout of this control as the default for new gauges
        /// </summary>
        protected virtual void SaveDefaultSettings()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the user changed the layout (splitters): writes it to the gauge and keeps
        /// it as the default
        /// </summary>
        public void UpdateLayoutProperties()
        {
            if (mLayoutUpdating || mGauge == null || !mGauge.Created || mGauge.Destroying)
                return;
            mLayoutUpdating = true;
            try
            {
                OnUpdateLayoutProperties();
                SaveDefaultSettings();
            }
            finally
            {
                mLayoutUpdating = false;
            }
            OnCalcLayout();
        }

        private void UpdateValue(ValueChangedEventArgs e)
        {
            bool updating = mValueUpdating;
            mValueUpdating = true;
            try
            {
                OnValueUpdate(e);
            }
            finally
            {
                mValueUpdating = updating;
            }
        }

        private void ApplyCaptionHeight()
        {
            int max = splitContainer.Height - splitContainer.Panel2MinSize - splitContainer.SplitterWidth;
            int height = Math.Min(Math.Max(mCaptionHeight, splitContainer.Panel1MinSize), max);
            if (height < splitContainer.Panel1MinSize || height == splitContainer.SplitterDistance)
                return;
            bool layoutUpdating = mLayoutUpdating;
            mLayoutUpdating = true;
            try
            {
                splitContainer.SplitterDistance = height;
            }
            catch (InvalidOperationException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            finally
            {
                mLayoutUpdating = layoutUpdating;
            }
        }

        private IDataElement GetDropElement(DragEventArgs e)
        {
            if (mGauge == null || mGauge.IsLocked)
                return null;
            IDataElement[] elements = e.Data.GetData("IDataElement[]") as IDataElement[];
            if (elements == null)
                return null;
            foreach (IDataElement element in elements)
            {
                if (element != null && CanDrop(elements, element))
                    return element;
            }
            return null;
        }

        #endregion

        #region Overrides

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (mCalculatingLayout || mGauge == null)
                return;
            mCalculatingLayout = true;
            try
            {
                ApplyCaptionHeight();
                OnCalcLayout();
            }
            finally
            {
                mCalculatingLayout = false;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effect = GetDropElement(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
            base.OnDragOver(e);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            IDataElement element = GetDropElement(e);
            if (element != null)
            {
                using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(Resources.strUndoDropItems)))
                {
                    mGauge.Value = element;
                }
            }
            base.OnDragDrop(e);
        }

        #endregion

        #region Event handlers

        private void Gauge_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (IsDisposed)
                return;
            // Values of a running measurement may come from another thread
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler<ValueChangedEventArgs>(Gauge_ValueChanged), sender, e);
                return;
            }
            UpdateValue(e);
        }

        // The visualizer is made while its gauge is being created; the layout waits until then
        private void Gauge_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Created" && mGauge.Created && !IsDisposed)
                OnDataElementChanged();
        }

        private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            UpdateLayoutProperties();
        }

        private void Caption_Paint(object sender, PaintEventArgs e)
        {
            if (mCaptionFont == null || mGauge == null)
                return;
            RectangleF bounds = splitContainer.Panel1.ClientRectangle;
            bounds.Inflate(-2, 0);
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            using (SolidBrush brush = new SolidBrush(ChannelNameColor))
            {
                format.Alignment = StringAlignment.Near;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                e.Graphics.DrawString(CaptionText, mCaptionFont, brush, bounds, format);
            }
        }

        // The caption covers the control, so its mouse events are passed on as the control's
        // own: the grid controller moves, sizes and selects the gauge through them.
        private MouseEventArgs ToClient(object sender, MouseEventArgs e)
        {
            Point p = PointToClient((sender as Control).PointToScreen(e.Location));
            return new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
        }

        private void Caption_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(ToClient(sender, e));
        }

        private void Caption_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(ToClient(sender, e));
        }

        private void Caption_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(ToClient(sender, e));
        }

        private void Caption_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        private void Panel_DragOver(object sender, DragEventArgs e)
        {
            OnDragOver(e);
        }

        private void Panel_DragDrop(object sender, DragEventArgs e)
        {
            OnDragDrop(e);
        }

        #endregion

        #region IGridItemControl Members

        IGridItem IGridItemControl.GridItem
        {
            get { return mGauge; }
        }

        Rectangle IGridItemControl.Bounds
        {
            get { return Bounds; }
            set
            {
                bool resized = value.Size != Size;
                Bounds = value;
                // Only the user sizes the control this way
                if (resized && mGauge != null && mGauge.Created)
                    SaveDefaultSettings();
            }
        }

        #endregion

        #region IVisualizer Members

        void IVisualizer.Create()
        {
            mGauge.ValueChanged += Gauge_ValueChanged;
            Control parent = mGauge.VisualParent == null ? null : VisualizerStore.Get(mGauge.VisualParent) as Control;
            if (parent != null)
                Parent = parent;
            OnDataElementChanged();
        }

        void IVisualizer.Destroy()
        {
            mGauge.ValueChanged -= Gauge_ValueChanged;
            Dispose();
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (mCaptionFont != null)
                {
                    mCaptionFont.Dispose();
                    mCaptionFont = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer = new SplitContainer();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = DockStyle.Fill;
            this.splitContainer.FixedPanel = FixedPanel.Panel1;
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = Orientation.Horizontal;
            this.splitContainer.SplitterWidth = 3;
            this.splitContainer.TabIndex = 0;
            this.splitContainer.TabStop = false;
            this.splitContainer.AllowDrop = true;
            this.splitContainer.SplitterMoved += new SplitterEventHandler(this.splitContainer_SplitterMoved);
            this.splitContainer.DragOver += new DragEventHandler(this.Panel_DragOver);
            this.splitContainer.DragDrop += new DragEventHandler(this.Panel_DragDrop);
            this.splitContainer.Panel1.AllowDrop = true;
            this.splitContainer.Panel1.Paint += new PaintEventHandler(this.Caption_Paint);
            this.splitContainer.Panel1.Resize += delegate { this.splitContainer.Panel1.Invalidate(); };
            this.splitContainer.Panel1.MouseDown += new MouseEventHandler(this.Caption_MouseDown);
            this.splitContainer.Panel1.MouseMove += new MouseEventHandler(this.Caption_MouseMove);
            this.splitContainer.Panel1.MouseUp += new MouseEventHandler(this.Caption_MouseUp);
            this.splitContainer.Panel1.MouseLeave += new EventHandler(this.Caption_MouseLeave);
            this.splitContainer.Panel1.DragOver += new DragEventHandler(this.Panel_DragOver);
            this.splitContainer.Panel1.DragDrop += new DragEventHandler(this.Panel_DragDrop);
            this.splitContainer.Panel2.AllowDrop = true;
            this.splitContainer.Panel2.DragOver += new DragEventHandler(this.Panel_DragOver);
            this.splitContainer.Panel2.DragDrop += new DragEventHandler(this.Panel_DragDrop);
            // 
            // LabelVisualizer
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.splitContainer);
            this.DoubleBuffered = true;
            this.Name = "LabelVisualizer";
            this.Padding = new Padding(2);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Selectable, true);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
