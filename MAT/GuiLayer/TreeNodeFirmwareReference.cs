using System.Windows.Forms;
using Common.Framework;
using MAT.Document;

namespace MAT.GuiLayer
{
    /// <summary>
    /// The tree node for the reference of a firmware used in a device.
    /// </summary>
    internal class TreeNodeFirmwareReference : TreeNodeGeneric<Firmware>
    {

        /// <summary>
        /// create new tree node and initialize with the specified datobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<Firmware> CreateObject(Firmware item)
        {
            TreeNodeGeneric<Firmware> node = new TreeNodeFirmwareReference();
            return TreeNodeGeneric<Firmware>.Initialize(node, item);
        }
        #region Private Props
        public DeviceInstance DeviceInstance
        {
            get { return (Parent as TreeNodeBaseClass).DataObject as DeviceInstance; }
        }
        #endregion 

        #region Overrides

        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Implementation of drop operations
        /// </summary>
        /// <param name="dataObject">dataobject</param>
        /// <param name="clipboardData">clipboard</param>
        public override void DoDrop(System.Windows.Forms.IDataObject dataObject, ClipboardData clipboardData)
        {
            base.DoDrop(dataObject, clipboardData);
        }
        #endregion

    }
}
