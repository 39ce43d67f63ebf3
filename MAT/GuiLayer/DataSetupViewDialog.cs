/*
 * Stands in for the missing dialog that shows a data setup (DataSetupCommands.Show): the setup's
 * items in the compare control, as its only, read-only side (SourceView), with an OK button.
 * DataSetupEditDialog is this dialog with an editable side and a Cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MAT.GuiLayer
{
    public class DataSetupViewDialog : Form
    {
        protected MATDataSetupCompareControl dgwMain;
        protected Panel panButton;
        /// <summary>
        /// Set as both AcceptButton and CancelButton, so Enter and Escape each close this read-only
        /// dialog with OK.
        /// </summary>
        protected Button btnOK;

        /// <summary>
        /// Builds all controls before a subclass constructor runs, so DataSetupEditDialog can move
        /// btnOK and add its Cancel button to panButton.
        /// </summary>
        public DataSetupViewDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The data setup shown
        /// </summary>
        public MAT.Document.DataSetup DataSetup
        {
            get { return dgwMain.SourceDataSetup; }
            set
            {
                dgwMain.SourceDataSetup = value;
                // The title follows the setup's name; a null setup gives an empty title.
                Text = value != null ? value.Name : string.Empty;
            }
        }

        private void InitializeComponent()
        {
            this.dgwMain = new MATDataSetupCompareControl();
            this.panButton = new Panel();
            this.btnOK = new Button();
            this.panButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgwMain
            // 
            this.dgwMain.BackColor = SystemColors.Control;
            this.dgwMain.Dock = DockStyle.Fill;
            this.dgwMain.Name = "dgwMain";
            this.dgwMain.TabIndex = 0;
            this.dgwMain.ViewMode = eDataSetupViewMode.SourceView;
            // 
            // panButton
            // 
            this.panButton.Controls.Add(this.btnOK);
            this.panButton.Dock = DockStyle.Bottom;
            this.panButton.Name = "panButton";
            this.panButton.Size = new Size(584, 40);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(497, 8);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // DataSetupViewDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(584, 461);
            this.Controls.Add(this.dgwMain);
            this.Controls.Add(this.panButton);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 300);
            this.Name = "DataSetupViewDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.panButton.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
