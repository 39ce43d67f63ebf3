using System.ComponentModel;
using System.Windows.Forms;

namespace App
{
    public partial class EditDocumentListDlg
    {
        // This dialog has one document listbox and seven buttons.

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Externe documents Listbox
        /// </summary>
        private System.Windows.Forms.ListBox documentListBox;

        /// <summary>
        /// Add extern document button
        /// </summary>
        private System.Windows.Forms.Button addDocumentBtn;

        /// <summary>
        /// Remove selected extern document button
        /// </summary>
        private System.Windows.Forms.Button removeDocumentBtn;

        /// <summary>
        /// Move selected document to next location
        /// </summary>
        private System.Windows.Forms.Button documentDownBtn;

        /// <summary>
        /// Move selected document to previous location
        /// </summary>
        private System.Windows.Forms.Button documentUpBtn;

        /// <summary>
        /// This dialog's close button
        /// </summary>
        private System.Windows.Forms.Button FormCloseBtn;

        /// <summary>
        /// This dialog's save button
        /// </summary>
        private System.Windows.Forms.Button formSaveBtn;

        /// <summary>
        /// OpenFileDialog
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDlg;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(EditDocumentListDlg));
            this.documentListBox = new System.Windows.Forms.ListBox();
            this.addDocumentBtn = new System.Windows.Forms.Button();
            this.removeDocumentBtn = new System.Windows.Forms.Button();
            this.documentDownBtn = new System.Windows.Forms.Button();
            this.documentUpBtn = new System.Windows.Forms.Button();
            this.FormCloseBtn = new System.Windows.Forms.Button();
            this.formSaveBtn = new System.Windows.Forms.Button();
            this.openFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.removeAllBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // documentListBox
            // 
            resources.ApplyResources(this.documentListBox, "documentListBox");
            this.documentListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.documentListBox.Name = "documentListBox";
            this.documentListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.documentListBox_DrawItem);
            this.documentListBox.SizeChanged += new System.EventHandler(this.documentListBox_SizeChanged);
            // 
            // addDocumentBtn
            // 
            resources.ApplyResources(this.addDocumentBtn, "addDocumentBtn");
            this.addDocumentBtn.Image = global::App.Properties.Resources.tsbDisplayPageAdd;
            this.addDocumentBtn.Name = "addDocumentBtn";
            this.addDocumentBtn.UseVisualStyleBackColor = true;
            this.addDocumentBtn.Click += new System.EventHandler(this.addDocumentBtn_Click);
            // 
            // removeDocumentBtn
            // 
            resources.ApplyResources(this.removeDocumentBtn, "removeDocumentBtn");
            this.removeDocumentBtn.Image = global::App.Properties.Resources.tsbDisplayPageRemove;
            this.removeDocumentBtn.Name = "removeDocumentBtn";
            this.removeDocumentBtn.UseVisualStyleBackColor = true;
            this.removeDocumentBtn.Click += new System.EventHandler(this.removeDocumentBtn_Click);
            // 
            // documentDownBtn
            // 
            resources.ApplyResources(this.documentDownBtn, "documentDownBtn");
            this.documentDownBtn.Image = global::App.Properties.Resources.tsbOrderDown;
            this.documentDownBtn.Name = "documentDownBtn";
            this.documentDownBtn.UseVisualStyleBackColor = true;
            this.documentDownBtn.Click += new System.EventHandler(this.documentDownBtn_Click);
            // 
            // documentUpBtn
            // 
            resources.ApplyResources(this.documentUpBtn, "documentUpBtn");
            this.documentUpBtn.Image = global::App.Properties.Resources.tsbOrderUp;
            this.documentUpBtn.Name = "documentUpBtn";
            this.documentUpBtn.UseVisualStyleBackColor = true;
            this.documentUpBtn.Click += new System.EventHandler(this.documentUpBtn_Click);
            // 
            // FormCloseBtn
            // 
            resources.ApplyResources(this.FormCloseBtn, "FormCloseBtn");
            this.FormCloseBtn.Name = "FormCloseBtn";
            this.FormCloseBtn.UseVisualStyleBackColor = true;
            this.FormCloseBtn.Click += new System.EventHandler(this.FormCloseBtn_Click);
            // 
            // formSaveBtn
            // 
            resources.ApplyResources(this.formSaveBtn, "formSaveBtn");
            this.formSaveBtn.Name = "formSaveBtn";
            this.formSaveBtn.UseVisualStyleBackColor = true;
            this.formSaveBtn.Click += new System.EventHandler(this.formSaveBtn_Click);
            // 
            // openFileDlg
            // 
            resources.ApplyResources(this.openFileDlg, "openFileDlg");
            this.openFileDlg.Multiselect = true;
            this.openFileDlg.RestoreDirectory = true;
            // 
            // removeAllBtn
            // 
            resources.ApplyResources(this.removeAllBtn, "removeAllBtn");
            this.removeAllBtn.Image = global::App.Properties.Resources.tsbDisplayPageRemoveAll;
            this.removeAllBtn.Name = "removeAllBtn";
            this.removeAllBtn.UseVisualStyleBackColor = true;
            this.removeAllBtn.Click += new System.EventHandler(this.removeAllBtn_Click);
            // 
            // EditDocumentListDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.removeAllBtn);
            this.Controls.Add(this.formSaveBtn);
            this.Controls.Add(this.FormCloseBtn);
            this.Controls.Add(this.documentUpBtn);
            this.Controls.Add(this.documentDownBtn);
            this.Controls.Add(this.removeDocumentBtn);
            this.Controls.Add(this.addDocumentBtn);
            this.Controls.Add(this.documentListBox);
            this.Name = "EditDocumentListDlg";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditDocumentListDlg_FormClosing);
            this.ResumeLayout(false);

        }
        private Button removeAllBtn;
    }
}
