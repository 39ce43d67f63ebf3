using System;
using System.Windows.Forms;
using MAT.Document;
using Common;
using Common.Framework;
using Common.Framework.Document;
using MAT;
using Common.Controls;

namespace MAT.GuiLayer
{
    public class ToolboxDockControl : DockableUserControl
    {
        public readonly static Guid GUID = new Guid("082ca124-9406-4d53-83bd-23116d61b295");
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public Divelements.Navisight.NavigationBar NavigationBar;

        public ToolboxDockControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            Guid = GUID;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolboxDockControl));
            this.NavigationBar = new Divelements.Navisight.NavigationBar();
            this.SuspendLayout();

            resources.ApplyResources(this.NavigationBar, "NavigationBar");
            this.NavigationBar.Name = "NavigationBar";
            this.NavigationBar.SelectedCategory = null;

            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.NavigationBar);

            this.DockLocation = TD.SandDock.ContainerDockLocation.Top;
            this.Guid = new System.Guid("082ca124-9406-4d53-83bd-23116d61b295");
            this.Name = "ToolboxDockControl";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
