/*
 * Shows the firmware of one device instance's class as a fixed, always-expanded tree, with the
 * instance's current firmware in bold green. Setting DeviceInstance to a different non-null value
 * builds the tree and resizes the window to fit it. The tree refuses to collapse, and the device
 * class node cannot be selected.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MAT.Document;
using MAT.GuiLayer.GuiLayer;

namespace MAT.GuiLayer
{
    public partial class SelectFirmwareDialog : Form
    {
        DeviceInstance mDeviceInstance;

        public SelectFirmwareDialog()
        {
            InitializeComponent();

            this.tvwProject.ImageList = new ImageList();
            // ImageSize is set before AddStrip, so the strip is cut into 16-pixel-wide icons, and
            // white pixels become transparent.
            this.tvwProject.ImageList.ImageSize = new Size(16, 16);
            this.tvwProject.ImageList.TransparentColor = Color.White;
            this.tvwProject.ImageList.Images.AddStrip(App.Properties.Resources.ProjectTreeImageList);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
        }

        public DeviceInstance DeviceInstance
        {
            get { return mDeviceInstance; }
            set
            {
                // Only a changed value triggers a build. Storing null builds nothing.
                if (mDeviceInstance != value)
                {
                    mDeviceInstance = value;
                    OnDeviceInstanceChange();
                }
            }
        }

        private void UpdateTreeView()
        {
            TreeNodeDeviceClass DeviceClassNode = (TreeNodeDeviceClass)TreeNodeDeviceClass.CreateObject(this.DeviceInstance.DeviceClass);
            int ExtraHeight = tvwProject.ItemHeight;
            // The loop's cast expects every child of the class node to be a TreeNodeFirmware. Each
            // child's own children are cleared, so every firmware shows as a single row.
            foreach(TreeNodeFirmware node in DeviceClassNode.Nodes)
            {
                node.Nodes.Clear();
                if (node.Item == DeviceInstance.Firmware)
                {
                    Font ft = node.NodeFont;
                    // A node without its own font draws with the tree's font, so the bold copy
                    // starts from that.
                    if (ft == null) ft = tvwProject.Font;
                    node.NodeFont = new Font(ft.Name, ft.Size, FontStyle.Bold);
                    node.ForeColor = Color.Green;
                }
                ExtraHeight += tvwProject.ItemHeight;
            }

            DeviceClassNode.Expand();
            tvwProject.Nodes.Clear();
            tvwProject.Nodes.Add(DeviceClassNode);

            // For example, with an item height of 16 and three firmware nodes, ExtraHeight is 16 +
            // 3×16 = 64. The window then takes the bottom panel's width, and its height becomes
            // the panel's height plus 94.
            this.Size = this.panBottom.Size + new Size(0, ExtraHeight + 30);
        }

        private void OnDeviceInstanceChange()
        {
            if (this.DeviceInstance != null)
            {
                this.UpdateTreeView();
            }
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
        }

        private void tvwProject_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = true;
        }

        private void tvwProject_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node is TreeNodeDeviceClass)
                e.Cancel = true;
        }
    }
}
