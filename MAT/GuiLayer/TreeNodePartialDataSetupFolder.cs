/*
 * Tree node for a firmware's collection of partial data setups. Dragging the folder copies every
 * partial setup of the firmware to the clipboard data, and partial setups or whole folders can be
 * dropped onto it as copies. OnInitialize hooks the firmware's BeforePaste event and Dispose
 * unhooks it. On each paste the handler trims a partial setup from another firmware to the items
 * this firmware's default data setup knows, checks it with CreatePartialSetupDialog, and lets the
 * user rename it. The paste is cancelled unless both dialogs are confirmed and the setup is A2L
 * compatible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MAT.Document;
using Common.Framework;

namespace MAT.GuiLayer
{
    public class TreeNodePartialDataSetupFolder : TreeNodeGeneric<Firmware>
    {
        public static TreeNodeGeneric<Firmware> CreateObject(Firmware item)
        {
            return Initialize(new TreeNodePartialDataSetupFolder { ImageIndex = 6, SelectedImageIndex = 6 }, item);
        }

        public override void Dispose()
        {
            // Detaches the handler added in OnInitialize, so the firmware no longer calls into a
            // disposed node.
            mItem.BeforePaste -= new EventHandler<PasteEventArgs>(mItem_BeforePaste);
            base.Dispose();
        }

        public override void OnInitialize()
        {
            if (mItem != null)
                mItem.BeforePaste += new EventHandler<PasteEventArgs>(mItem_BeforePaste);
        }

        public override void OnDragOver(System.Windows.Forms.DragEventArgs e, Common.Framework.ClipboardData clipboardData)
        {
            // Only the Copy effect is offered, and only for partial setups or a folder. Any other
            // data leaves the effect unchanged.
            if (e.Data.GetDataPresent(typeof(PartialDataSetup))
                || e.Data.GetDataPresent(typeof(TreeNodePartialDataSetupFolder)))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        public override bool DoDrag(ClipboardData data, ref DragDropEffects allowedEffect)
        {
            // Every partial setup is copied into the same ClipboardData, so one drag carries all
            // of them. With an empty list the drag still starts, because the method returns true.
            foreach (PartialDataSetup partialDataSetup in mItem.PartialSetups)
            {
                partialDataSetup.Copy(data);
            }
            allowedEffect = DragDropEffects.Copy;
            return true;
        }

        public override void DoDrop(System.Windows.Forms.IDataObject dataObject, ClipboardData clipboardData)
        {
            if (dataObject.GetDataPresent(typeof(PartialDataSetup))
                || dataObject.GetDataPresent(typeof(TreeNodePartialDataSetupFolder)))
            {
                // With several entries, each index is pasted into the firmware in turn. A single
                // entry goes to DataObject (the firmware) viewed as IClipboardCommands at index 0.
                if (clipboardData.Count > 1)
                {
                    for (int index = 0; index < clipboardData.Count; index++)
                    {
                        clipboardData.Paste(mItem, index);
                    }
                }
                else
                {
                    clipboardData.Paste(DataObject as IClipboardCommands, 0);
                }
            }
            else
                base.DoDrop(dataObject, clipboardData);
        }

        public override object DataObject
        {
            get
            {
                return mItem;
            }
        }

        public override bool UserCanRename
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Pastes of anything other than a PartialDataSetup pass through untouched. A setup whose
        /// Parent is already this firmware skips trimming and goes straight to the dialogs.
        /// </summary>
        void mItem_BeforePaste(object sender, PasteEventArgs e)
        {
            PartialDataSetup partialDataSetup = e.PasteObject as PartialDataSetup;
            if (partialDataSetup == null) return;

            if (partialDataSetup.Parent != mItem)
            {
                // A copy of the list is iterated because items are removed from
                // partialDataSetup.Items inside the loop. Removing from the list being enumerated
                // would break the enumerator.
                List<IDataSetupItem> items = new List<IDataSetupItem>(partialDataSetup.Items);
                foreach (IDataSetupItem item in items)
                {
                    // Items are matched by name against the default data setup. For example, items
                    // A, B and C with only A and C known here leave A and C.
                    if (mItem.DefaultDataSetup.Find(item.Name) == null)
                    {
                        partialDataSetup.Items.Remove(item);
                    }
                }
                partialDataSetup.Parent = mItem;
            }

            CreatePartialSetupDialog dlg = new CreatePartialSetupDialog();
            dlg.SourceDataSetup = mItem.DefaultDataSetup;
            dlg.DestDataSetup = partialDataSetup;
            // All three conditions must hold for the paste to go ahead: the first dialog returns
            // OK, it reports A2L compatibility, and the name dialog returns OK. Confirming the
            // first dialog but cancelling the rename still cancels the paste.
            if (dlg.ShowDialog() == DialogResult.OK && dlg.IsA2LCompatible)
            {
                NameChangeDialog nameDlg = new NameChangeDialog();
                nameDlg.NewName = partialDataSetup.Name;
                DialogResult result = nameDlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    partialDataSetup.Name = nameDlg.NewName;
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = true;
            }

            return;
        }
    }
}
