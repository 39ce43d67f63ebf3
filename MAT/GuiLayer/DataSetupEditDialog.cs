/*
 * Stands in for the missing dialog that edits a data setup (DataSetupCommands.Edit): the setup's
 * items in the compare control, as its only, editable side (SourceEdit). OK writes the edited
 * values to the setup, Cancel drops them after asking when something was changed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using App.Properties;

namespace MAT.GuiLayer
{
    public class DataSetupEditDialog : DataSetupViewDialog
    {
        private Button btnAbort = new Button();

        public DataSetupEditDialog()
        {
            dgwMain.ViewMode = eDataSetupViewMode.SourceEdit;
            btnOK.Location = new Point(416, 8);
            btnOK.Click += new EventHandler(this.btnOK_Click);
            btnAbort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnAbort.DialogResult = DialogResult.Cancel;
            btnAbort.Location = new Point(497, 8);
            btnAbort.Name = "btnAbort";
            btnAbort.Size = new Size(75, 23);
            btnAbort.TabIndex = 2;
            btnAbort.Text = Resources.strBtnCancel;
            btnAbort.UseVisualStyleBackColor = true;
            panButton.Controls.Add(btnAbort);
            CancelButton = btnAbort;
            Name = "DataSetupEditDialog";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            dgwMain.ApplyChanges();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DialogResult != DialogResult.OK && dgwMain.ItemWasChanged &&
                MessageBox.Show(Resources.strDiscardChanges, Text, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }
    }
}
