using System;
using Common.Framework;
using MAT.Document;
using System.Windows.Forms;

namespace MAT.GuiLayer
{
    /// <summary>
    /// The data setup node displays the name of a date setup and opens the
    /// concrete setup type editor on double click
    /// </summary>
    internal class TreeNodeFullDataSetupReference : TreeNodeFullDataSetup
    {
        #region constructors
        /// <summary>
        /// create new tree node and initialize with the specified dataobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<FullDataSetup> CreateObject(FullDataSetup item)
        {
            TreeNodeGeneric<FullDataSetup> node = new TreeNodeFullDataSetupReference();

            return TreeNodeGeneric<FullDataSetup>.Initialize(node, item);
        }
        #endregion

        public DeviceInstance DeviceInstance
        {
            get 
            {
                TreeNodeDeviceInstance node = null;
                if (Parent is TreeNodeDeviceInstance)
                {
                    node = Parent as TreeNodeDeviceInstance;
                }
                else
                {
                    if (Parent.Parent is TreeNodeDeviceInstance)
                    {
                        node = Parent.Parent as TreeNodeDeviceInstance;
                    }
                }

                if (node != null)
                {
                    return node.Item;
                }
                return null;
            }
        }

        public override void DoDrop(IDataObject dataObject, ClipboardData clipboardData)
        {
            // drop datasetup of the device to the reference node
            if (dataObject.GetDataPresent(typeof(DataSetup)) && DeviceInstance != null)
            {
                DataSetupCommands.ReplaceTo(dataObject.GetData(typeof(DataSetup)) as DataSetup, DeviceInstance.DataSetup);
            }
            else
            {
                base.DoDrop(dataObject, clipboardData);
            }
        }

        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            if (e.Data.GetDataPresent(typeof(FullDataSetup)) && DeviceInstance != null && !mItem.Equals(e.Data.GetData(typeof(FullDataSetup))))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

    }
}
