namespace MAT.GuiLayer
{
    partial class SelectDeviceClassDialog
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectDeviceClassDialog));
            this.cmbDeviceClasses = new System.Windows.Forms.ComboBox();
            this.btnAbort = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.UseExistingDeviceClass = new System.Windows.Forms.RadioButton();
            this.CreateNewDeviceClass = new System.Windows.Forms.RadioButton();
            this.edDeviceClass = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cmbDeviceClasses
            // 
            resources.ApplyResources(this.cmbDeviceClasses, "cmbDeviceClasses");
            this.cmbDeviceClasses.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDeviceClasses.FormattingEnabled = true;
            this.cmbDeviceClasses.Name = "cmbDeviceClasses";
            // 
            // btnAbort
            // 
            resources.ApplyResources(this.btnAbort, "btnAbort");
            this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // UseExistingDeviceClass
            // 
            resources.ApplyResources(this.UseExistingDeviceClass, "UseExistingDeviceClass");
            this.UseExistingDeviceClass.Checked = true;
            this.UseExistingDeviceClass.Name = "UseExistingDeviceClass";
            this.UseExistingDeviceClass.TabStop = true;
            this.UseExistingDeviceClass.UseVisualStyleBackColor = true;
            this.UseExistingDeviceClass.CheckedChanged += new System.EventHandler(this.Option_CheckedChanged);
            // 
            // CreateNewDeviceClass
            // 
            resources.ApplyResources(this.CreateNewDeviceClass, "CreateNewDeviceClass");
            this.CreateNewDeviceClass.Name = "CreateNewDeviceClass";
            this.CreateNewDeviceClass.TabStop = true;
            this.CreateNewDeviceClass.UseVisualStyleBackColor = true;
            this.CreateNewDeviceClass.CheckedChanged += new System.EventHandler(this.Option_CheckedChanged);
            // 
            // edDeviceClass
            // 
            resources.ApplyResources(this.edDeviceClass, "edDeviceClass");
            this.edDeviceClass.Name = "edDeviceClass";
            // 
            // SelectDeviceClassDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnAbort;
            this.Controls.Add(this.edDeviceClass);
            this.Controls.Add(this.CreateNewDeviceClass);
            this.Controls.Add(this.UseExistingDeviceClass);
            this.Controls.Add(this.cmbDeviceClasses);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnAbort);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDeviceClassDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ComboBox cmbDeviceClasses;
        private System.Windows.Forms.Button btnAbort;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.RadioButton UseExistingDeviceClass;
        private System.Windows.Forms.RadioButton CreateNewDeviceClass;
        private System.Windows.Forms.TextBox edDeviceClass;
    }
}
