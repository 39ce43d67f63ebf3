namespace MAT.GuiLayer
{
    partial class SelectFirmwareDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tvwProject = new System.Windows.Forms.TreeView();
            this.panBottom = new TextPanelControl();
            this.btnOK = new MAT.GuiLayer.GuiLayer.ButtonControl();
            this.btnAbort = new MAT.GuiLayer.GuiLayer.ButtonControl();
            this.panBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvwProject
            // 
            this.tvwProject.BackColor = System.Drawing.Color.Silver;
            this.tvwProject.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tvwProject.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvwProject.LineColor = System.Drawing.Color.Empty;
            this.tvwProject.Location = new System.Drawing.Point(0, 0);
            this.tvwProject.Name = "tvwProject";
            this.tvwProject.ShowNodeToolTips = true;
            this.tvwProject.ShowPlusMinus = false;
            this.tvwProject.ShowRootLines = false;
            this.tvwProject.Size = new System.Drawing.Size(329, 129);
            this.tvwProject.TabIndex = 3;
            this.tvwProject.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwProject_BeforeCollapse);
            this.tvwProject.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvwProject_BeforeSelect);
            // 
            // panBottom
            // 
            this.panBottom.BorderColor = System.Drawing.SystemColors.ControlDark;
            this.panBottom.BorderColorHighLight = System.Drawing.Color.LightGray;
            this.panBottom.BorderRadius = 5F;
            this.panBottom.Controls.Add(this.btnOK);
            this.panBottom.Controls.Add(this.btnAbort);
            this.panBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panBottom.GradientColor_1 = System.Drawing.Color.Silver;
            this.panBottom.GradientColor_2 = System.Drawing.Color.Gray;
            this.panBottom.GradientFirstPoint = eGradPointLocations.TopLeft;
            this.panBottom.GradientSecondPoint = eGradPointLocations.BottomLeft;
            this.panBottom.Location = new System.Drawing.Point(0, 129);
            this.panBottom.Name = "panBottom";
            this.panBottom.Size = new System.Drawing.Size(329, 37);
            this.panBottom.TabIndex = 2;
            this.panBottom.Text = null;
            this.panBottom.TextAllign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnOK.ForeColor = System.Drawing.Color.Black;
            this.btnOK.GradientColor_1 = System.Drawing.Color.Gainsboro;
            this.btnOK.GradientColor_2 = System.Drawing.Color.DimGray;
            this.btnOK.GradientFirstPoint = eGradPointLocations.TopLeft;
            this.btnOK.GradientSecondPoint = eGradPointLocations.BottomRight;
            this.btnOK.Hint = null;
            this.btnOK.Location = new System.Drawing.Point(190, 6);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(65, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            // 
            // btnAbort
            // 
            this.btnAbort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnAbort.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnAbort.ForeColor = System.Drawing.Color.Black;
            this.btnAbort.GradientColor_1 = System.Drawing.Color.Gainsboro;
            this.btnAbort.GradientColor_2 = System.Drawing.Color.DimGray;
            this.btnAbort.GradientFirstPoint = eGradPointLocations.TopLeft;
            this.btnAbort.GradientSecondPoint = eGradPointLocations.BottomRight;
            this.btnAbort.Hint = null;
            this.btnAbort.Location = new System.Drawing.Point(261, 6);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(65, 23);
            this.btnAbort.TabIndex = 0;
            this.btnAbort.Text = "&Cancel";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            // 
            // SelectFirmwareDialog
            // 
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Controls.Add(this.tvwProject);
            this.Controls.Add(this.panBottom);
            this.Name = "SelectFirmwareDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.panBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private TextPanelControl panBottom;
        private MAT.GuiLayer.GuiLayer.ButtonControl btnOK;
        private MAT.GuiLayer.GuiLayer.ButtonControl btnAbort;
        private System.Windows.Forms.TreeView tvwProject;
    }
}
