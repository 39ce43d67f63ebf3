/*
 * Stands in for the missing About box of the Help menu: a small modal form with the program
 * title, the product name and version, and an OK button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App
{
    public class AboutDlg : Form
    {
        private Label lblTitle;
        private Label lblProduct;
        private Label lblVersion;
        private Button btnOK;

        public AboutDlg()
        {
            InitializeComponent();
            // The caption and labels are filled in only after InitializeComponent has created the
            // label objects, so this order must stay.
            Text = string.Format("Info - {0}", Properties.Resources.strAppTitle);
            lblTitle.Text = Properties.Resources.strAppTitle;
            lblProduct.Text = Application.ProductName;
            lblVersion.Text = string.Format("Version {0}", Application.ProductVersion);
        }

        /// <summary>
        /// btnOK is both AcceptButton and CancelButton, so Enter and Escape both close the box with
        /// DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new Label();
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new Font("Arial", 14F, FontStyle.Bold);
            this.lblTitle.Location = new Point(12, 15);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(316, 28);
            // 
            // lblProduct
            // 
            this.lblProduct.Location = new Point(12, 55);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new Size(316, 20);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new Point(12, 78);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(316, 20);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(253, 112);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // AboutDlg
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(340, 147);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
