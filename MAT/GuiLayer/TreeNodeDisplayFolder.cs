using System;
using System.Windows.Forms;
using Common.Framework;
using MAT.Document;
namespace MAT.GuiLayer
{
    /// <summary>
    /// Displays of a firmware node
    /// </summary>
    public class TreeNodeDisplayFolder : TreeNodeGeneric<Firmware>
    {
        /// <summary>
        /// create new tree node and initialize with the specified dataobject
        /// </summary>
        /// <param name="item">dataobject</param>
        /// <returns>initialized tree node</returns>
        public static TreeNodeGeneric<Firmware> CreateObject(Firmware item)
        {
            TreeNodeDisplayFolder node = new TreeNodeDisplayFolder()
            {
                ImageIndex = 7,
                SelectedImageIndex = 7
            };

            return TreeNodeGeneric<Firmware>.Initialize(node, item);
        }
        #region Events

        /// <summary>
        /// Releases all attached event handlers
        /// </summary>
        public override void Dispose()
        {
            mItem.BeforePaste -= new EventHandler<Common.Framework.PasteEventArgs>(mItem_BeforePaste);

            base.Dispose();
        }
        #endregion 

        #region Override
        public override void OnInitialize()
        {
            if (mItem != null)
            {
                mItem.BeforePaste += new EventHandler<Common.Framework.PasteEventArgs>(mItem_BeforePaste);
            }
        }
        /// <summary>
        /// Checks if a drag operation is possible
        /// </summary>
        /// <param name="e">DragEventArgs</param>
        /// <param name="clipboardData">clipboard</param>
        public override void OnDragOver(System.Windows.Forms.DragEventArgs e, ClipboardData clipboardData)
        {
            if (e.Data.GetDataPresent(typeof(Display)) || e.Data.GetDataPresent(typeof(TreeNodeDisplayFolder)))
            {
                e.Effect = DragDropEffects.Copy;
                return;
            }
        }
        /// <summary>
        /// Adds displays to the drag data object
        /// </summary>
        /// <param name="data">drag data object</param>
        /// <param name="allowedEffect">DragDropEffect</param>
        /// <returns>true - drag operation is possible</returns>
        public override bool DoDrag(ClipboardData data, ref DragDropEffects allowedEffect)
        {
            foreach (Display display in ((DisplayFirmware)mItem).Displays)
            {
                display.Copy(data);
            }
            allowedEffect = DragDropEffects.Copy;
            return true;
        }
        /// <summary>
        /// Implementation of drop operations for setups
        /// </summary>
        /// <param name="dataObject">dataobject</param>
        /// <param name="clipboardData">clipboard</param>
        public override void DoDrop(IDataObject dataObject, ClipboardData clipboardData)
        {
            if (dataObject.GetDataPresent(typeof(Display)) || dataObject.GetDataPresent(typeof(TreeNodeDisplayFolder)))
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
            base.DoDrop(dataObject, clipboardData);
        }
        #endregion
        private bool massImport;
        #region EventHandling
        /// <summary>
        /// Handles the BeforePaste event.
        /// </summary>
        private void mItem_BeforePaste(object sender, Common.Framework.PasteEventArgs e)
        {
            Display displayObject = e.PasteObject as Display;
            if (displayObject == null)
            {
                return;
            }

            DialogResult result = DialogResult.OK;

            if (result == DialogResult.OK)
            {
                if (!massImport)
                {
                    NameChangeDialog dialog = new NameChangeDialog();
                    dialog.NewName = displayObject.Name;

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        displayObject.Name = dialog.NewName;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            else
            {
                e.Cancel = true;
            }
        }
        #endregion 


        #region Int Properties
        public override object DataObject
        {
            get { return mItem; }
        }
        public override bool UserCanRename
        {
            get { return false; }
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
                    return TreeNodeBaseClass.ProjectDockControl.DisplaysContextMenu;
                }
                return null;
            }
            set { }
        }

        #endregion 

    }
}
