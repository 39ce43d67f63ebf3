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
    public class DataSetupEditDialog : Form
    {
        private MATDataSetupCompareControl dgwMain;
        private Panel panButton;
        private Button btnOK;
        private Button btnAbort;

        public DataSetupEditDialog()
        {
            InitializeComponent();
            btnAbort.Text = Resources.strBtnCancel;
        }

        /// <summary>
        /// The data setup edited
        /// </summary>
        public MAT.Document.DataSetup DataSetup
        {
            get { return dgwMain.SourceDataSetup; }
            set
            {
                dgwMain.SourceDataSetup = value;
                Text = value != null ? value.Name : string.Empty;
            }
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

        private void InitializeComponent()
        {
            this.dgwMain = new MATDataSetupCompareControl();
            this.panButton = new Panel();
            this.btnOK = new Button();
            this.btnAbort = new Button();
            this.panButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgwMain
            // 
            this.dgwMain.BackColor = SystemColors.Control;
            this.dgwMain.Dock = DockStyle.Fill;
            this.dgwMain.Name = "dgwMain";
            this.dgwMain.TabIndex = 0;
            this.dgwMain.ViewMode = eDataSetupViewMode.SourceEdit;
            // 
            // panButton
            // 
            this.panButton.Controls.Add(this.btnOK);
            this.panButton.Controls.Add(this.btnAbort);
            this.panButton.Dock = DockStyle.Bottom;
            this.panButton.Name = "panButton";
            this.panButton.Size = new Size(584, 40);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(416, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnAbort
            // 
            this.btnAbort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnAbort.DialogResult = DialogResult.Cancel;
            this.btnAbort.Location = new Point(497, 8);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new Size(75, 23);
            this.btnAbort.TabIndex = 2;
            this.btnAbort.UseVisualStyleBackColor = true;
            // 
            // DataSetupEditDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnAbort;
            this.ClientSize = new Size(584, 461);
            this.Controls.Add(this.dgwMain);
            this.Controls.Add(this.panButton);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 300);
            this.Name = "DataSetupEditDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.panButton.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
