/*
 * Dialog-driven commands on data setups: view, edit, copy into another setup or firmware, clone
 * and compare. Copying either clones the source into a firmware (InsertInto) or merges it into an
 * existing setup through a working copy (ReplaceTo). Both paths show a compare dialog in merge
 * mode, and they destroy and dispose the working copy whenever it is not kept. Commands that
 * change the project run inside a command-stack frame labelled with an undo text.
 */
using System;
using MAT.Document;
using MAT.GuiLayer;
using Common.Framework;
using Common.Framework.CommandStack;

namespace MAT
{
    public static class DataSetupCommands
    {
        /// <summary>
        /// Read-only display; the dialog is disposed after it closes.
        /// </summary>
        public static void Show(DataSetup dataSetup)
        {
            DataSetupViewDialog dataSetupViewDialog = new DataSetupViewDialog();
            dataSetupViewDialog.DataSetup = dataSetup;
            dataSetupViewDialog.ShowDialog();
            dataSetupViewDialog.Dispose();
        }

        public static void Edit(FullDataSetup dataSetup)
        {
            DataSetupEditDialog dataSetupEditDialog = new DataSetupEditDialog();
            dataSetupEditDialog.DataSetup = dataSetup;

            // The dialog is shown inside the frame, so edits made while it is open fall under the
            // complete-setup-edited undo text.
            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strUndoCompleteSetupEdited)))
            {
                dataSetupEditDialog.ShowDialog();
            }
        }

        public static void CopyTo(DataSetup dataSetup)
        {
            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strUndoCompleteSetupCopied)))
            {
                SelectTargetDialog selectTargetDialog = new SelectTargetDialog();

                // Full setups may target firmware, complete setups, devices and device setups.
                // Partial setups may target complete, partial and device setups and partial setup
                // references. Any other kind leaves the dialog's default targets.
                if (dataSetup is FullDataSetup)
                {
                    selectTargetDialog.SelectableTargets = eSelectableTargets.Firmware | eSelectableTargets.CompleteSetup | eSelectableTargets.Device | eSelectableTargets.DeviceSetup;
                }
                else if (dataSetup is PartialDataSetup)
                {
                    selectTargetDialog.SelectableTargets = eSelectableTargets.CompleteSetup | eSelectableTargets.PartialSetup | eSelectableTargets.DeviceSetup | eSelectableTargets.PartialSetupReference;
                }

                selectTargetDialog.SenderSource = dataSetup;
                selectTargetDialog.Project = dataSetup.Firmware.Project;

                if (selectTargetDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Dispatches on the chosen node. A setup, or a device's setup, receives the data
                // through ReplaceTo, while a firmware gets a new setup through InsertInto. Other
                // node kinds do nothing.
                TreeNodeBaseClass tnbc = selectTargetDialog.SelectedNode;

                if (tnbc.DataObject is DataSetup)
                {
                    ReplaceTo(dataSetup, selectTargetDialog.SelectedDataSetup);
                }
                else if (tnbc.DataObject is Firmware)
                {
                    InsertInto(dataSetup, tnbc.DataObject as Firmware);
                }
                else if (tnbc.DataObject is DeviceInstance)
                {
                    ReplaceTo(dataSetup, (tnbc.DataObject as DeviceInstance).DataSetup);
                }
            }
        }

        public static void InsertInto(DataSetup dataSetup, Firmware firmware)
        {
            // Works on a clone parented to the target firmware, so the firmware's lists stay
            // untouched until the user confirms twice.
            DataSetup newDataSetup = dataSetup.Clone() as DataSetup;
            newDataSetup.Parent = firmware;

            DataSetupCompareDialog dataSetupCompareDialog = new DataSetupCompareDialog();
            // Merge view with the firmware's default setup as source and the clone as destination.
            dataSetupCompareDialog.ViewMode = eDataSetupViewMode.Merge;
            dataSetupCompareDialog.SourceDataSetup = firmware.DefaultDataSetup;
            dataSetupCompareDialog.DestDataSetup = newDataSetup;

            // Cancelling here or in the name dialog destroys and disposes the clone, so nothing is
            // added.
            if (dataSetupCompareDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                newDataSetup.Destroy();
                newDataSetup.Dispose();
                return;
            }

            NameChangeDialog ncd = new NameChangeDialog();

            // Full setups go to FullSetups under the complete-setup default name; every other kind
            // goes to PartialSetups under the partial-setup default name.
            if (newDataSetup is FullDataSetup)
            {
                ncd.NewName = App.Properties.Resources.strDefault_CompleteSetupName;
                if (ncd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    newDataSetup.Name = ncd.NewName;
                    firmware.FullSetups.Add(newDataSetup as FullDataSetup);
                }
                else
                {
                    newDataSetup.Destroy();
                    newDataSetup.Dispose();
                }
            }
            else
            {
                ncd.NewName = App.Properties.Resources.strDefault_PartialSetupName;
                if (ncd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    newDataSetup.Name = ncd.NewName;
                    firmware.PartialSetups.Add(newDataSetup as PartialDataSetup);
                }
                else
                {
                    newDataSetup.Destroy();
                    newDataSetup.Dispose();
                }
            }
        }

        public static void Clone(FullDataSetup dataSetup)
        {
            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strUndoCompleteSetupCopied)))
            {
                SelectTargetDialog selectTargetDialog = new SelectTargetDialog();
                selectTargetDialog.SelectableTargets = eSelectableTargets.Firmware | eSelectableTargets.CompleteSetup | eSelectableTargets.Device | eSelectableTargets.DeviceSetup;
                selectTargetDialog.SenderSource = dataSetup;
                selectTargetDialog.Project = dataSetup.Firmware.Project;

                if (selectTargetDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                // Merges from the chosen target into the passed setup. A named clone of the result
                // is added to the target's firmware only when the target is a full setup.
                DataSetupCompareDialog dataSetupCompareDialog = new DataSetupCompareDialog();
                dataSetupCompareDialog.ViewMode = eDataSetupViewMode.Merge;
                dataSetupCompareDialog.SourceDataSetup = selectTargetDialog.SelectedDataSetup;
                dataSetupCompareDialog.DestDataSetup = dataSetup;

                if (dataSetupCompareDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                if (dataSetupCompareDialog.SourceDataSetup is FullDataSetup)
                {
                    NameChangeDialog ncd = new NameChangeDialog();
                    ncd.NewName = dataSetup.Name;
                    if (ncd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Cloned after the dialog closes, so the new setup carries whatever the
                        // merge left in its destination.
                        FullDataSetup newDataSetup = dataSetupCompareDialog.DestDataSetup.Clone() as FullDataSetup;
                        newDataSetup.Name = ncd.NewName;
                        dataSetupCompareDialog.SourceDataSetup.Firmware.FullSetups.Add(newDataSetup);
                    }
                }
            }
        }

        public static void ReplaceTo(DataSetup sourceDataSetup, DataSetup destDataSetup)
        {
            if (sourceDataSetup.Equals(destDataSetup))
            {
                return;
            }

            // The destination is cloned and filled with the source data first. The dialog can then
            // show the proposed result beside the untouched destination, which changes only on OK.
            DataSetup newDataSetup = destDataSetup.Clone() as DataSetup;
            newDataSetup.Parent = destDataSetup.Firmware;
            newDataSetup.CopyDataFrom(sourceDataSetup);

            Data.IHistoryLogSource historySource = null;
            bool MessageAdded = false;
            // On the first history entry logged while attached, the handler remembers that entry's
            // log source and writes one transferring message naming the source setup and its
            // parent document.
            MAT.Document.HistoryEntry.OnLoggingHandler eventHandler =
                (MAT.Document.HistoryEntry entry, System.ComponentModel.CancelEventArgs e) =>
                {
                    if (!MessageAdded)
                    {
                        Document.DocumentBase document = sourceDataSetup.Parent as Document.DocumentBase;
                        // Set before the message is created, so if creating it raises OnLogging
                        // again the handler does nothing.
                        MessageAdded = true;
                        historySource = entry.HistoryLogSource;
                        Document.MessageHistoryEntry.Create(entry.HistoryLogSource, string.Format(App.Properties.Resources.strTransferingData, sourceDataSetup.Name, document.Name));
                    }
                };
            // Attached after the working copy is filled, so only entries logged during the dialog
            // or the final copy can trigger the message.
            Document.HistoryEntry.OnLogging += eventHandler;

            DataSetupCompareDialog dataSetupCompareDialog = new DataSetupCompareDialog();
            dataSetupCompareDialog.ViewMode = eDataSetupViewMode.Merge;
            dataSetupCompareDialog.SourceDataSetup = destDataSetup;
            dataSetupCompareDialog.DestDataSetup = newDataSetup;
            if (dataSetupCompareDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                destDataSetup.CopyDataFrom(newDataSetup);
                // The closing message goes to the same log source, and only when the opening one
                // was written.
                if (historySource != null)
                {
                    Document.MessageHistoryEntry.Create(historySource, App.Properties.Resources.strTransferedData);
                }
            }

            // On both OK and cancel the handler is detached and the working copy destroyed; the
            // destination keeps its data unless OK was chosen.
            Document.HistoryEntry.OnLogging -= eventHandler;
            newDataSetup.Destroy();
            newDataSetup.Dispose();
        }

        public static void CompareWith(DataSetup dataSetup)
        {
            SelectTargetDialog selectTargetDialog = new SelectTargetDialog();
            selectTargetDialog.SelectableTargets = eSelectableTargets.Firmware| eSelectableTargets.DefaultSetup | eSelectableTargets.CompleteSetup | eSelectableTargets.PartialSetup | eSelectableTargets.DeviceSetup | eSelectableTargets.PartialSetupReference;
            selectTargetDialog.SenderSource = dataSetup;
            selectTargetDialog.Project = dataSetup.Firmware.Project;

            if (selectTargetDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            CompareWith(dataSetup, selectTargetDialog.SelectedDataSetup);
        }

        public static void CompareWith(DataSetup dataSetup1, DataSetup dataSetup2)
        {
            DataSetupCompareDialog dataSetupCompareDialog = new DataSetupCompareDialog();

            if (dataSetup1 is PartialDataSetup || dataSetup2 is PartialDataSetup)
            {
                // When either side is partial, the grid filter is enabled with two compare results
                // before the setups are assigned.
                dataSetupCompareDialog.dgwMain.EnableFilter(new eCompareResult[] { eCompareResult.DifferentParameterName, eCompareResult.DifferentValues });
            }

            dataSetupCompareDialog.SourceDataSetup = dataSetup1;
            dataSetupCompareDialog.DestDataSetup = dataSetup2;

            // The dialog runs inside an undo frame, so changes made from it fall under the
            // copied-setup undo text.
            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strUndoCompleteSetupCopied)))
            {
                dataSetupCompareDialog.ShowDialog();
            }
        }
    }
}
