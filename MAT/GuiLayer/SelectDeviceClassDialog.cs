/*
 * Lets the user pick an existing device class from a drop-down or type a name for a new one, and
 * returns the choice as DeviceClassName. The list is filled from DeviceClassInformation.Enum() on
 * load. The radio buttons switch which input is enabled, OK closes only when a name results, and
 * disposal also disposes every listed item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MAT.GuiLayer
{
    public partial class SelectDeviceClassDialog : Form
    {
        public SelectDeviceClassDialog()
        {
            InitializeComponent();
        }

        public string DeviceClassName
        {
            get
            {
                // With the existing-class option checked, this gives the selected item's Name, or
                // an empty string when nothing is selected. Otherwise it gives the typed text,
                // which may be empty.
                return UseExistingDeviceClass.Checked 
                    ? cmbDeviceClasses.SelectedItem != null ? (cmbDeviceClasses.SelectedItem as DeviceClassInformation).Name : string.Empty 
                    : edDeviceClass.Text;
            }
        }

        private void OnDispose()
        {
            // Disposes every entry bound to the drop-down. A null data source, as before OnLoad
            // has run, is skipped.
            List<DeviceClassInformation> device_class_list = (List<DeviceClassInformation>)cmbDeviceClasses.DataSource;
            if (device_class_list != null)
            {
                for (int i = 0; i < device_class_list.Count; i++)
                {
                    device_class_list[i].Dispose();
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            this.UpdateComboBox();
            // With no classes, the existing option is disabled and new-name entry is checked.
            // Through Option_CheckedChanged, this also enables the text box.
            if (this.cmbDeviceClasses.Items.Count > 0)
            {
                this.cmbDeviceClasses.Select();
            }
            else
            {
                this.UseExistingDeviceClass.Enabled = false;
                this.CreateNewDeviceClass.Checked = true;
                this.edDeviceClass.Select();
            }
        }

        private void UpdateComboBox()
        {
            this.cmbDeviceClasses.DataSource = DeviceClassInformation.Enum();
            this.cmbDeviceClasses.DisplayMember = "Name";
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An empty name keeps the dialog open with a warning instead of setting DialogResult.
            if (string.IsNullOrEmpty(this.DeviceClassName))
            {
                MessageBox.Show(App.Properties.Resources.msgSelectDeviceClassOk, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void Option_CheckedChanged(object sender, EventArgs e)
        {
            this.cmbDeviceClasses.Enabled = this.UseExistingDeviceClass.Checked;
            this.edDeviceClass.Enabled = this.CreateNewDeviceClass.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            this.OnDispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
