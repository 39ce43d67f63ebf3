// The designer can't be easily made to write its code-behind into a
// different subdirectory by default.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


using Common;
using Common.Framework;
using Common.Framework.Document;

using TD.SandDock;
using Common.Controls;
using static Common.Controls.SelectionFrame;

using MAT.Document;

namespace MAT.GuiLayer
{
    partial class DisplayWorkbookControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (DisplayWorkbookControl));
            this.ctlPagesContainer = new System.Windows.Forms.ToolStripContainer ();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip ();
            this.btnPageAdd = new System.Windows.Forms.ToolStripButton ();
            this.btnPageRemove = new System.Windows.Forms.ToolStripButton ();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator ();
            this.btnPageUp = new System.Windows.Forms.ToolStripButton ();
            this.btnPageDown = new System.Windows.Forms.ToolStripButton ();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator ();
            this.btnPageImport = new System.Windows.Forms.ToolStripDropDownButton ();
            this.btnPageExport = new System.Windows.Forms.ToolStripButton ();
            this.ctlPages = new System.Windows.Forms.CheckedListBox ();
            this.ctlMessagesContainer = new System.Windows.Forms.ToolStripContainer ();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip ();
            this.btnMessageAdd = new System.Windows.Forms.ToolStripButton ();
            this.btnMessageRemove = new System.Windows.Forms.ToolStripButton ();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator ();
            this.btnMessageUp = new System.Windows.Forms.ToolStripButton ();
            this.btnMessageDown = new System.Windows.Forms.ToolStripButton ();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator ();
            this.btnMessageImport = new System.Windows.Forms.ToolStripButton ();
            this.btnMessageExport = new System.Windows.Forms.ToolStripButton ();
            this.ctlMessages = new System.Windows.Forms.CheckedListBox ();
            this.mDisplaySurface = new System.Windows.Forms.Panel ();
            this.ctlPagesGroup = new System.Windows.Forms.GroupBox ();
            this.ctlMessagesGroup = new System.Windows.Forms.GroupBox ();
            this.ctlSettingsGroup = new System.Windows.Forms.GroupBox ();
            this.btnSelectEcuA2L = new System.Windows.Forms.Button ();
            this.edEcuA2l = new System.Windows.Forms.TextBox ();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label ();
            this.ctlPagesContainer.BottomToolStripPanel.SuspendLayout ();
            this.ctlPagesContainer.ContentPanel.SuspendLayout ();
            this.ctlPagesContainer.SuspendLayout ();
            this.toolStrip1.SuspendLayout ();
            this.ctlMessagesContainer.BottomToolStripPanel.SuspendLayout ();
            this.ctlMessagesContainer.ContentPanel.SuspendLayout ();
            this.ctlMessagesContainer.SuspendLayout ();
            this.toolStrip2.SuspendLayout ();
            this.ctlPagesGroup.SuspendLayout ();
            this.ctlMessagesGroup.SuspendLayout ();
            this.ctlSettingsGroup.SuspendLayout ();
            this.SuspendLayout ();
            // 
            // ctlPagesContainer
            // 
            // 
            // ctlPagesContainer.BottomToolStripPanel
            // 
            this.ctlPagesContainer.BottomToolStripPanel.Controls.Add (this.toolStrip1);
            // 
            // ctlPagesContainer.ContentPanel
            // 
            this.ctlPagesContainer.ContentPanel.Controls.Add (this.ctlPages);
            resources.ApplyResources (this.ctlPagesContainer.ContentPanel, "ctlPagesContainer.ContentPanel");
            resources.ApplyResources (this.ctlPagesContainer, "ctlPagesContainer");
            this.ctlPagesContainer.LeftToolStripPanelVisible = false;
            this.ctlPagesContainer.Name = "ctlPagesContainer";
            this.ctlPagesContainer.RightToolStripPanelVisible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.CanOverflow = false;
            resources.ApplyResources (this.toolStrip1, "toolStrip1");
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
            this.btnPageAdd,
            this.btnPageRemove,
            this.toolStripSeparator1,
            this.btnPageUp,
            this.btnPageDown,
            this.toolStripSeparator4,
            this.btnPageImport,
            this.btnPageExport});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // btnPageAdd
            // 
            this.btnPageAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPageAdd.Image = App.Properties.Resources.tsbDisplayPageAdd;
            resources.ApplyResources (this.btnPageAdd, "btnPageAdd");
            this.btnPageAdd.Name = "btnPageAdd";
            this.btnPageAdd.Click += new System.EventHandler (this.btnPageAdd_Click);
            // 
            // btnPageRemove
            // 
            this.btnPageRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPageRemove.Image = App.Properties.Resources.tsbDisplayPageRemove;
            resources.ApplyResources (this.btnPageRemove, "btnPageRemove");
            this.btnPageRemove.Name = "btnPageRemove";
            this.btnPageRemove.Click += new System.EventHandler (this.btnPageRemove_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources (this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // btnPageUp
            // 
            this.btnPageUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPageUp.Image = App.Properties.Resources.tsbOrderUp;
            resources.ApplyResources (this.btnPageUp, "btnPageUp");
            this.btnPageUp.Name = "btnPageUp";
            this.btnPageUp.Click += new System.EventHandler (this.btnPageUp_Click);
            // 
            // btnPageDown
            // 
            this.btnPageDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPageDown.Image = App.Properties.Resources.tsbOrderDown;
            resources.ApplyResources (this.btnPageDown, "btnPageDown");
            this.btnPageDown.Name = "btnPageDown";
            this.btnPageDown.Click += new System.EventHandler (this.btnPageDown_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources (this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // btnPageImport
            // 
            this.btnPageImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPageImport.Image = App.Properties.Resources.Import;
            resources.ApplyResources (this.btnPageImport, "btnPageImport");
            this.btnPageImport.Name = "btnPageImport";
            this.btnPageImport.ShowDropDownArrow = false;
            this.btnPageImport.Click += new System.EventHandler (this.btnImportPage_Click);
            // 
            // btnPageExport
            // 
            this.btnPageExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPageExport.Image = App.Properties.Resources.Export;
            resources.ApplyResources (this.btnPageExport, "btnPageExport");
            this.btnPageExport.Name = "btnPageExport";
            this.btnPageExport.Click += new System.EventHandler (this.btnExportPage_Click);
            // 
            // ctlPages
            // 
            resources.ApplyResources (this.ctlPages, "ctlPages");
            this.ctlPages.FormattingEnabled = true;
            this.ctlPages.Name = "ctlPages";
            this.ctlPages.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler (this.ctlPages_ItemCheck);
            this.ctlPages.SelectedIndexChanged += new System.EventHandler (this.ctlPages_SelectedIndexChanged);
            // 
            // ctlMessagesContainer
            // 
            // 
            // ctlMessagesContainer.BottomToolStripPanel
            // 
            this.ctlMessagesContainer.BottomToolStripPanel.Controls.Add (this.toolStrip2);
            // 
            // ctlMessagesContainer.ContentPanel
            // 
            this.ctlMessagesContainer.ContentPanel.Controls.Add (this.ctlMessages);
            resources.ApplyResources (this.ctlMessagesContainer.ContentPanel, "ctlMessagesContainer.ContentPanel");
            resources.ApplyResources (this.ctlMessagesContainer, "ctlMessagesContainer");
            this.ctlMessagesContainer.LeftToolStripPanelVisible = false;
            this.ctlMessagesContainer.Name = "ctlMessagesContainer";
            this.ctlMessagesContainer.RightToolStripPanelVisible = false;
            // 
            // toolStrip2
            // 
            this.toolStrip2.CanOverflow = false;
            resources.ApplyResources (this.toolStrip2, "toolStrip2");
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange (new System.Windows.Forms.ToolStripItem[] {
            this.btnMessageAdd,
            this.btnMessageRemove,
            this.toolStripSeparator2,
            this.btnMessageUp,
            this.btnMessageDown,
            this.toolStripSeparator3,
            this.btnMessageImport,
            this.btnMessageExport});
            this.toolStrip2.Name = "toolStrip2";
            // 
            // btnMessageAdd
            // 
            this.btnMessageAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMessageAdd.Image = App.Properties.Resources.tsbDisplayPageAdd;
            resources.ApplyResources (this.btnMessageAdd, "btnMessageAdd");
            this.btnMessageAdd.Name = "btnMessageAdd";
            this.btnMessageAdd.Click += new System.EventHandler (this.btnMessageAdd_Click);
            // 
            // btnMessageRemove
            // 
            this.btnMessageRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMessageRemove.Image = App.Properties.Resources.tsbDisplayPageRemove;
            resources.ApplyResources (this.btnMessageRemove, "btnMessageRemove");
            this.btnMessageRemove.Name = "btnMessageRemove";
            this.btnMessageRemove.Click += new System.EventHandler (this.btnMessageRemove_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources (this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // btnMessageUp
            // 
            this.btnMessageUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMessageUp.Image = App.Properties.Resources.tsbOrderUp;
            resources.ApplyResources (this.btnMessageUp, "btnMessageUp");
            this.btnMessageUp.Name = "btnMessageUp";
            this.btnMessageUp.Click += new System.EventHandler (this.btnMessageUp_Click);
            // 
            // btnMessageDown
            // 
            this.btnMessageDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMessageDown.Image = App.Properties.Resources.tsbOrderDown;
            resources.ApplyResources (this.btnMessageDown, "btnMessageDown");
            this.btnMessageDown.Name = "btnMessageDown";
            this.btnMessageDown.Click += new System.EventHandler (this.btnMessageDown_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources (this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // btnMessageImport
            // 
            this.btnMessageImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMessageImport.Image = App.Properties.Resources.Import;
            resources.ApplyResources (this.btnMessageImport, "btnMessageImport");
            this.btnMessageImport.Name = "btnMessageImport";
            this.btnMessageImport.Click += new System.EventHandler (this.btnImportMessage_Click);
            // 
            // btnMessageExport
            // 
            this.btnMessageExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnMessageExport.Image = App.Properties.Resources.Export;
            resources.ApplyResources (this.btnMessageExport, "btnMessageExport");
            this.btnMessageExport.Name = "btnMessageExport";
            this.btnMessageExport.Click += new System.EventHandler (this.btnExportMessage_Click);
            // 
            // ctlMessages
            // 
            resources.ApplyResources (this.ctlMessages, "ctlMessages");
            this.ctlMessages.FormattingEnabled = true;
            this.ctlMessages.Name = "ctlMessages";
            this.ctlMessages.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler (this.ctlMessages_ItemCheck);
            this.ctlMessages.SelectedIndexChanged += new System.EventHandler (this.ctlMessages_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources (label1, "label1");
            label1.Name = "label1";
            // 
            // mDisplaySurface
            // 
            this.mDisplaySurface.BackColor = System.Drawing.SystemColors.Info;
            resources.ApplyResources (this.mDisplaySurface, "mDisplaySurface");
            this.mDisplaySurface.Name = "mDisplaySurface";
            // 
            // ctlPagesGroup
            // 
            this.ctlPagesGroup.Controls.Add (this.ctlPagesContainer);
            resources.ApplyResources (this.ctlPagesGroup, "ctlPagesGroup");
            this.ctlPagesGroup.Name = "ctlPagesGroup";
            this.ctlPagesGroup.TabStop = false;
            // 
            // ctlMessagesGroup
            // 
            this.ctlMessagesGroup.Controls.Add (this.ctlMessagesContainer);
            resources.ApplyResources (this.ctlMessagesGroup, "ctlMessagesGroup");
            this.ctlMessagesGroup.Name = "ctlMessagesGroup";
            this.ctlMessagesGroup.TabStop = false;
            // 
            // ctlSettingsGroup
            // 
            this.ctlSettingsGroup.Controls.Add (this.btnSelectEcuA2L);
            this.ctlSettingsGroup.Controls.Add (this.edEcuA2l);
            this.ctlSettingsGroup.Controls.Add (label1);
            resources.ApplyResources (this.ctlSettingsGroup, "ctlSettingsGroup");
            this.ctlSettingsGroup.Name = "ctlSettingsGroup";
            this.ctlSettingsGroup.TabStop = false;
            // 
            // btnSelectEcuA2L
            // 
            resources.ApplyResources (this.btnSelectEcuA2L, "btnSelectEcuA2L");
            this.btnSelectEcuA2L.Name = "btnSelectEcuA2L";
            this.btnSelectEcuA2L.UseVisualStyleBackColor = true;
            this.btnSelectEcuA2L.Click += new System.EventHandler (this.btnSelectEcuA2L_Click);
            // 
            // edEcuA2l
            // 
            resources.ApplyResources (this.edEcuA2l, "edEcuA2l");
            this.edEcuA2l.Name = "edEcuA2l";
            this.edEcuA2l.ReadOnly = true;
            // 
            // DisplayWorkbookControl
            // 
            resources.ApplyResources (this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Controls.Add (this.ctlSettingsGroup);
            this.Controls.Add (this.ctlMessagesGroup);
            this.Controls.Add (this.ctlPagesGroup);
            this.Controls.Add (this.mDisplaySurface);
            this.Name = "DisplayWorkbookControl";
            this.ctlPagesContainer.BottomToolStripPanel.ResumeLayout (false);
            this.ctlPagesContainer.BottomToolStripPanel.PerformLayout ();
            this.ctlPagesContainer.ContentPanel.ResumeLayout (false);
            this.ctlPagesContainer.ResumeLayout (false);
            this.ctlPagesContainer.PerformLayout ();
            this.toolStrip1.ResumeLayout (false);
            this.toolStrip1.PerformLayout ();
            this.ctlMessagesContainer.BottomToolStripPanel.ResumeLayout (false);
            this.ctlMessagesContainer.BottomToolStripPanel.PerformLayout ();
            this.ctlMessagesContainer.ContentPanel.ResumeLayout (false);
            this.ctlMessagesContainer.ResumeLayout (false);
            this.ctlMessagesContainer.PerformLayout ();
            this.toolStrip2.ResumeLayout (false);
            this.toolStrip2.PerformLayout ();
            this.ctlPagesGroup.ResumeLayout (false);
            this.ctlMessagesGroup.ResumeLayout (false);
            this.ctlSettingsGroup.ResumeLayout (false);
            this.ctlSettingsGroup.PerformLayout ();
            this.ResumeLayout (false);
        }

        #endregion

        private ToolStripContainer ctlPagesContainer;
        private ToolStrip toolStrip1;
        private CheckedListBox ctlPages;
        private ToolStrip toolStrip2;
        private CheckedListBox ctlMessages;
        private ToolStripContainer ctlMessagesContainer;
        public System.Windows.Forms.Panel mDisplaySurface;
        private System.Windows.Forms.ToolStripButton btnPageAdd;
        private System.Windows.Forms.ToolStripButton btnPageRemove;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnPageUp;
        private System.Windows.Forms.ToolStripButton btnPageDown;
        private System.Windows.Forms.ToolStripButton btnMessageAdd;
        private System.Windows.Forms.ToolStripButton btnMessageRemove;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnMessageUp;
        private System.Windows.Forms.ToolStripButton btnMessageDown;
        private System.Windows.Forms.GroupBox ctlPagesGroup;
        private System.Windows.Forms.GroupBox ctlMessagesGroup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnMessageImport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripDropDownButton btnPageImport;
        private System.Windows.Forms.ToolStripButton btnPageExport;
        private System.Windows.Forms.ToolStripButton btnMessageExport;
        private System.Windows.Forms.GroupBox ctlSettingsGroup;
        private System.Windows.Forms.Button btnSelectEcuA2L;
        private System.Windows.Forms.TextBox edEcuA2l;
    }
}
