/*
 * Hosts a details-view list of log messages inside a dockable panel. The constructor builds the
 * designer layout, registers one small icon for each log kind, names the two columns and then
 * publishes the list through LogEntry.SystemLogListView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common;

namespace Common.Controls
{
    public class LogDockControl : DockableUserControl
    {
        /// <summary>
        /// Every instance assigns this same constant to its Guid property.
        /// </summary>
        public static readonly Guid GUID = new Guid("6DEC8C41-D5D8-4b8b-BC45-4A0941BE1C57");

        public LogDockControl()
        {
            InitializeComponent();
            this.Guid = GUID;

            // Each image is keyed by the kind's enum name, so an item's ImageKey must equal that
            // name for its icon to show.
            this.imgList.Images.Add(LogEntry.eLogKind.Info.ToString(), global::Common.Properties.Resources.LogInfoSmall);
            this.imgList.Images.Add(LogEntry.eLogKind.Warning.ToString(), global::Common.Properties.Resources.LogWarningSmall);
            this.imgList.Images.Add(LogEntry.eLogKind.Error.ToString(), global::Common.Properties.Resources.LogErrorSmall);

            // InitializeComponent never sets Name on the columns, so it is set here.
            this.colDescription.Name = "colDescription";
            this.colTargetLink.Name = "colTargetLink";

            // This is a static field, so the most recently constructed panel replaces any earlier
            // one's list.
            LogEntry.SystemLogListView = this.lvwMessages;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré Windows Form

        /// <summary>
        /// Designer variable
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ListView lvwMessages;
        private ColumnHeader colDescription;
        private ColumnHeader colTargetLink;
        private ImageList imgList;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogDockControl));
            this.lvwMessages = new System.Windows.Forms.ListView();
            this.colDescription = new System.Windows.Forms.ColumnHeader();
            this.colTargetLink = new System.Windows.Forms.ColumnHeader();
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            //
            //lvwMessages
            //
            resources.ApplyResources(this.lvwMessages, "lvwMessages");
            this.lvwMessages.BackColor = SystemColors.Window;
            this.lvwMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDescription,
            this.colTargetLink});
            this.lvwMessages.ForeColor = SystemColors.WindowText;
            this.lvwMessages.FullRowSelect = true;
            this.lvwMessages.GridLines = true;
            this.lvwMessages.HideSelection = false;
            this.lvwMessages.MultiSelect = false;
            this.lvwMessages.Name = "lvwMessages";
            this.lvwMessages.SmallImageList = this.imgList;
            this.lvwMessages.UseCompatibleStateImageBehavior = false;
            this.lvwMessages.View = System.Windows.Forms.View.Details;
            //
            //colDescription
            //
            resources.ApplyResources(this.colDescription, "colDescription");
            //
            //colTargetLink
            //
            resources.ApplyResources(this.colTargetLink, "colTargetLink");
            //
            //imgList
            //
            this.imgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imgList, "imgList");
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            //
            //LogDockControl
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvwMessages);
            this.Name = "LogDockControl";
            this.ResumeLayout(false);
        }

        #endregion Code généré Windows Form
    }
}
