/*
 * Adds one extra child for DisplayDeviceInstance items that shows the item's Display. The child is
 * created without an item, gets its image in OnInitialize, and is retargeted on every refresh and
 * whenever Display changes, after the base class builds its own children.
 */
using MAT.Document;
using Common;
using System.ComponentModel;
using System.Windows.Forms;
using Common.Framework;

using App.Properties;

namespace MAT.GuiLayer
{
    public class TreeNodeDisplayDeviceInstance : TreeNodeDeviceInstance
    {
        private TreeNodeDisplay mDisplayNode = (TreeNodeDisplay)TreeNodeDisplay.CreateObject(null);

        #region Overrides

        public override void OnInitialize()
        {
            base.OnInitialize();

            mDisplayNode.ImageIndex = 7;
            mDisplayNode.SelectedImageIndex = 7;
        }

        protected override void RefreshNode()
        {
            base.RefreshNode();

            mDisplayNode.Item = (mItem as DisplayDeviceInstance).Display;

            Nodes.Add(mDisplayNode);
        }

        protected override void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first, so name and font changes are applied before the display
            // child is updated.
            base.PropertyChangedHandler(sender, e);
            switch (e.PropertyName)
            {
                case  "Display":
                    mDisplayNode.Item = (mItem as DisplayDeviceInstance).Display;
                    break;
            }
        }
        #endregion
    }
}
