/*
 * Commands for partial data setups: creating one from a full setup through a compare dialog and a
 * naming dialog, editing one against the firmware's default setup, merging one into a full setup
 * after a preview, and checking whether one agrees with another setup. Create and Edit run inside
 * a command stack frame, so their changes form one undo entry. ApplyTo changes the full setup only
 * when its merge dialog is confirmed.
 */
using System;
using Common;
using Common.Framework.Document;
using Common.Framework;
using Common.Framework.CommandStack;
using MAT.Document;
using MAT.GuiLayer;

namespace MAT
{
    public static class PartialDataSetupCommands
    {
        public static void Create(FullDataSetup dataSetup)
        {
            // A null source leaves everything unchanged.
            if (dataSetup == null)
            {
                return;
            }

            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strUndoPartialSetupCreated)))
            {
                using (CreatePartialSetupDialog createPartialSetupDialog = new CreatePartialSetupDialog())
                {
                    createPartialSetupDialog.SourceDataSetup = dataSetup;

                    // The new setup gets the default name and is handed to the dialog as its
                    // target.
                    PartialDataSetup destDataSetup = new PartialDataSetup();
                    destDataSetup.Name = App.Properties.Resources.strDefault_PartialSetupName;
                    createPartialSetupDialog.DestDataSetup = destDataSetup;

                    if (createPartialSetupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        PartialDataSetup newSetup = createPartialSetupDialog.DestDataSetup as PartialDataSetup;

                        using (NameChangeDialog ncd = new NameChangeDialog())
                        {
                            ncd.NewName = createPartialSetupDialog.DestDataSetup.Name;
                            // Cancelling either dialog returns without adding the setup anywhere.
                            if (ncd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                            {
                                return;
                            }

                            newSetup.Name = ncd.NewName;
                        }

                        // The setup is registered with the source's firmware, and also with the
                        // device when the source belongs to one; without firmware it is added
                        // nowhere.
                        if (dataSetup.Firmware != null)
                        {
                            dataSetup.Firmware.PartialSetups.Add(newSetup);

                            if (dataSetup.Parent is DeviceInstance)
                            {
                                DeviceInstance device = dataSetup.Parent as DeviceInstance;
                                device.PartialSetups.Add(newSetup);
                            }
                        }
                    }
                }
            }
        }

        public static void Edit(PartialDataSetup dataSetup)
        {
            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strUndoDataSetupChanged)))
            {
                CreatePartialSetupDialog createPartialSetupDialog = new CreatePartialSetupDialog();
                // DifferentParameterName has the same value as MissingRight, so this filter also
                // shows entries missing on the right.
                createPartialSetupDialog.dgwMain.EnableFilter(new eCompareResult[] { eCompareResult.DifferentParameterName, eCompareResult.DifferentValues });
                createPartialSetupDialog.SourceDataSetup = dataSetup.Firmware.DefaultDataSetup;
                createPartialSetupDialog.DestDataSetup = dataSetup;
                // The dialog's result is not checked here.
                createPartialSetupDialog.ShowDialog();
                createPartialSetupDialog.Dispose();
            }
        }

        public static void ApplyTo(PartialDataSetup partialDataSetup, FullDataSetup fullDataSetup)
        {
            // The merge is built on a clone that keeps the original's parent and name and is
            // overlaid with the partial setup's data, so the dialog can show the result before
            // anything changes.
            FullDataSetup newDataSetup = fullDataSetup.Clone() as FullDataSetup;
            newDataSetup.Parent = fullDataSetup.Parent;
            newDataSetup.CopyDataFrom(partialDataSetup);
            newDataSetup.Name = fullDataSetup.Name;

            DataSetupCompareDialog dataSetupCompareDialog = new DataSetupCompareDialog();
            dataSetupCompareDialog.ViewMode = eDataSetupViewMode.Merge;
            dataSetupCompareDialog.SourceDataSetup = fullDataSetup;
            dataSetupCompareDialog.DestDataSetup = newDataSetup;

            if (dataSetupCompareDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only OK writes the merged data back into the original; otherwise the original
                // stays as it was.
                fullDataSetup.CopyDataFrom(newDataSetup);
            }
            dataSetupCompareDialog.Dispose();
        }

        public static bool CompareTo(PartialDataSetup partialSetup, DataSetup compareSetup)
        {
            // An item absent from compareSetup does not count as a difference, so an empty partial
            // setup matches any setup.
            foreach (DataSetupItem item in partialSetup.Items)
            {
                IDataSetupItem second = compareSetup.Find(item.Name);
                if (second != null && !item.Equals(second))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
