using System;
using System.Windows.Forms;
using MAT.Document;
using Common.Controls;
using MAT.Gauges;
using System.ComponentModel;
using System.Reflection;
using Common.Framework.Document;
using System.Drawing;
using MAT.Data;
using App.Properties;
using Common.Framework.CommandStack;

namespace MAT.GuiLayer
{
    public class GaugeContainerHelper
    {
        IGridControl mGridControl;
        IGaugeContainer mPanelGauge;

        Control Control => mGridControl as Control;

        public GaugeContainerHelper(Common.Controls.IGridControl gridControl, IGaugeContainer gaugeContainer)
        {
            this.mPanelGauge = gaugeContainer;
            this.mGridControl = gridControl;

            // so that the BackColor gets updated:
            ((INotifyPropertyChanged)gaugeContainer).PropertyChanged += new PropertyChangedEventHandler(mPanelGauge_PropertyChanged);

            PropertyValueHelper pvh = new PropertyValueHelper(Control, (IDocumentItem)gaugeContainer);
            pvh.IgnoreProperties = new string []{"BackColor", "GridColor", "GridSize","GridEnabled","GridVisible"};

            // so that drag&drop of gauges will work.
            Control.AllowDrop = true;
            Control.DragOver += new DragEventHandler(Control_DragOver);
            Control.DragDrop += new DragEventHandler(Control_DragDrop);
            Control.HandleCreated += new EventHandler(Control_HandleCreated);
            Control.Paint += new PaintEventHandler(Control_Paint);
            Control.Disposed += new EventHandler(Control_Disposed);
        }

        private void Control_Disposed(object sender, EventArgs e)
        {
            ((INotifyPropertyChanged)mPanelGauge).PropertyChanged -= new PropertyChangedEventHandler(mPanelGauge_PropertyChanged);
        }

        private void Control_Paint(object sender, PaintEventArgs e)
        {
            // update the scroll position to the document.
            ScrollableControl sc = this.mGridControl as ScrollableControl;

            if (mGridControl is ScrollableControl)
            {
                this.mPanelGauge.ScrollPosition = sc.AutoScrollPosition;
            }
        }

        /// <summary>
        /// Will be called when the control was created (has a handle).
        /// So it can safely set a backcolor that uses the parent's backcolor
        /// (which won't work if Color.Tranparent is assigned).
        /// </summary>
        private void Control_HandleCreated(object sender, EventArgs e)
        {
            Control.BackColor = this.mPanelGauge.BackColor;
            this.Grid.Color = this.mPanelGauge.GridColor;
            this.Grid.Size = this.mPanelGauge.GridSize;
            this.Grid.Enable = this.mPanelGauge.GridEnabled;
            this.Grid.Visible = this.mPanelGauge.GridVisible;
        }

        public Grid Grid
        {
            get
            {
                return mGridControl.Grid;
            }
        }

        private void mPanelGauge_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "BackColor":
                    Control.BackColor = this.mPanelGauge.BackColor;
                    break;
                case "GridColor":
                    this.Grid.Color = this.mPanelGauge.GridColor;
                    break;
                case "GridSize":
                    this.Grid.Size = this.mPanelGauge.GridSize;
                    break;
                case "GridEnabled":
                    this.Grid.Enable = this.mPanelGauge.GridEnabled;
                    break;
                case "GridVisible":
                    this.Grid.Visible = this.mPanelGauge.GridVisible;
                    break;
            }
        }

        void Control_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            if (mPanelGauge.IsLocked)
                return;

            IToolListItem item = e.Data.GetData(e.Data.GetFormats()[0]) as IToolListItem;
            if (item != null)
            {
                if (item.CanDroppedIntoContainer(typeof(WorksheetControl)))
                {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
            }

            IDataElement[] de = e.Data.GetData("IDataElement[]") as IDataElement[];
            if (de != null)
                e.Effect = DragDropEffects.Copy;
        }

        void Control_DragDrop(object sender, DragEventArgs e)
        {
            IToolListItem item = e.Data.GetData(e.Data.GetFormats()[0]) as IToolListItem;
            if (item != null)
            {
                if (item.CanDroppedIntoContainer(typeof(WorksheetControl)))
                {
                    MethodInfo mi = item.Attribute.ClassType.GetMethod("CreateInstance", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(object), typeof(IToolListItem), typeof(Point) }, null);
                    if (mi != null)
                    {
                        Point p = Control.PointToClient(new Point(e.X, e.Y));
                        if (mPanelGauge is Gauge)
                        {
                            p.X -= ((mPanelGauge as Gauge).Worksheet as IGaugeContainer).ScrollPosition.X;
                            p.Y -= ((mPanelGauge as Gauge).Worksheet as IGaugeContainer).ScrollPosition.Y;
                        }
                        IDocumentItem di = mi.Invoke(null, new object[] { mPanelGauge, item, p }) as IDocumentItem;
                        Control visualizer = VisualizerStore.Get(di) as Control;
                        if (visualizer != null)
                            visualizer.Focus();
                    }
                    return;
                }
            }

            IDataElement[] de = e.Data.GetData("IDataElement[]") as IDataElement[];
            if (de != null)
            {
                using (CommandFrame cf = mPanelGauge.Document.CommandStack.CreateFrame(new UndoCommand(Resources.strUndoDropItems)))
                {
                    DataElementGauge vg=null;
                    Point p = new Point(e.X, e.Y);
                    p = Control.PointToClient(p);
                    mPanelGauge.SelectedItems.Clear();
                    foreach (IDataElement d in de)
                    {
                        LabelKind dataType = d.LabelKind & LabelKind.TypeMask;
                        if (dataType == LabelKind.Array)
                        {
                            vg = TableGaugeVisualizer.CreateInstance(mPanelGauge, null, p);
                        }
                        else
                        {
                            vg = ValueGaugeVisualizer.CreateInstance(mPanelGauge, null, p);
                        }
                        vg.Value = d;
                        vg.Selected = true;
                        p.Y = vg.Bounds.Bottom + Grid.Size.Height;
                    }

                    Control visualizer = VisualizerStore.Get(vg) as Control;
                    if (visualizer != null)
                        visualizer.Focus();
                }
            }
        }
    }
}
