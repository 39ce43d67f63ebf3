/*
 * Drives the project jobs through the explorer as a user would: right-click menus, drags, F2
 * renames and dialog answers, all from ProjectHelpers through the static import. Each test builds
 * a project from a fresh test repository with NewProject, acts on nodes found by their model
 * objects, answers every modal dialog with a Ui.Answer callback, and then checks the model, the
 * explorer tree, the dialog records and the undo stack. Model reads and UI actions go through
 * Ui.Run, and Ui.WaitFor polls for states that come later, such as a loaded A2L or an active data
 * provider. Tick, Tuned, Value, CompareWithDevice and Take build the answers and setups several
 * tests share.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Common.Framework.ImportExport;
using MAT.Document;
using MAT.GuiLayer;
using Xunit;
using static MAT.Tests.ProjectHelpers;

namespace MAT.Tests
{
    /// <summary>
    /// The project jobs, done as a user does them in the project explorer
    /// </summary>
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit calls Dispose after each test on the instance made for that test, so an answer
        /// left set by a test, failed or not, is cleared before the next one runs.
        /// </summary>
        public void Dispose()
        {
            Ui.Answer = null;
        }

        /// <summary>
        /// Answers the device class dialog: ticks or unticks the firmware named, presses OK
        /// </summary>
        static Func<Form, bool> Tick(string firmware, bool ticked)
        {
            // The callback sends any form other than the device class dialog to Confirm. In that
            // dialog it finds the firmware among the children of the first root node of
            // tvwSelectionTree by its text, sets its check box and presses OK; Single throws when
            // the name is absent or shown twice.
            return form =>
            {
                if (!(form is DeviceClassCreateDialog))
                    return Confirm(form);
                TreeNode node = Control<TreeView>(form, "tvwSelectionTree").Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == firmware);
                node.Checked = ticked;
                Control<Button>(form, "btnOk").PerformClick();
                return true;
            };
        }

        [Fact]
        public void RepositoryFirmwareIsAddedWithItsDefaultSetupsAndRemovedByUnticking()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            // Each setup name gets a ? unless it is the default, so the expected array says there
            // is one setup, Default Setup, and it is the default; a second setup named Extra that
            // is not the default would show up as Extra?.
            Assert.Equal(new[] { "Default Setup" }, Ui.Run(() => fw1.FullSetups.Select(s => s.Name + (s.IsDefault ? "" : "?")).ToArray()));
            // The new default setup takes its items from the A2L without a message
            int dialogs = Ui.Dialogs.Count;
            // The test A2L gives the new default setup five items.
            Assert.Equal(5, Ui.Run(() => fw1.DefaultDataSetup.Items.Count));
            Assert.Equal(dialogs, Ui.Dialogs.Count);

            // A second firmware whose zip holds its A2L in capitals and a default setup with a tuned speed limit
            string setupFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Tuned.matcex");
            // The setup file sits alone in a fresh folder so it can keep the plain name
            // Tuned.matcex; that name comes back below as the name of FW2's default setup.
            Directory.CreateDirectory(Path.GetDirectoryName(setupFile));
            Ui.Run(delegate
            {
                // A clone of FW1's default setup is changed to 12.5, exported into memory and
                // written out, so FW2 ships a default setup that differs from one built from the
                // A2L.
                FullDataSetup tuned = (FullDataSetup)fw1.DefaultDataSetup.Clone();
                ((DataSetupItemDouble)tuned.Find("MaxSpeed")).Value = 12.5;
                MemoryStream stream = new MemoryStream();
                Exporter.ToStream(tuned, stream);
                System.IO.File.WriteAllBytes(setupFile, stream.ToArray());
            });
            // The zip goes straight into the repository folder of the test device class, where the
            // device class dialog offers it; the A2L entry is named ECU.A2L and the setup file is
            // added as an extra entry.
            MakeFirmware(Path.Combine(App.Properties.Settings.Current.FirmwareRepository, TestRepository.DeviceClass, "FW2.mata2l"), "ECU.A2L", setupFile);

            // Ticking FW2 in the dialog opened by Add firmware adds it; other dialogs on the way
            // are confirmed.
            Ui.Answer = Tick("FW2", true);
            Ui.Run(() => Menu(Node<TreeNodeDeviceClass>(deviceClass), "tsmAddFirmware"));
            Firmware fw2 = Firmware(deviceClass, "FW2");
            // The setups of FW2 are read only once A2LFileLoaded is true, which WaitFor polls for.
            Ui.WaitFor(() => fw2.A2LFileLoaded);
            // FW2's default setup is the one from the zip: named Tuned after its file, the only
            // full setup, and with MaxSpeed at 12.5.
            Assert.Equal("Tuned", Ui.Run(() => fw2.DefaultDataSetup.Name));
            Assert.Equal(new[] { "Tuned" }, Ui.Run(() => fw2.FullSetups.Select(s => s.Name).ToArray()));
            Assert.Equal(12.5, Ui.Run(() => ((DataSetupItemDouble)fw2.DefaultDataSetup.Find("MaxSpeed")).Value));

            dialogs = Ui.Dialogs.Count;
            // Unticking FW1 in the same dialog removes it from the device class; at least one
            // message box appears on the way, and no node one level below the tree roots is named
            // FW1 afterwards.
            Ui.Answer = Tick("FW1", false);
            Ui.Run(() => Menu(Node<TreeNodeDeviceClass>(deviceClass), "tsmAddFirmware"));
            Assert.Equal(new[] { "FW2" }, Ui.Run(() => deviceClass.FirmwareList.Select(f => f.Name).ToArray()));
            Assert.Contains(Ui.Dialogs.Skip(dialogs), d => d.StartsWith("MessageBoxForm"));
            Assert.Null(Ui.Run(() => Tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Text == "FW1")));
        }

        [Fact]
        public void ImportedFirmwareReplacesTheOlderVersionAndTakesItsDevices()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware old = Firmware(deviceClass, "FW1");
            // A device on the old FW1 lets the test see it move to the firmware that replaces it.
            DeviceInstance device = Ui.Run(() => old.CreateDeviceInstance("Dev", old.DefaultDataSetup));

            // A newer FW1 whose A2L names its device class, with a default setup of its own
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string setupFile = Path.Combine(folder, "Newer.matcex");
            Ui.Run(delegate
            {
                MemoryStream stream = new MemoryStream();
                Exporter.ToStream(old.DefaultDataSetup.Clone(), stream);
                System.IO.File.WriteAllBytes(setupFile, stream.ToArray());
            });
            // The newer firmware is built outside the repository under the same file name
            // FW1.mata2l, with its A2L as ecu.a2l and a copy of the old default setup saved as
            // Newer.matcex.
            string newer = Path.Combine(folder, "FW1.mata2l");
            MakeFirmware(newer, "ecu.a2l", setupFile);

            // The flag makes the callback take the import path only the first time the device
            // class dialog shows; any later one is offered to File and then Confirm.
            bool imported = false;
            Ui.Answer = form =>
            {
                if (form is DeviceClassCreateDialog && !imported)
                {
                    imported = true;
                    // Import is clicked before OK: the file dialog it opens is answered by File
                    // with the newer zip, and OK then closes the device class dialog.
                    Control<Button>(form, "btnImport").PerformClick();
                    Control<Button>(form, "btnOk").PerformClick();
                    return true;
                }
                return File(form, newer) || Confirm(form);
            };
            Ui.Run(() => Menu(Node<TreeNodeDeviceClass>(deviceClass), "tsmAddFirmware"));

            Firmware current = Firmware(deviceClass, "FW1");
            // A new Firmware object is now the only FW1 in the list, and the device points at it
            // instead of the old object.
            Assert.NotSame(old, current);
            Assert.Equal(new[] { "FW1" }, Ui.Run(() => deviceClass.FirmwareList.Select(f => f.Name).ToArray()));
            Assert.Same(current, Ui.Run(() => device.Firmware));
            Ui.WaitFor(() => current.A2LFileLoaded);
            Assert.Equal("Newer", Ui.Run(() => current.DefaultDataSetup.Name));
            // The repository file of FW1 must hold the same bytes as the imported zip, so the
            // import copied it over the older one.
            Assert.Equal(System.IO.File.ReadAllBytes(newer), System.IO.File.ReadAllBytes(
                Path.Combine(App.Properties.Settings.Current.FirmwareRepository, TestRepository.DeviceClass, "FW1.mata2l")));
        }
        [Fact]
        public void DeviceInstancesAreCreatedRetargetedActivatedRenamedAndDeleted()
        {
            // Two firmware let one device be moved between them below.
            DeviceClass deviceClass = NewProject("FW1", "FW2");
            Firmware fw1 = Firmware(deviceClass, "FW1"), fw2 = Firmware(deviceClass, "FW2");
            Project project = Ui.Run(() => deviceClass.Project);

            // Name answers only the name dialog and returns false for other forms; Dev 1 is made
            // from the default setup's menu, Dev 2 from FW2's node.
            Ui.Answer = form => Name(form, "Dev 1");
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(fw1.DefaultDataSetup), "tsmCompleteSetupCreateInstance"));
            Ui.Answer = form => Name(form, "Dev 2");
            Ui.Run(() => Menu(Node<TreeNodeFirmware>(fw2), "tsmFirmwareCreateDevice"));
            DeviceInstance dev1 = Ui.Run(() => project.DeviceInstances.Find(d => d.Name == "Dev 1"));
            DeviceInstance dev2 = Ui.Run(() => project.DeviceInstances.Find(d => d.Name == "Dev 2"));
            Assert.Same(fw1, Ui.Run(() => dev1.Firmware));
            Assert.Same(fw2, Ui.Run(() => dev2.Firmware));
            // A device made from the default setup gets all five of its items.
            Assert.Equal(5, Ui.Run(() => dev1.DataSetup.Items.Count));
            // The sorted explorer draws each node where a click finds it
            Assert.True(Ui.Run(() => Tree.Nodes.Cast<TreeNode>().All(node => Tree.GetNodeAt(node.Bounds.X + 2, node.Bounds.Y + 2) == node)));

            // Another firmware from the menu, and back by dragging the firmware onto the device
            Ui.Run(() => ((DataSetupItemDouble)dev1.DataSetup.Find("MaxSpeed")).Value = 20);
            // MaxSpeed was set to 20 before the change of firmware so the value can be seen to
            // carry over; Confirm answers the questions of the change.
            Ui.Answer = Confirm;
            // The sub-entry FW2 is picked from the drop-down of Change firmware; the device and
            // its setup must then both refer to FW2, with MaxSpeed still at 20.
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(dev1), "tsmDeviceInstanceChangeFirmware", "FW2"));
            Assert.Same(fw2, Ui.Run(() => dev1.Firmware));
            Assert.Same(fw2, Ui.Run(() => dev1.DataSetup.Firmware));
            Assert.Equal(20, Ui.Run(() => ((DataSetupItemDouble)dev1.DataSetup.Find("MaxSpeed")).Value));
            // Dragging FW1 onto the device shows the Link effect and, once dropped, puts the
            // device back on FW1.
            Assert.Equal(DragDropEffects.Link, Ui.Run(() => Drag(Node<TreeNodeFirmware>(fw1), Node<TreeNodeDeviceInstance>(dev1))));
            Assert.Same(fw1, Ui.Run(() => dev1.Firmware));

            // Activated, the device is the current data provider of the workbook
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(dev1), "tsmDeviceInstanceActivate"));
            // Activation completes later, so WaitFor polls until the device has a data provider
            // and the plug-in's current provider wraps that same one.
            Ui.WaitFor(() => dev1.DataProvider != null && MATPlugin.PlugIn.CurrentDataProvider.IDataProvider == dev1.DataProvider);
            // While active, the Activate entry shows in the device's menu and its item in
            // DeviceInstanceMenuStrip is checked; clicking it again deactivates, and the data
            // provider goes back to null.
            Assert.True(Ui.Run(() => MenuShows(Node<TreeNodeDeviceInstance>(dev1), "tsmDeviceInstanceActivate") &&
                ((ToolStripMenuItem)Dock.DeviceInstanceMenuStrip.Items["tsmDeviceInstanceActivate"]).Checked));
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(dev1), "tsmDeviceInstanceActivate"));
            Ui.WaitFor(() => dev1.DataProvider == null);

            // Empty names, names with a path separator or of another device are refused
            int dialogs = Ui.Dialogs.Count;
            Ui.Run(() => Rename(Node<TreeNodeDeviceInstance>(dev1), ""));
            Ui.Run(() => Rename(Node<TreeNodeDeviceInstance>(dev1), "Dev/1"));
            Ui.Run(() => Rename(Node<TreeNodeDeviceInstance>(dev1), "Dev 2"));
            // Each refused name brings one message box, three in all, and the node keeps the text
            // Dev 1, so all three edits were cancelled.
            Assert.Equal(3, Ui.Dialogs.Skip(dialogs).Count(d => d.StartsWith("MessageBoxForm")));
            Assert.Equal("Dev 1", Ui.Run(() => Node<TreeNodeDeviceInstance>(dev1).Text));
            Ui.Run(() => Rename(Node<TreeNodeDeviceInstance>(dev1), "Bench"));
            // Bench is accepted; the names are sorted so the check does not depend on the list's
            // order.
            Assert.Equal(new[] { "Bench", "Dev 2" }, Ui.Run(() => project.DeviceInstances.Select(d => d.Name).OrderBy(n => n).ToArray()));

            // Deleting asks first; undo brings the device back
            Ui.Answer = form => { form.DialogResult = DialogResult.Cancel; return true; };
            // With Cancel as the answer the delete question is turned down and both devices
            // remain; with Confirm the second delete removes Dev 2.
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(dev2), "mnuDelete"));
            Assert.Equal(2, Ui.Run(() => project.DeviceInstances.Count));
            Ui.Answer = Confirm;
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(dev2), "mnuDelete"));
            Assert.Equal(new[] { "Bench" }, Ui.Run(() => project.DeviceInstances.Select(d => d.Name).ToArray()));
            // One Undo(0) brings Dev 2 back in the project and as a node in the explorer.
            Ui.Run(() => Ui.Window.Document.CommandStack.Undo(0));
            Assert.Equal(2, Ui.Run(() => project.DeviceInstances.Count));
            Assert.NotNull(Ui.Run(() => Node<TreeNodeDeviceInstance>(dev2)));
        }
        /// <summary>
        /// A setup "Tuned" of FW1, copied from its default setup and edited to a speed limit of 12.5
        /// </summary>
        static FullDataSetup Tuned(Firmware firmware)
        {
            // The copy job asks for a target, a name and a merge: Target picks the firmware's node
            // in the target dialog, Name gives Tuned, and the compare dialog is confirmed with OK.
            // The || chain hands each form to the first helper that takes it.
            Ui.Answer = form => Target<TreeNodeFirmware>(form, firmware) || Name(form, "Tuned") || (form is DataSetupCompareDialog && Ok(form));
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(firmware.DefaultDataSetup), "tsmCopyCompleteSetup"));
            FullDataSetup tuned = Ui.Run(() => firmware.FullSetups.Find(s => s.Name == "Tuned"));
            // The edit dialog's grid gets 12.5 typed into the source cell of MaxSpeed before OK;
            // any other form gets false.
            Ui.Answer = form =>
            {
                if (!(form is DataSetupEditDialog))
                    return false;
                Type(Grid(form), "MaxSpeed", "12.5");
                return Ok(form);
            };
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmEditCompleteSetup"));
            return tuned;
        }

        /// <summary>
        /// Reads a double item's value on the UI thread; the label must name a DataSetupItemDouble
        /// of the setup, or the cast or the read of Value throws.
        /// </summary>
        static double Value(DataSetup setup, string label)
        {
            return Ui.Run(() => ((DataSetupItemDouble)setup.Find(label)).Value);
        }

        [Fact]
        public void FullSetupIsCopiedEditedShownAndCopiedToADevice()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            // The device is made from the default setup before Tuned exists, so its MaxSpeed
            // starts at the default's 0.
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));

            FullDataSetup tuned = Tuned(fw1);
            // Tuned is not the default, holds the edited 12.5 while the default setup keeps 0, and
            // the edit is the latest command on the undo stack.
            Assert.False(Ui.Run(() => tuned.IsDefault));
            Assert.Equal(12.5, Value(tuned, "MaxSpeed"));
            Assert.Equal(0, Value(fw1.DefaultDataSetup, "MaxSpeed"));
            Assert.Equal("Edit complete setup", Ui.Run(() => Ui.Window.Document.CommandStack.UndoCommand().Description));

            // The callback records each row as name=text; comparing the exact type means a form of
            // a type derived from DataSetupViewDialog is not taken.
            string[] shown = null;
            Ui.Answer = form =>
            {
                if (form.GetType() != typeof(DataSetupViewDialog))
                    return false;
                shown = Rows(Grid(form)).Select(row => row.SourceName + "=" + row.SourceText).ToArray();
                return Ok(form);
            };
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmShowCompleteSetup"));
            Assert.Contains("MaxSpeed=12.5", shown);
            // All five items are listed, MaxSpeed among them as 12.5.
            Assert.Equal(5, shown.Length);

            // Copied to the device through the merge dialog, which shows the device's values first
            string[] merged = null;
            Ui.Answer = form =>
            {
                if (Target<TreeNodeDeviceInstance>(form, device))
                    return true;
                if (!(form is DataSetupCompareDialog))
                    return false;
                // Only rows whose values differ are recorded, as name:source>dest.
                merged = Rows(Grid(form)).Where(row => row.CompareResult != eCompareResult.Equal)
                    .Select(row => row.SourceName + ":" + row.SourceText + ">" + row.DestText).ToArray();
                return Ok(form);
            };
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmCopyCompleteSetup"));
            // The one difference is MaxSpeed, shown as the device's 0.0 on the source side and
            // Tuned's 12.5 on the destination side; after OK the device holds 12.5, and one
            // Undo(0) takes it back to 0.
            Assert.Equal(new[] { "MaxSpeed:0.0>12.5" }, merged);
            Assert.Equal(12.5, Value(device.DataSetup, "MaxSpeed"));
            Ui.Run(() => Ui.Window.Document.CommandStack.Undo(0));
            Assert.Equal(0, Value(device.DataSetup, "MaxSpeed"));
        }
        /// <summary>
        /// Compares the setup with the device's setup through the explorer's Compare with..., shows
        /// different values only and hands the dialog and its grid to the step, which answers it
        /// </summary>
        static void CompareWithDevice(FullDataSetup setup, DeviceInstance device, Func<Form, MATDataSetupCompareControl, bool> step)
        {
            Ui.Answer = form =>
            {
                // The target dialog is answered with the setup reference node holding
                // device.DataSetup; after that only the compare dialog is taken, and any other
                // form gets false.
                if (Target<TreeNodeFullDataSetupReference>(form, device.DataSetup))
                    return true;
                if (!(form is DataSetupCompareDialog))
                    return false;
                MATDataSetupCompareControl grid = Grid(form);
                Tool(grid, "tsbShowDiffValues");
                // The step's return value is the callback's answer for the compare dialog.
                return step(form, grid);
            };
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(setup), "tsmCompareCompleteSetup"));
        }
        [Fact]
        public void ComparedSetupsAreFilteredSearchedAndMergedInOneUndoStep()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            FullDataSetup tuned = Tuned(fw1);
            // Tuned's Curve[2] is set to 7 and the device's Curve[0] to 9, so both MaxSpeed (12.5
            // against 0) and Curve differ.
            Ui.Run(() => ((DataSetupItemArray)tuned.Find("Curve")).SetValue(2, 7));
            Ui.Run(() => ((DataSetupItemArray)device.DataSetup.Find("Curve")).SetValue(0, 9));

            string[] different = null, found = null;
            CompareWithDevice(tuned, device, (form, grid) =>
            {
                different = Rows(grid).Select(row => row.Path).ToArray();
                // Searching for max leaves only the MaxSpeed row.
                Tool(grid, "tseSearch", "max");
                found = Rows(grid).Select(row => row.Path).ToArray();
                // Tuned's speed limit goes to the device, applied at once
                ClickAction(grid, "MaxSpeed");
                // After these two clicks on the action cell, as the assertions show, Tuned's 12.5
                // goes to the device; Apply commits it while the dialog stays open for the steps
                // that follow.
                ClickAction(grid, "MaxSpeed");
                Control<Button>(form, "btnApply").PerformClick();
                // The device's curve comes to Tuned, on OK
                Tool(grid, "tseSearch", "");
                // The empty search brings Curve back; one click on its action cell takes the
                // device's curve into Tuned when OK is pressed.
                ClickAction(grid, "Curve");
                return Ok(form);
            });
            Assert.Equal(new[] { "Curve", "MaxSpeed" }, different);
            Assert.Equal(new[] { "MaxSpeed" }, found);
            Assert.Equal(12.5, Value(device.DataSetup, "MaxSpeed"));
            // Tuned's curve now equals the device's, element for element.
            Assert.Equal(Ui.Run(() => ((DataSetupItemArray)device.DataSetup.Find("Curve")).Values),
                Ui.Run(() => ((DataSetupItemArray)tuned.Find("Curve")).Values));

            // One Undo(0) reverts both the applied MaxSpeed and the curve taken on OK, so they
            // were one undo step: the device is back at 0, and Tuned's curve again has 7 at index
            // 2 and 0 at index 0.
            Ui.Run(() => Ui.Window.Document.CommandStack.Undo(0));
            Assert.Equal(0, Value(device.DataSetup, "MaxSpeed"));
            Assert.Equal(7, Ui.Run(() => ((DataSetupItemArray)tuned.Find("Curve")).GetValue(2)));
            Assert.Equal(0, Ui.Run(() => ((DataSetupItemArray)tuned.Find("Curve")).GetValue(0)));
        }
        [Fact]
        public void ValueTypedIntoTheSourceOfACopiedRowIsTheOneMerged()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            FullDataSetup tuned = Tuned(fw1);
            CompareWithDevice(tuned, device, (form, grid) =>
            {
                // After the same two clicks that send MaxSpeed to the device, 20 is typed into the
                // source cell; the device ends up with 20 rather than Tuned's 12.5.
                ClickAction(grid, "MaxSpeed");
                ClickAction(grid, "MaxSpeed");
                Type(grid, "MaxSpeed", "20");
                return Ok(form);
            });
            Assert.Equal(20, Value(device.DataSetup, "MaxSpeed"));
        }
        [Fact]
        public void ActionClickLeavesTheRowClickedBefore()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            FullDataSetup tuned = Tuned(fw1);
            // The device's Curve[0] is set to 9 so that the Curve row is shown next to MaxSpeed
            // among the different values.
            Ui.Run(() => ((DataSetupItemArray)device.DataSetup.Find("Curve")).SetValue(0, 9));
            eCompareAction[] before = null, after = null;
            CompareWithDevice(tuned, device, (form, grid) =>
            {
                // Clicks with the mouse on the action cells of MaxSpeed, Curve, MaxSpeed
                foreach (int row in new[] { 1, 0, 1 })
                {
                    // before and after hold the actions of all rows around each click; when the
                    // loop ends, before is the state after the second click (on Curve) and after
                    // is the state after the third (on MaxSpeed).
                    before = after;
                    Rectangle cell = grid.DataGrid.GetCellDisplayRectangle(grid.DataGrid.Columns["colAction"].Index, row, false);
                    // A drag that ends where it starts, 5 pixels into the cell from its top left
                    // corner, is a mouse click on it.
                    GaugeHelpers.Drag(grid.DataGrid, cell.Location + new Size(5, 5), cell.Location + new Size(5, 5));
                    after = Rows(grid).Select(item => item.Action).ToArray();
                }
                return Ok(form);
            });
            // The third click changes MaxSpeed's action in row 1 and leaves Curve's in row 0 as
            // the click before set it.
            Assert.Equal(before[0], after[0]);
            Assert.NotEqual(before[1], after[1]);
        }
        [Fact]
        public void CopiedSetupIsPastedIntoTheSetupFolderOfAnotherFirmware()
        {
            DeviceClass deviceClass = NewProject("FW1", "FW2");
            Firmware fw1 = Firmware(deviceClass, "FW1"), fw2 = Firmware(deviceClass, "FW2");
            FullDataSetup tuned = Tuned(fw1);

            // mnuCopy puts Tuned on the clipboard; pasting onto FW2's complete setup folder then
            // opens a compare dialog and a name dialog.
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "mnuCopy"));
            int dialogs = Ui.Dialogs.Count;
            Ui.Answer = form => Name(form, "Tuned for FW2") || (form is DataSetupCompareDialog && Ok(form));
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetupFolder>(fw2), "mnuPaste"));
            // Records are cut at the first colon to their type names, and must be just the compare
            // dialog followed by the name dialog.
            Assert.Equal(new[] { "DataSetupCompareDialog", "NameChangeDialog" }, Ui.Dialogs.Skip(dialogs).Select(d => d.Split(':')[0]).ToArray());
            FullDataSetup copy = Ui.Run(() => fw2.FullSetups.Find(s => s.Name == "Tuned for FW2"));
            Assert.Equal(12.5, Value(copy, "MaxSpeed"));
            // The copy belongs to FW2, keeps 12.5 and has its own node; Undo(0) leaves FW2 with
            // its single default setup.
            Assert.Same(fw2, Ui.Run(() => copy.Firmware));
            Assert.NotNull(Ui.Run(() => Node<TreeNodeFullDataSetup>(copy)));

            Ui.Run(() => Ui.Window.Document.CommandStack.Undo(0));
            Assert.Equal(1, Ui.Run(() => fw2.FullSetups.Count));
        }
        [Fact]
        public void PartialSetupDroppedOnADeviceOfAnotherFirmwareTakesTheNameTyped()
        {
            DeviceClass deviceClass = NewProject("FW1", "FW2");
            Firmware fw1 = Firmware(deviceClass, "FW1"), fw2 = Firmware(deviceClass, "FW2");
            FullDataSetup tuned = Tuned(fw1);
            // Take builds the partial setup Speed that holds only MaxSpeed from Tuned.
            Ui.Answer = Take("Speed", "MaxSpeed");
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmCreatePartialSetup"));
            PartialDataSetup speed = Ui.Run(() => fw1.PartialSetups.Find(p => p.Name == "Speed"));
            DeviceInstance device = Ui.Run(() => fw2.CreateDeviceInstance("Dev", fw2.DefaultDataSetup));
            // Dropping a partial setup of FW1 onto a device of FW2 asks for a name and shows the
            // partial setup dialog, which is confirmed unchanged.
            Ui.Answer = form => Name(form, "Speed for FW2") || (form is CreatePartialSetupDialog && Ok(form));
            Ui.Run(() => Drag(Node<TreeNodePartialDataSetup>(speed), Node<TreeNodeDeviceInstance>(device)));
            // The device then holds one partial setup, under the name typed.
            Assert.Equal(new[] { "Speed for FW2" }, Ui.Run(() => device.PartialSetups.Select(p => p.Name).ToArray()));
        }
        /// <summary>
        /// Answers the partial setup dialog: the labels named go to the partial setup, on OK
        /// </summary>
        static Func<Form, bool> Take(string name, params string[] labels)
        {
            return form =>
            {
                // Name is tried first, so a name dialog gets the given name. In the partial setup
                // dialog each label gets one ClickAction, which takes it into the partial setup,
                // before OK; other forms get false.
                if (Name(form, name))
                    return true;
                if (!(form is CreatePartialSetupDialog))
                    return false;
                foreach (string label in labels)
                    ClickAction(Grid(form), label);
                return Ok(form);
            };
        }

        [Fact]
        public void PartialSetupIsCreatedEditedLinkedAppliedComparedAndUnlinked()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            FullDataSetup tuned = Tuned(fw1);

            Ui.Answer = Take("Speed", "MaxSpeed");
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmCreatePartialSetup"));
            // Single requires that Speed is FW1's only partial setup; it carries Tuned's 12.5.
            PartialDataSetup speed = Ui.Run(() => fw1.PartialSetups.Single());
            Assert.Equal("Speed", Ui.Run(() => speed.Name));
            Assert.Equal(12.5, Value(speed, "MaxSpeed"));

            // Editing with Take(null, "Curve") clicks only Curve in the dialog, so Curve joins
            // MaxSpeed and the change is recorded as Change data setup.
            Ui.Answer = Take(null, "Curve");
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetup>(speed), "tsmEditPartialDataSetup"));
            Assert.Equal(new[] { "Curve", "MaxSpeed" }, Ui.Run(() => speed.Items.Select(i => i.Name).OrderBy(n => n).ToArray()));
            Assert.Equal("Change data setup", Ui.Run(() => Ui.Window.Document.CommandStack.UndoCommand().Description));

            // Dropped on the device, the partial setup is linked to it; only there it can be applied
            Assert.Equal(DragDropEffects.Link, Ui.Run(() => Drag(Node<TreeNodePartialDataSetup>(speed), Node<TreeNodeDeviceInstance>(device))));
            Assert.Contains(speed, Ui.Run(() => device.PartialSetups.ToArray()));
            // The apply entry is hidden on the partial setup's own node under the firmware and
            // shown on its reference node under the device.
            Assert.False(Ui.Run(() => MenuShows(Node<TreeNodePartialDataSetup>(speed), "tsmApplyPartialDataSetup")));
            Assert.True(Ui.Run(() => MenuShows(Node<TreeNodePartialDataSetupReference>(speed), "tsmApplyPartialDataSetup")));

            string[] differences = null;
            Ui.Answer = form =>
            {
                // The callback only reads the compare grid and returns false; rows whose result is
                // MissingLeft are skipped, and MaxSpeed must be all that is left.
                differences = Rows(Grid(form)).Where(row => row.CompareResult != eCompareResult.MissingLeft).Select(row => row.Path).ToArray();
                return false;
            };
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetupReference>(speed), "tsmShowDiffPartialDataSetup"));
            Assert.Equal(new[] { "MaxSpeed" }, differences);

            Ui.Answer = form => form is DataSetupCompareDialog && Ok(form);
            // Applying through the compare dialog, confirmed with OK, writes 12.5 into the
            // device's setup.
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetupReference>(speed), "tsmApplyPartialDataSetup"));
            Assert.Equal(12.5, Value(device.DataSetup, "MaxSpeed"));

            // Delete on the reference node unlinks the partial setup from the device without
            // removing it from FW1.
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetupReference>(speed), "mnuDelete"));
            Assert.Empty(Ui.Run(() => device.PartialSetups.ToArray()));
            Assert.Contains(speed, Ui.Run(() => fw1.PartialSetups.ToArray()));
            // Right-clicked after the unlink, the partial setup's menu opens with no error shown
            int dialogs = Ui.Dialogs.Count;
            Assert.False(Ui.Run(() => MenuShows(Node<TreeNodePartialDataSetup>(speed), "tsmApplyPartialDataSetup")));
            Assert.Empty(Ui.Dialogs.Skip(dialogs));

            // Dropped on a complete setup, the partial setup's values go into it through the merge dialog
            Ui.Answer = form => form is DataSetupCompareDialog && Ok(form);
            // Dropped on the default complete setup the effect is Copy, not Link as on a device,
            // and the merge puts 12.5 into it.
            Assert.Equal(DragDropEffects.Copy, Ui.Run(() => Drag(Node<TreeNodePartialDataSetup>(speed), Node<TreeNodeFullDataSetup>(fw1.DefaultDataSetup))));
            Assert.Equal(12.5, Value(fw1.DefaultDataSetup, "MaxSpeed"));
        }
        [Fact]
        public void PartialSetupTakesPastedItemsAndValuesCopiedFromAnother()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            FullDataSetup tuned = Tuned(fw1);
            Ui.Answer = Take("Speed", "MaxSpeed");
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmCreatePartialSetup"));
            Ui.Answer = Take("Curve", "Curve");
            // A second partial setup, Curve, takes only Curve from the default setup.
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(fw1.DefaultDataSetup), "tsmCreatePartialSetup"));
            PartialDataSetup speed = Ui.Run(() => fw1.PartialSetups.Find(p => p.Name == "Speed"));
            PartialDataSetup curve = Ui.Run(() => fw1.PartialSetups.Find(p => p.Name == "Curve"));

            // A setup item on the clipboard is pasted into a partial setup
            Ui.Run(delegate
            {
                // The item goes to the clipboard through the shared copy list, which is then
                // cleared.
                Common.Framework.ClipboardData.CurrentCopyData.Add(tuned.Find("MaxSpeed"));
                Common.Framework.ClipboardData.CurrentCopyData.SetToClipboard();
                Common.Framework.ClipboardData.CurrentCopyData.Clear();
            });
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetup>(curve), "mnuPaste"));
            // Pasting onto the Curve partial setup adds MaxSpeed with Tuned's 12.5.
            Assert.Equal(12.5, Value(curve, "MaxSpeed"));

            // Copied to another partial setup, the values of the labels both hold go over
            Ui.Run(() => ((DataSetupItemDouble)speed.Find("MaxSpeed")).Value = 30);
            // With Speed's MaxSpeed at 30, copying Speed to Curve goes through a target dialog
            // picking Curve and a compare dialog confirmed with OK; Curve gets 30 and keeps
            // exactly its two items.
            Ui.Answer = form => Target<TreeNodePartialDataSetup>(form, curve) || (form is DataSetupCompareDialog && Ok(form));
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetup>(speed), "tsmPartialSetupCopy"));
            Assert.Equal(30, Value(curve, "MaxSpeed"));
            Assert.Equal(new[] { "Curve", "MaxSpeed" }, Ui.Run(() => curve.Items.Select(i => i.Name).OrderBy(n => n).ToArray()));
        }
        [Fact]
        public void CharacteristicValuesAreCheckedQuantisedLoggedAndUndone()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            FullDataSetup setup = Ui.Run(() => device.DataSetup);
            DataSetupItemDouble speed = Ui.Run(() => (DataSetupItemDouble)setup.Find("MaxSpeed"));
            DataSetupItemArray curve = Ui.Run(() => (DataSetupItemArray)setup.Find("Curve"));
            DataSetupItemAscii serial = Ui.Run(() => (DataSetupItemAscii)setup.Find("Ident_Serial"));
            Common.Framework.CommandStack.CommandStack undo = Ui.Run(() => Ui.Window.Document.CommandStack);
            // The device's history length is taken now so only the entries of this test's changes
            // are read at the end.
            int history = Ui.Run(() => device.Items.Count);

            // Scalars: quantised to the 0.1 km/h steps of the conversion, refused beyond the limits
            Ui.Run(() => speed.Value = 12.34);
            // 12.34 comes back as 12.3 (compared to six decimals), and 250 set afterwards is
            // refused, leaving 12.3.
            Assert.Equal(12.3, Value(setup, "MaxSpeed"), 6);
            Ui.Run(() => speed.Value = 250);
            Assert.Equal(12.3, Value(setup, "MaxSpeed"), 6);
            // Setting 5 in the firmware's default setup leaves it at 0.
            Ui.Run(() => ((DataSetupItemDouble)fw1.DefaultDataSetup.Find("MaxSpeed")).Value = 5);
            Assert.Equal(0, Value(fw1.DefaultDataSetup, "MaxSpeed"));

            // Arrays: one element through its text, all of them at once; each undone alone
            Ui.Run(() => curve.SetText(1, "5"));
            // SetText(1, "5") sets element 1; 1001 for element 2 is refused, so the array reads 0,
            // 5, 0, 0.
            Ui.Run(() => curve.SetText(2, "1001"));
            Assert.Equal(new double[] { 0, 5, 0, 0 }, Ui.Run(() => curve.Values.ToArray()));
            Ui.Run(() => curve.Values = new double[] { 1, 2, 3, 4 });
            // Text takes the elements as a semicolon-separated list, 9;8;7;6 giving the four
            // values.
            Ui.Run(() => curve.Text = "9;8;7;6");
            Assert.Equal(new double[] { 9, 8, 7, 6 }, Ui.Run(() => curve.Values.ToArray()));
            // Each Undo(0) takes back one whole-array change: first back to 1, 2, 3, 4, then to 0,
            // 5, 0, 0.
            Ui.Run(() => undo.Undo(0));
            Assert.Equal(new double[] { 1, 2, 3, 4 }, Ui.Run(() => curve.Values.ToArray()));
            Ui.Run(() => undo.Undo(0));
            Assert.Equal(new double[] { 0, 5, 0, 0 }, Ui.Run(() => curve.Values.ToArray()));

            // Text: cut to the eight characters of the characteristic
            Ui.Run(() => serial.Text = "SN-0042-LONG");
            // SN-0042-LONG keeps its first eight characters, SN-0042-; undo returns the empty text
            // it started with.
            Assert.Equal("SN-0042-", Ui.Run(() => serial.Text));
            Ui.Run(() => undo.Undo(0));
            Assert.Equal("", Ui.Run(() => serial.Text));

            // The changes of the device's setup are in its history
            Assert.Equal(new[] { "MaxSpeed", "Curve[2]" }, Ui.Run(() => device.Items.Skip(history)
                .Select(item => item.Tag).OfType<ValueChangedHistoryEntry>().Select(entry => entry.Label).ToArray()));
        }
        [Fact]
        public void UserDefinedLabelsJoinTheDataElementListAndTheSetups()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(device), "tsmDeviceInstanceActivate"));
            // The plug-in's data element list is read by reflection from the non-public field
            // mDataElementList of MainWindowPlugin.
            DataElementList list = Ui.Run(() => (DataElementList)typeof(MainWindowPlugin)
                .GetField("mDataElementList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MATPlugin.PlugIn));
            ListView view = Ui.Run(() => list.Controls.Find("mListView", true).OfType<ListView>().First());
            ToolStrip tools = Ui.Run(() => list.Controls.Find("toolStrip1", true).OfType<ToolStrip>().First());
            Func<string[]> shown = () => Ui.Run(() => view.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray());
            // all is true once the view shows every data element and at least one; the list fills
            // after activation, so the test waits for it.
            Func<bool> all = () => view.Items.Count > 0 && view.Items.Count == list.DataElements.Count;
            Ui.WaitFor(all);
            Assert.Contains("MaxSpeed", shown());

            // The filter keeps the labels whose name or description holds the text
            Assert.True(Ui.Run(() => tools.Items["mFilterText"].Width) > 0);
            // The filter text HOT leaves one row, Temperature; the empty filter brings back every
            // element.
            Ui.Run(() => tools.Items["mFilterText"].Text = "HOT");
            Ui.WaitFor(() => view.Items.Count == 1);
            Assert.Equal(new[] { "Temperature" }, shown());
            Ui.Run(() => tools.Items["mFilterText"].Text = "");
            Ui.WaitFor(all);
            // Renamed, the device's labels come again one at a time
            Ui.Run(() => Rename(Node<TreeNodeDeviceInstance>(device), "Rig A"));
            // After the rename the test waits again until every element is shown.
            Ui.WaitFor(all);

            // Labels of the user's own (behind the licence check of their buttons)
            ToolStripDropDownItem add = Ui.Run(() => (ToolStripDropDownItem)tools.Items["AddLabelButton"]);
            // The two Add entries create a characteristic and a measurement label on FW1, named
            // CHARACTERISTIC #1 and measurement #1; each appears exactly once in the list.
            Ui.Run(() => add.DropDownItems["mnuAddCharacteristicValue"].PerformClick());
            Ui.Run(() => add.DropDownItems["mnuAddMeasurementValue"].PerformClick());
            Assert.Equal(new[] { "CHARACTERISTIC #1", "measurement #1" }, Ui.Run(() => fw1.UserDefinedLabels.Select(l => l.Name).ToArray()));
            Assert.Single(shown(), "CHARACTERISTIC #1");
            Assert.Single(shown(), "measurement #1");

            UserDefinedLabel label = Ui.Run(() => fw1.UserDefinedLabels[0]);
            // With Offset 10 and Factor 0.5 on the label, 20.3 set on the device's item reads back
            // as 20.5.
            Ui.Run(delegate { label.Offset = 10; label.Factor = 0.5; });
            DataSetupItemDouble item = Ui.Run(() => (DataSetupItemDouble)device.DataSetup.Find("CHARACTERISTIC #1"));
            Ui.Run(() => item.Value = 20.3);
            Assert.Equal(20.5, Value(device.DataSetup, "CHARACTERISTIC #1"));
            // A trailing h marks hexadecimal, so 20090h gives 0x20090; text that is no number sets
            // the address to 0.
            Ui.Run(() => label.AddressAsHex = "20090h");
            Assert.Equal(0x20090, Ui.Run(() => label.Address));
            Ui.Run(() => label.AddressAsHex = "<Invalid>");
            Assert.Equal(0, Ui.Run(() => label.Address));

            Ui.Run(delegate
            {
                // The list is shown in the licensed layout only; selecting needs its window
                GC.KeepAlive(view.Handle);
                // The click handler of the remove button is called by reflection with the button
                // as sender, after CHARACTERISTIC #1 alone is selected.
                view.SelectedItems.Clear();
                view.Items.Cast<ListViewItem>().First(i => i.Text == "CHARACTERISTIC #1").Selected = true;
                typeof(DataElementList).GetMethod("RemoveLabelButton_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(list, new object[] { tools.Items["RemoveLabelButton"], EventArgs.Empty });
            });
            // The label is gone from FW1, from the device's setup and from the list; the
            // measurement label stays.
            Assert.Equal(new[] { "measurement #1" }, Ui.Run(() => fw1.UserDefinedLabels.Select(l => l.Name).ToArray()));
            Assert.Null(Ui.Run(() => device.DataSetup.Find("CHARACTERISTIC #1")));
            Assert.DoesNotContain("CHARACTERISTIC #1", shown());
        }
        [Fact]
        public void HistoryShowsTheDeviceEntriesAndLogsThemToTheChosenFolder()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            DeviceInstance device = Ui.Run(() => fw1.CreateDeviceInstance("Dev", fw1.DefaultDataSetup));
            Ui.Run(() => Menu(Node<TreeNodeDeviceInstance>(device), "tsmDeviceInstanceActivate"));
            // The history window is read by reflection from the non-public field
            // mHistoryDockControl.
            HistoryDockControl history = Ui.Run(() => (HistoryDockControl)typeof(MainWindowPlugin)
                .GetField("mHistoryDockControl", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(MATPlugin.PlugIn));
            ListView entries = Ui.Run(() => history.Controls.Find("hvwMessages", true).OfType<ListView>().First());
            ToolStrip tools = Ui.Run(() => history.Controls.Find("toolStrip1", true).OfType<ToolStrip>().First());
            // The caption ends with " - Dev" once the history follows the activated device.
            Ui.WaitFor(() => history.Caption.EndsWith(" - Dev"));

            Ui.Run(() => ((DataSetupItemDouble)device.DataSetup.Find("MaxSpeed")).Value = 20);
            // A change of MaxSpeed shows up as the last history row, tagged with a
            // ValueChangedHistoryEntry for MaxSpeed.
            Assert.Equal("MaxSpeed", Ui.Run(() => ((ValueChangedHistoryEntry)entries.Items.Cast<ListViewItem>().Last().Tag).Label));

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string opened = Path.Combine(folder, "opened");
            string opener = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(opener);
            // The script named xdg-open writes its first argument into the file opened inside the
            // log folder; chmod makes it executable, and once it is first on PATH the path the
            // program hands it can be read from that file.
            System.IO.File.WriteAllText(Path.Combine(opener, "xdg-open"), "#!/bin/sh\necho \"$1\" > '" + opened + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(opener, "xdg-open")).WaitForExit();
            // PATH is saved so it can be put back in finally.
            string path = Environment.GetEnvironmentVariable("PATH");
            try
            {
                // The folder dialog is answered with the folder, not yet created, which becomes
                // the LogFolder setting.
                Ui.Answer = form => Folder(form, folder);
                Ui.Run(() => tools.Items["ChoseLocationBtn"].PerformClick());
                Assert.Equal(folder, App.Properties.Settings.Current.LogFolder);

                // Logged only once logging is started; then the log file is handed to the desktop
                int dialogs = Ui.Dialogs.Count;
                // Before logging starts, opening the log brings a message box, answered with
                // Confirm.
                Ui.Answer = Confirm;
                Ui.Run(() => tools.Items["openLogBtn"].PerformClick());
                Assert.Contains(Ui.Dialogs.Skip(dialogs), d => d.StartsWith("MessageBoxForm"));
                // Start/stop logging is a check button; once it is on, a change of MaxSpeed is
                // written to Dev.txt, named after the device, in the log folder.
                Ui.Run(() => tools.Items["startStopLoggingBtn"].PerformClick());
                Assert.True(Ui.Run(() => ((ToolStripButton)tools.Items["startStopLoggingBtn"]).Checked));
                Ui.Run(() => ((DataSetupItemDouble)device.DataSetup.Find("MaxSpeed")).Value = 30);
                string log = Path.Combine(folder, "Dev.txt");
                Assert.Contains("MaxSpeed", System.IO.File.ReadAllText(log));

                // With the script first on PATH, opening the log runs it, and the test waits until
                // the log's path appears in the opened file.
                Environment.SetEnvironmentVariable("PATH", opener + ":" + path);
                Ui.Run(() => tools.Items["openLogBtn"].PerformClick());
                Ui.WaitFor(() => System.IO.File.Exists(opened) && System.IO.File.ReadAllText(opened).Trim() == log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                // Logging is a static switch shared by all tests, turned off in finally along with
                // restoring PATH.
                HistoryEntry.IsLoggingEnabled = false;
            }
        }
        [Fact]
        public void ExportedSetupsAndRecordingSetupsComeBackThroughImport()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            FullDataSetup tuned = Tuned(fw1);
            Ui.Answer = Take("Speed", "MaxSpeed");
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "tsmCreatePartialSetup"));
            PartialDataSetup speed = Ui.Run(() => fw1.PartialSetups.Single());
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            // Export is given names without an extension, and the files appear as .matcex for the
            // complete setup and .matpex for the partial one.
            Ui.Answer = form => File(form, Path.Combine(folder, "tuned"));
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "mnuExport"));
            Ui.Answer = form => File(form, Path.Combine(folder, "speed"));
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetup>(speed), "mnuExport"));
            Assert.True(System.IO.File.Exists(Path.Combine(folder, "tuned.matcex")));
            Assert.True(System.IO.File.Exists(Path.Combine(folder, "speed.matpex")));

            // Imported into the firmware's folders under new names
            Ui.Answer = form => File(form, Path.Combine(folder, "tuned.matcex")) || Name(form, "Imported");
            // Import into FW1's complete setup folder reads tuned.matcex and takes the name
            // Imported from the name dialog; the values come with it.
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetupFolder>(fw1), "mnuImport"));
            FullDataSetup imported = Ui.Run(() => fw1.FullSetups.Find(s => s.Name == "Imported"));
            Assert.Equal(12.5, Value(imported, "MaxSpeed"));
            int dialogs = Ui.Dialogs.Count;
            Ui.Answer = form => File(form, Path.Combine(folder, "speed.matpex")) || Name(form, "Speed 2") || (form is CreatePartialSetupDialog && Ok(form));
            Ui.Run(() => Menu(Node<TreeNodePartialDataSetup>(speed), "mnuImport"));
            // The first record after the mark is left out; the next two must be the partial setup
            // dialog and then the name dialog.
            Assert.Equal(new[] { "CreatePartialSetupDialog", "NameChangeDialog" }, Ui.Dialogs.Skip(dialogs + 1).Select(d => d.Split(':')[0]).ToArray());
            PartialDataSetup speed2 = Ui.Run(() => fw1.PartialSetups.Find(s => s.Name == "Speed 2"));
            Assert.Equal(12.5, Value(speed2, "MaxSpeed"));
            // Undo(0) takes the imported partial setup away again.
            Ui.Run(() => Ui.Window.Document.CommandStack.Undo(0));
            Assert.Null(Ui.Run(() => fw1.PartialSetups.Find(s => s.Name == "Speed 2")));

            // A recording setup of the measurements, the same way
            Project project = Ui.Run(() => deviceClass.Project);
            RecordingSetup recording = Ui.Run(delegate
            {
                // The recording setup Drive is put straight into the project's folder, not through
                // a command.
                RecordingSetup setup = new RecordingSetup() { Text = "Drive" };
                project.RecordingSetupFolder.Items.Add(setup);
                return setup;
            });
            Ui.Answer = form => File(form, Path.Combine(folder, "drive"));
            // DoCommandOn runs the Export and Import commands on the recording setup: export
            // writes drive.matrs, the setup is then renamed Old, and the import adds a second
            // setup named Drive from the file.
            Ui.Run(() => Ui.Window.DoCommandOn("Export", recording, null));
            Ui.Run(() => recording.Text = "Old");
            Ui.Answer = form => File(form, Path.Combine(folder, "drive.matrs"));
            Ui.Run(() => Ui.Window.DoCommandOn("Import", recording, null));
            Assert.Equal(new[] { "Drive", "Old" }, Ui.Run(() => project.RecordingSetupFolder.Items.Select(r => r.Text).OrderBy(n => n).ToArray()));
        }

        [Fact]
        public void ExplorerRenamesAndDeletesAreUndone()
        {
            DeviceClass deviceClass = NewProject("FW1");
            Firmware fw1 = Firmware(deviceClass, "FW1");
            FullDataSetup tuned = Tuned(fw1);
            Common.Framework.CommandStack.CommandStack undo = Ui.Run(() => Ui.Window.Document.CommandStack);

            int dialogs = Ui.Dialogs.Count;
            Ui.Answer = Confirm;
            // Renaming Tuned to the default setup's name brings one message box, answered with
            // Confirm; Race is then accepted, and one Undo(0) gives back Tuned.
            Ui.Run(() => Rename(Node<TreeNodeFullDataSetup>(tuned), "Default Setup"));
            Assert.Equal(1, Ui.Dialogs.Count - dialogs);
            Ui.Run(() => Rename(Node<TreeNodeFullDataSetup>(tuned), "Race"));
            Assert.Equal("Race", Ui.Run(() => tuned.Name));
            Ui.Run(() => undo.Undo(0));
            Assert.Equal("Tuned", Ui.Run(() => tuned.Name));

            // The default setup is kept; another setup goes after a question, and comes back
            dialogs = Ui.Dialogs.Count;
            // Deleting the default setup asks nothing and removes nothing; deleting Tuned asks
            // once, and Undo(0) brings it back with its value and its node.
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(fw1.DefaultDataSetup), "mnuDelete"));
            Assert.Equal(2, Ui.Run(() => fw1.FullSetups.Count));
            Assert.Equal(dialogs, Ui.Dialogs.Count);
            Ui.Run(() => Menu(Node<TreeNodeFullDataSetup>(tuned), "mnuDelete"));
            Assert.Equal(1, Ui.Dialogs.Count - dialogs);
            Assert.Equal(new[] { "Default Setup" }, Ui.Run(() => fw1.FullSetups.Select(s => s.Name).ToArray()));
            Ui.Run(() => undo.Undo(0));
            Assert.Equal(new[] { "Default Setup", "Tuned" }, Ui.Run(() => fw1.FullSetups.Select(s => s.Name).ToArray()));
            Assert.Equal(12.5, Value(tuned, "MaxSpeed"));
            Assert.NotNull(Ui.Run(() => Node<TreeNodeFullDataSetup>(tuned)));

            // So does the firmware, with its setups
            Ui.Run(() => Menu(Node<TreeNodeFirmware>(fw1), "mnuDelete"));
            // Deleting FW1 empties the device class; Undo(0) brings back the same Firmware object
            // and the node of its setup Tuned.
            Assert.Empty(Ui.Run(() => deviceClass.FirmwareList.ToArray()));
            Ui.Run(() => undo.Undo(0));
            Assert.Same(fw1, Ui.Run(() => deviceClass.FirmwareList.Single()));
            Assert.NotNull(Ui.Run(() => Node<TreeNodeFullDataSetup>(tuned)));
        }
    }
}
