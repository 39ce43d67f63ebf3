/*
 * Shows a DeviceClass as a reference child under a device instance node; it is built through the
 * generic Initialize path and refuses every drop by setting the effect to None.
 */
using MAT.Document;
using System.Windows.Forms;
using Common;
using Common.Framework;

namespace MAT.GuiLayer
{
    public class TreeNodeDeviceClassReference : TreeNodeGeneric<DeviceClass>
    {
        public static TreeNodeGeneric<DeviceClass> CreateObject(DeviceClass item)
        {
            return TreeNodeGeneric<DeviceClass>.Initialize(new TreeNodeDeviceClassReference(), item);
        }

        public override void OnDragOver(DragEventArgs e, ClipboardData clipboardData)
        {
            e.Effect = DragDropEffects.None;
        }
    }
}
