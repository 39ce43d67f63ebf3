/*
 * Binds a grid control to a gauge container item. It copies the container's back color and grid
 * settings onto the control, writes the control's scroll offset back into the container on each
 * paint, and makes the control a drop target for tool-list items and data elements. The
 * constructor wires every handler, and disposing the control removes the container's
 * PropertyChanged subscription. Grid settings are copied once when the handle is created and again
 * whenever a matching property changes.
 */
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
        IGaugeContainer mGaugeContainer;

        /// <summary>
        /// The constructor uses this without a null check, so the grid control passed in must
        /// derive from Control.
        /// </summary>
        Control Control => mGridControl as Control;

        public GaugeContainerHelper(Common.Controls.IGridControl gridControl, IGaugeContainer gaugeContainer)
        {
            this.mGaugeContainer = gaugeContainer;
            this.mGridControl = gridControl;

            // so that the BackColor gets updated:
            ((INotifyPropertyChanged)gaugeContainer).PropertyChanged += new PropertyChangedEventHandler(GaugeContainer_PropertyChanged);

            PropertyValueHelper pvh = new PropertyValueHelper(Control, (IDocumentItem)gaugeContainer);
            // These five names are exactly the properties this class copies itself in
            // Control_HandleCreated and GaugeContainer_PropertyChanged.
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
            ((INotifyPropertyChanged)mGaugeContainer).PropertyChanged -= new PropertyChangedEventHandler(GaugeContainer_PropertyChanged);
        }

        private void Control_Paint(object sender, PaintEventArgs e)
        {
            // update the scroll position to the document.
            ScrollableControl sc = this.mGridControl as ScrollableControl;

            // The check keeps sc from being used when it is null. AutoScrollPosition is negative
            // when scrolled, so scrolling 100 pixels right stores X = -100.
            if (mGridControl is ScrollableControl)
            {
                this.mGaugeContainer.ScrollPosition = sc.AutoScrollPosition;
            }
        }

        /// <summary>
        /// Will be called when the control was created (has a handle).
        /// So it can safely set a backcolor that uses the parent's backcolor
        /// (which won't work if Color.Tranparent is assigned).
        /// </summary>
        private void Control_HandleCreated(object sender, EventArgs e)
        {
            // This is the first copy of all five values; later changes arrive one at a time
            // through GaugeContainer_PropertyChanged.
            Control.BackColor = this.mGaugeContainer.BackColor;
            this.Grid.Color = this.mGaugeContainer.GridColor;
            this.Grid.Size = this.mGaugeContainer.GridSize;
            this.Grid.Enable = this.mGaugeContainer.GridEnabled;
            this.Grid.Visible = this.mGaugeContainer.GridVisible;
        }

        public Grid Grid
        {
            get
            {
                return mGridControl.Grid;
            }
        }

        private void GaugeContainer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name is ignored here.
            switch (e.PropertyName)
            {
                case "BackColor":
                    Control.BackColor = this.mGaugeContainer.BackColor;
                    break;
                case "GridColor":
                    this.Grid.Color = this.mGaugeContainer.GridColor;
                    break;
                case "GridSize":
                    this.Grid.Size = this.mGaugeContainer.GridSize;
                    break;
                case "GridEnabled":
                    this.Grid.Enable = this.mGaugeContainer.GridEnabled;
                    break;
                case "GridVisible":
                    this.Grid.Visible = this.mGaugeContainer.GridVisible;
                    break;
            }
        }

        void Control_DragOver(object sender, DragEventArgs e)
        {
            // Starting from None means a locked container, or data that is neither an accepted
            // tool item nor data elements, refuses the drop.
            e.Effect = DragDropEffects.None;

            if (mGaugeContainer.IsLocked)
                return;

            // Only the data of the first listed format is checked for a tool item.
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
                    // This looks up a public static CreateInstance(object, IToolListItem, Point)
                    // on the item's class type. If none exists, the drop does nothing, and the
                    // return below still keeps it from being treated as data elements.
                    MethodInfo mi = item.Attribute.ClassType.GetMethod("CreateInstance", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(object), typeof(IToolListItem), typeof(Point) }, null);
                    if (mi != null)
                    {
                        Point p = Control.PointToClient(new Point(e.X, e.Y));
                        // For a gauge nested in a worksheet, the worksheet's scroll offset is
                        // subtracted. With a client point (50,40) and a ScrollPosition of
                        // (0,-120), the point becomes (50,160).
                        if (mGaugeContainer is Gauge)
                        {
                            p.X -= ((mGaugeContainer as Gauge).Worksheet as IGaugeContainer).ScrollPosition.X;
                            p.Y -= ((mGaugeContainer as Gauge).Worksheet as IGaugeContainer).ScrollPosition.Y;
                        }
                        IDocumentItem di = mi.Invoke(null, new object[] { mGaugeContainer, item, p }) as IDocumentItem;
                        // The new item's visualizer gets focus only if VisualizerStore returns a
                        // Control for it.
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
                // All gauges from one drop share a single undo frame, so one undo removes them
                // all.
                using (CommandFrame cf = mGaugeContainer.Document.CommandStack.CreateFrame(new UndoCommand(Resources.strUndoDropItems)))
                {
                    DataElementGauge vg=null;
                    Point p = new Point(e.X, e.Y);
                    p = Control.PointToClient(p);
                    // Clearing first means only the gauges from this drop end up selected.
                    mGaugeContainer.SelectedItems.Clear();
                    foreach (IDataElement d in de)
                    {
                        // The masked type bits decide the gauge kind: arrays get a table gauge,
                        // and everything else gets a value gauge.
                        LabelKind dataType = d.LabelKind & LabelKind.TypeMask;
                        if (dataType == LabelKind.Array)
                        {
                            vg = TableGaugeVisualizer.CreateInstance(mGaugeContainer, null, p);
                        }
                        else
                        {
                            vg = ValueGaugeVisualizer.CreateInstance(mGaugeContainer, null, p);
                        }
                        vg.Value = d;
                        vg.Selected = true;
                        // Each new gauge is stacked below the last one with a gap of one grid
                        // height. If the bottom is 80 and the grid height is 10, the next gauge
                        // starts at Y = 90.
                        p.Y = vg.Bounds.Bottom + Grid.Size.Height;
                    }

                    // vg holds the last gauge created, so focus goes to the bottom gauge of the
                    // stack.
                    Control visualizer = VisualizerStore.Get(vg) as Control;
                    if (visualizer != null)
                        visualizer.Focus();
                }
            }
        }
    }
}
