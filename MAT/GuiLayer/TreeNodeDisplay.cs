/*
 * Shows one Display document item as a tree node and wires it to the display context menu, which
 * every display node shares. The static constructor attaches the write-configuration click handler
 * once for the whole type. On a click, that handler finds the node through the menu's Tag and
 * writes the configuration only if the parent device reports correct firmware. Each time the menu
 * is requested, the getter shows or hides that menu entry. Renames are checked against the names
 * of the firmware's other displays, and a pasted display can be renamed through a dialog before it
 * is inserted.
 */
using System;
using System.Windows.Forms;
using Common.Framework;
using MAT.Document;


namespace MAT.GuiLayer
{
    /// <summary>
    /// Taskbar display instance item
    /// </summary>
    public class TreeNodeDisplay : TreeNodeGeneric<Display>
    {
        /// <summary>
        /// create instance of context menu handler
        /// </summary>
        static TreeNodeDisplay()
        {
            // A static constructor runs once per type, so the handler is attached once for all
            // display nodes rather than once per node.
            ContextMenuStrip contextMenu = TreeNodeBaseClass.ProjectDockControl.DisplayContextMenu;
            ToolStripItem o = contextMenu.Items["mnuWriteConfiguation"];
            o.Click += new EventHandler(mnuWriteConfiguation_Click);
        }
        private static Display GetItem(object sender)
        {
            // Expects the sender to be a menu item whose owning menu has its Tag set to the
            // TreeNodeDisplay that opened it.
            ToolStripItem item = sender as ToolStripItem;
            TreeNodeDisplay node = item.Owner.Tag as TreeNodeDisplay;
            return node.Item;
        }
        /// <summary>
        /// call device specific write configuration method
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event args</param>
        private static void mnuWriteConfiguation_Click(object sender, EventArgs e)
        {
            // The menu entry is only visible when the parent is a DisplayDeviceInstance (see the
            // ContextMenuStrip getter), so this cast matches what the user could click.
            DisplayDeviceInstance displayDevice = GetItem(sender).Parent as DisplayDeviceInstance;

            // With wrong firmware, the problem is both logged and shown, and the write is skipped.
            if (!displayDevice.FirmwareOk)
            {
                Common.LogEntry.Create(Common.LogEntry.eLogKind.Error, 0, App.Properties.Resources.strDisplayConfiguration, App.Properties.Resources.strDisplayWrongFirmware);
                MessageBox.Show(App.Properties.Resources.strDisplayWrongFirmware, App.Properties.Resources.strDisplayConfiguration, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            displayDevice.WriteConfiguration();
        }
        /// <summary>
        /// create new tree node and initialize with the specified datobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<Display> CreateObject(Display item)
        {
            // Uses the same image index, 7, as the displays folder node.
            return TreeNodeGeneric<Display>.Initialize(
                new TreeNodeDisplay()
                {
                    ImageIndex = 7,
                    SelectedImageIndex = 7,
                }, item);
        }
        /// <summary>
        /// Records whether RegisterEvents attached the BeforePaste handler, so UnregisterEvents
        /// detaches it only after a matching attach.
        /// </summary>
        private bool eventIsRegistered;
        #region Overrsides
        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            mItem.BeforePaste += new EventHandler<PasteEventArgs>(mItem_BeforePaste);
            eventIsRegistered = true;
        }

        protected override void UnregisterEvents()
        {
            if (eventIsRegistered)
            {
                
                mItem.BeforePaste -= new EventHandler<PasteEventArgs>(mItem_BeforePaste);
                eventIsRegistered = false;
            }
            base.UnregisterEvents();
        }

        protected override void PropertyChangedHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.PropertyChangedHandler(sender, e);
        }
        /// <summary>
        /// returns a handle to the associated context menu or null 
        /// if context menus are switched off for the tree node
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {

                if (ContextMenuesActive)
                {
                    ContextMenuStrip contextMenu = TreeNodeBaseClass.ProjectDockControl.DisplayContextMenu;

                    if (contextMenu.Items.Count > 0)
                    {
                        // The menu instance is shared by all display nodes, so visibility must be
                        // set again on every request. The entry and its separator show only for
                        // displays whose parent is a DisplayDeviceInstance.
                        contextMenu.Items["mnuWriteConfiguation"].Visible = Item.Parent is DisplayDeviceInstance;
                        contextMenu.Items["mnuWriteConfigurationSeparator"].Visible = Item.Parent is DisplayDeviceInstance;
                    }
                    return contextMenu;
                }
                return null;
            }
            set { }
        }

        public override bool UserCanRename
        {
            get
            {
                return true;
            }
        }
        public override void AfterLabelEdit(NodeLabelEditEventArgs e)
        {
            // Looks the new label up by Name in the owning firmware's Displays list. Any match
            // rejects the edit.
            if (mItem.Firmware.Displays.Find("Name", e.Label) != null)
            {
                MessageBox.Show(App.Properties.Resources.strMsgDuplicatedName, App.Properties.Resources.strMsgDuplicatedNameCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.CancelEdit = true;
                // Reopens the label editor so the user can enter a different name straight away.
                BeginEdit();
            }
            else
            {
                base.AfterLabelEdit(e);
            }

        }
        /// <summary>
        /// Handles only Display objects. If the dialog is not confirmed, the pasted name is kept
        /// and e.Cancel is left untouched, because this handler never sets it.
        /// </summary>
        private void mItem_BeforePaste(object sender, PasteEventArgs e)
        {
            if (e.PasteObject is Display)
            {
                Display display = e.PasteObject as Display;
                NameChangeDialog dialog = new NameChangeDialog();
                dialog.NewName = display.Name;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    display.Name = dialog.NewName;
                }
            }
        }
        #endregion
    }
}
