/*
 * Shows a GroupGauge as a Windows Forms group box on a worksheet grid. Its caption is kept per
 * language through FirmwareResourceHelper, which is fed by the Text setter, the ResourceName
 * setter and ILocalizable culture changes. The grid reaches the gauge through the IGridControl and
 * IGridItemControl members.
 */
using System.Windows.Forms;
using Common.Controls;
using MAT.GuiLayer;
using System.Drawing;
using System.ComponentModel;
using MAT.Gauges;
using Common.Framework.Document;
using MAT.Document;
using App.Properties;

namespace MAT.GuiLayer
{
    [Visualizer(typeof(GroupGauge))]
    [ToolListItemImage("MAT", "Toolbox_Category_Gauges", "GroupBoxToolItem", "Toolbox_GroupGauge", typeof(GroupGaugeVisualizer), typeof(WorksheetControl))]
    public class GroupGaugeVisualizer : GroupBox, IGridControl,IGridItemControl, Common.Framework.Localisation.ILocalizable
    {
        private FirmwareResourceHelper mFirmwareResourceHelper;
        readonly GroupGauge mGauge;
        private IContainer components;
        private Grid mGrid;

        /// <summary>
        /// Toolbox entry point: builds a 100 by 100 gauge at the drop location, adds it to the
        /// parent worksheet and returns the gauge, not a control.
        /// </summary>
        public static object CreateInstance(object parent, IToolListItem item, Point location)
        {
            GroupGauge groupGauge = new GroupGauge();
            groupGauge.Text = "Gruppenbox";
            groupGauge.Bounds = new Rectangle(location, new Size(100, 100));
            WorksheetControl.AddGauge(parent, groupGauge);
            return groupGauge;
        }

        public GroupGaugeVisualizer(GroupGauge groupGauge)
        {
            this.mGauge = groupGauge;
            new GaugeContainerHelper(this,this.mGauge);
            // Made before InitializeComponent and anything else that could set Text, because the
            // Text setter calls the helper without a null check.
            this.mFirmwareResourceHelper = new FirmwareResourceHelper(this, mGauge);
            InitializeComponent();
            // with this a focus rectangle will appear on the control.
            base.SetStyle(ControlStyles.Selectable, true);
            // Must follow InitializeComponent, which resets GridControl to null.
            this.mGrid.GridControl = this;
        }

        [FirmwareResource()]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Set may put a text already stored for the current language back on Text through
                // reflection. That re-enters this setter, and the helper's mUpdating flag ends the
                // nested call.
                base.Text = value;
                this.mFirmwareResourceHelper.Set(nameof(this.Text), value);
            }
        }
        public string ResourceName
        {
            set
            {
                // Write-only: a new key is seeded with the current Text, while an existing one
                // puts its stored text on Text.
                this.mFirmwareResourceHelper.ResourceName = value;
            }
        }

        public GroupGauge Gauge
        {
            get
            {
                return this.mGauge;
            }
        }

        Grid IGridControl.Grid
        {
            get
            {
                return this.mGrid;
            }
        }

        bool IGridControl.IsLocked
        {
            get
            {
                return this.mGauge.IsLocked;
            }
        }

        IGridItem IGridItemControl.GridItem
        {
            get
            {
                return this.mGauge;
            }
        }

        Rectangle IGridItemControl.Bounds
        {
            get { return this.Bounds; }
            set
            {
                this.Bounds = value;
            }
        }

        void Common.Framework.Localisation.ILocalizable.CultureChanged()
        {
            this.mFirmwareResourceHelper.CultureChanged();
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
            this.mGrid = new Grid();
            this.SuspendLayout();
            this.mGrid.GridControl = null;
            this.mGrid.GridController = null;
            this.ResumeLayout(false);
        }
    }
}
