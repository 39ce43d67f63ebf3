/*
 * Tree node for a partial data setup that lets the user rename it, and rejects a label that
 * another partial setup of the same firmware already uses.
 */
using System.ComponentModel;
using System.Windows.Forms;
using MAT.Document;

namespace MAT.GuiLayer
{
    public class TreeNodePartialDataSetup : TreeNodeGeneric<PartialDataSetup>
    {
        public static TreeNodeGeneric<PartialDataSetup> CreateObject(PartialDataSetup item)
        {
            return Initialize(new TreeNodePartialDataSetup { ImageIndex = 5, SelectedImageIndex = 5 }, item);
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // The menu is returned only while ContextMenuesActive is true. The empty setter
                // discards any assignment, so the menu always comes from this getter.
                if (ContextMenuesActive == true)
                    return ProjectDockControl.PartialSetupContextMenu;
                return null;
            }
            set
            {
            }
        }

        public override bool UserCanRename
        {
            get
            {
                return true;
            }
        }

        public override void BeforeLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            e.CancelEdit = UserCanRename == false;
        }

        public override void AfterLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            // The lookup is by the Name property across all partial setups of the owning firmware.
            // On a match the edit is cancelled and BeginEdit reopens the label editor, so the user
            // must type another name.
            if (mItem.Firmware.PartialSetups.Find("Name", e.Label) != null)
            {
                MessageBox.Show(App.Properties.Resources.strMsgDuplicatedName, App.Properties.Resources.strMsgDuplicatedNameCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.CancelEdit = true;
                BeginEdit();
            }
            else
                base.AfterLabelEdit(e);
        }

        /// <summary>
        /// Only forwards to the base handler and adds no behaviour of its own.
        /// </summary>
        protected override void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            base.PropertyChangedHandler(sender, e);
        }
    }
}
