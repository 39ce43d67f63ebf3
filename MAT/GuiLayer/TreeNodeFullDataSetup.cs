using System;
using System.Windows.Forms;
using Common.Framework;
using MAT.Document;

namespace MAT.GuiLayer
{
    /// <summary>
    /// The data setup node displays the name of a date setup and opens the
    /// concrete setup type editor on double click
    /// </summary>
    public class TreeNodeFullDataSetup : TreeNodeGeneric<FullDataSetup>
    {
        private bool eventIsRegistered;

        #region constructors
        /// <summary>
        /// create new tree node and initialize with the specified dataobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<FullDataSetup> CreateObject(FullDataSetup item)
        {
            return TreeNodeGeneric<FullDataSetup>.Initialize(
                new TreeNodeFullDataSetup()
                {
                    ImageIndex = 4,
                    SelectedImageIndex = 4
                }, item);
        }
        #endregion

        /// <summary>
        /// drops a data setup of a firmware to this node
        /// </summary>
        /// <param name="dataObject"></param>
        public override void DoDrop(System.Windows.Forms.IDataObject dataObject, ClipboardData clipboardData)
        {
            // drop datasetup from firmware to another firmware node
            DataSetup sourceDataSetup = dataObject.GetData(typeof(FullDataSetup)) as DataSetup;
            if (sourceDataSetup == null)
            {
                sourceDataSetup = dataObject.GetData(typeof(PartialDataSetup)) as DataSetup;
            }

            if (sourceDataSetup != null)
            {
                if (!mItem.Equals(sourceDataSetup))
                {
                    DataSetupCommands.ReplaceTo(sourceDataSetup, mItem);
                }
                return;
            }
            base.DoDrop(dataObject, clipboardData);
        }

        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            if (e.Data.GetDataPresent(typeof(FullDataSetup)) || e.Data.GetDataPresent(typeof(PartialDataSetup)))
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
            base.OnDragOver(e, clipboardData);
        }


        #region Overrsides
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
        public override System.Windows.Forms.ContextMenuStrip ContextMenuStrip
        {
            get
            {
                if (ContextMenuesActive)
                {
                    return TreeNodeBaseClass.ProjectDockControl.CompleteSetupContextMenu;
                }
                return null;
            }
            set { }
        }

        public override bool UserCanRename
        {
            get
            {
                if (mItem.Parent is Firmware && mItem.Firmware.DefaultDataSetup != mItem)
                {
                    return true;
                }
                return false; 
            }
        }
        public override void BeforeLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            e.CancelEdit = !UserCanRename;
        }
        public override void AfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            if (mItem.Firmware.FullSetups.Find("Name", e.Label) != null)
            {
                MessageBox.Show(App.Properties.Resources.strMsgDuplicatedName, App.Properties.Resources.strMsgDuplicatedNameCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.CancelEdit = true;
                BeginEdit();
            }
            else
            {
                base.AfterLabelEdit(e);
            }
        }
        private void mItem_BeforePaste(object sender, PasteEventArgs e)
        {
            if (e.PasteObject is FullDataSetup)
            {
                FullDataSetup dataSetup = e.PasteObject as FullDataSetup;
                NameChangeDialog dialog = new NameChangeDialog();
                dialog.NewName = dataSetup.Name;

                // Change the data setup name
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    (e.PasteObject as FullDataSetup).Name = dialog.NewName;
                }
                // No Cancel here!
                // It is possible to paste a data setup with equal names to other firmwares
            }
        }
        #endregion 
    }
}
