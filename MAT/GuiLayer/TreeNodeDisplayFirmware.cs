/*
 * Builds the tree node for a DisplayFirmware, adding a Displays folder next to the setup folders
 * that the base firmware node creates. The folder node is created on the first refresh and is
 * reused afterwards. Its children are rebuilt from the Displays list on every refresh. Add and
 * remove events on that list go through the base Handle_ItemChanged with the folder always shown,
 * and the folder caption follows culture changes.
 */
using System;
using System.Windows.Forms;
using MAT.Document;
using Common;
using Common.Framework.Localisation;


namespace MAT.GuiLayer
{
    public class TreeNodeDisplayFirmware : TreeNodeFirmware
    {
        /// <summary>
        /// Created once in RefreshNode and kept for the node's lifetime. It stays null until the
        /// first refresh.
        /// </summary>
        TreeNodeDisplayFolder mCategoryDisplays;

        public DisplayFirmware Item
        {
            get { return mItem as DisplayFirmware; }
        }
        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            // These subscriptions are added on top of the base class's setup-list events.
            // UnregisterEvents removes them before calling the base.
            Item.Displays.ItemAdded += new EventHandler<SmartListEventArgs>(Displays_ItemChanged);
            Item.Displays.ItemRemoved += new EventHandler<SmartListEventArgs>(Displays_ItemChanged);
        }

        /// <summary>
        /// release event hanlder
        /// </summary>
        protected override void UnregisterEvents()
        {

            Item.Displays.ItemAdded -= new EventHandler<SmartListEventArgs>(Displays_ItemChanged);
            Item.Displays.ItemRemoved -= new EventHandler<SmartListEventArgs>(Displays_ItemChanged);

            base.UnregisterEvents();
        }

        private void Displays_ItemChanged(object sender, SmartListEventArgs e)
        {
            // Changes that arrive before the first refresh are skipped; that refresh builds the
            // folder from the full list anyway.
            if (mCategoryDisplays != null)
            {
                // Passing true keeps the folder attached even when its last display is removed.
                Handle_ItemChanged(mCategoryDisplays, e, (item) => { return TreeNodeDisplay.CreateObject(item as Display); }, true);
            }
        }
        /// <summary>
        /// Creates the nodes for displays and so on.
        /// </summary>
        protected override void RefreshNode()
        {
            // The base refresh builds the setup folders first, so the Displays folder is added
            // after them.
            base.RefreshNode();

            // check default setup
            if (mCategoryDisplays == null)
            {
                mCategoryDisplays = TreeNodeDisplayFolder.CreateObject(mItem) as TreeNodeDisplayFolder;
                mCategoryDisplays.Text = App.Properties.Resources.strDefault_DisplaysCaption;
            }
            TreeNodeBaseClass.ClearNodes(mCategoryDisplays.Nodes);
            foreach (Display display in Item.Displays)
            {

                mCategoryDisplays.Nodes.Add(TreeNodeDisplay.CreateObject(display));
            }

            // Added whatever the display count, unlike the setup folders, which are added only
            // when their lists are non-empty.
            Nodes.Add(mCategoryDisplays);
        }

        protected override void CultureChanged()
        {
            base.CultureChanged();
            if (mCategoryDisplays != null)
            {
                mCategoryDisplays.Text = App.Properties.Resources.strDefault_DisplaysCaption;
            }
        }
    }
}
