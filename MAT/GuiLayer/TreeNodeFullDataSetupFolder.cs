using System;
using System.Windows.Forms;
using Common.Framework;
using MAT.Document;
using Common;

namespace MAT.GuiLayer
{
    /// <summary>
    /// Folder taskbar item in tree view representing a group 
    /// of data setups of a firmware node
    /// </summary>
    public class TreeNodeFullDataSetupFolder : TreeNodeGeneric<Firmware>
    {
        #region constructor
        /// <summary>
        /// create new tree node and initialize with the specified dataobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<Firmware> CreateObject(Firmware item)
        {
            return TreeNodeGeneric<Firmware>.Initialize(
                new TreeNodeFullDataSetupFolder()
                {
                    ImageIndex = 6,
                    SelectedImageIndex = 6
                }, item);
        }
        #endregion
        #region Eventhandling
        /// <summary>
        /// Releases all attached event handlers and removes links
        /// </summary>
        public override void Dispose()
        {
            mItem.BeforePaste -= new EventHandler<Common.Framework.PasteEventArgs>(mItem_BeforePaste);

            base.Dispose();
        }
        /// <summary>
        /// Deserialization handler
        /// </summary>
        public override void OnInitialize()
        {
            if (mItem != null)
            {
                mItem.BeforePaste += new EventHandler<Common.Framework.PasteEventArgs>(mItem_BeforePaste);
            }
        }

        /// <summary>
        /// Handles the BeforePaste event
        /// 
        /// </summary>
        /// <remarks>
        ///     The pasting to the data setup folder means to create
        ///     a copy of the given setup at the firmwares folder
        /// </remarks>
        private void mItem_BeforePaste(object sender, Common.Framework.PasteEventArgs e)
        {
            FullDataSetup dataObject = e.PasteObject as FullDataSetup;
            if (dataObject == null)
            {
                return;
            }

            // test if target firmware exists
            if (Project.GetAssignableFirmware(mItem.Project, dataObject) == null)
            {
                MessageBox.Show(
                    String.Format(
                        App.Properties.Resources.msgPasteDataSetupNoFirmware, 
                        dataObject.DeviceClassName, 
                        dataObject.FirmwareName),
                    App.Properties.Resources.msgPasteDataSetupNoFirmwareCaption, 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return;
            }

            DialogResult result = DialogResult.Abort;

            // it is a new setup
            if (dataObject.Parent == null)
            {
                // directly add it, no compare as the setups are exaclty the same
                if (dataObject.FirmwareName == mItem.Name && dataObject.DeviceClassName == mItem.DeviceClassName)
                {
                    result = DialogResult.OK;
                }
                else
                {
                    // take copy
                    FullDataSetup tempSetup = dataObject.Clone() as FullDataSetup;

                    // connect it to the new firmware
                    tempSetup.Parent = Project.GetAssignableFirmware(mItem.Project, dataObject);

                    // rename it to new setup and merge it with the firmware default
                    dataObject.Name = App.Properties.Resources.strNewDataSetup;
                    dataObject.Parent = mItem;
                    dataObject.Merge(mItem.DefaultDataSetup);

                    // compare and display it
                    DataSetupCompareDialog compareDialog = new DataSetupCompareDialog();
                    compareDialog.ViewMode = eDataSetupViewMode.SourceVisible | eDataSetupViewMode.SourceReadOnly | eDataSetupViewMode.DestVisible;
                    compareDialog.SourceDataSetup = tempSetup;
                    compareDialog.DestDataSetup = dataObject; 
                    
                    result = compareDialog.ShowDialog();
                    compareDialog.Dispose();
                    tempSetup.Destroy();
                    tempSetup.Dispose();
                }
            }
            
            // Change the data setup name
            if (result == DialogResult.OK)
            {
                if (!massImport)
                {
                    using (NameChangeDialog dialog = new NameChangeDialog())
                    {
                        dialog.NewName = dataObject.Name;

                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            dataObject.Name = dialog.NewName;
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                // No Cancel here!
                // It is possible to paste a data setup with equal names to other firmwares
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }
        #endregion 
        #region Override
        /// <summary>
        /// Checks if the drop operation is possible
        /// </summary>
        /// <param name="e">DragEventArgs</param>
        public override void OnDragOver(System.Windows.Forms.DragEventArgs e, ClipboardData clipboardData)
        {
            // only full setups and full setup folder objects are accepted
            if (e.Data.GetDataPresent(typeof(FullDataSetup)) || e.Data.GetDataPresent(typeof(TreeNodeFullDataSetupFolder)))
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
        }

        /// <summary>
        /// Adds setups to the dataobject for drag purposes
        /// </summary>
        /// <param name="data">dataobject</param>
        /// <param name="allowedEffect">DragDropEffect</param>
        /// <returns>true - drag possible</returns>
        public override bool DoDrag(ClipboardData data, ref DragDropEffects allowedEffect)
        {
            foreach (FullDataSetup fullDataSetup in mItem.FullSetups)
            {
                fullDataSetup.Copy(data);
            }

            allowedEffect = DragDropEffects.Copy;
            return true;
        }

        /// <summary>
        /// Implementation of drop operations for setups
        /// </summary>
        /// <param name="dataObject">dataobject</param>
        /// <param name="clipboardData">clipboard</param>
        public override void DoDrop(System.Windows.Forms.IDataObject dataObject, ClipboardData clipboardData)
        {
            // drop data setups to this node to create new setups
            if (dataObject.GetDataPresent(typeof(FullDataSetup)) || dataObject.GetDataPresent(typeof(TreeNodeFullDataSetupFolder)))
            {
                if (clipboardData.Count > 1)
                {
                    massImport = true;
                    for (int pos = 0; pos < clipboardData.Count; pos++)
                    {
                        clipboardData.Paste(mItem, pos);
                    }
                    massImport = false;
                }
                else
                {
                    clipboardData.Paste(DataObject as IClipboardCommands, 0);
                }
                return;
            }

            // let base implementation handle all other drop data
            base.DoDrop(dataObject, clipboardData);
        }
        #endregion
        bool massImport;
        #region Int Properties
        public override object DataObject
        {
            get { return mItem; }
        }
        public override bool UserCanRename
        {
            get { return false; }
        }
        #endregion 
    }
}
