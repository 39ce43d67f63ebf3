/*
 * Drives the device jobs end to end. Each test builds a project with the test firmware and plugs a
 * simulated unit through DeviceHelpers. It then clicks Information window toolbar items and checks
 * both the program's data setup and the unit's memory, read back through the connection. Scaled
 * values are stored as 16-bit little-endian raw numbers in tenths, so 10.0 is raw 100, bytes {100,
 * 0}; MaxSpeed is read at 0x20010 on the work page and at 0x30010 on the reference page. Curve
 * elements are stored unscaled. Tests wait with Ui.WaitFor, or with fixed sleeps longer than two
 * detector cycles when success means nothing happens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MAT.Data;
using MAT.Document;
using Xunit;

namespace MAT.Tests
{
    /// <summary>
    /// The device jobs of the Information window against the simulated control unit of tests/data/unit.hex:
    /// code of an older firmware, MaxSpeed 100 (10.0 km/h), Curve 5..8, serial SN4711, EngineSpeed 3000,
    /// and a reference page at 0x30000 with MaxSpeed 120 and Curve 9..12.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Switches the unit off and raises a device change after each test, so no unit stays
        /// plugged into the next one.
        /// </summary>
        public void Dispose()
        {
            DeviceHelpers.Unplug();
        }

        [Fact]
        public void PluggedUnitIsIdentifiedFromItsLabelsAndAttachedToANewDeviceInstance()
        {
            // Attach waits until a device instance has a connection, then returns that instance's
            // provider.
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            Ui.Run(delegate
            {
                DeviceInstance unit = provider.DeviceInstance;
                // the whole serial comes from the unit, not only its first character
                Assert.Equal("TestClass #SN4711", unit.Name);
                // Serial and firmware ident come from labels read out of the unit's memory, and
                // the name joins the device class, "#" and the serial.
                Assert.Equal("SN4711", unit.SerialNo);
                Assert.Equal("FW1.0", unit.FirmwareIdent);
                Assert.True(unit.FirmwareOk);
                // Attached but not yet online, the provider reports Available, and the online
                // toggle is enabled.
                Assert.Equal(eConnectionStatus.Available, provider.ConnectionStatus);
                Assert.True(DeviceHelpers.Item("btnToggleOnline").Enabled);
            });
        }

        [Fact]
        public void UnitOfAnotherModelIsNotAttached()
        {
            // a unit with another EPK, and an identification label that the A2L lacks, which fails as
            // an unreadable one does
            string image = Path.Combine(Path.GetTempPath(), "mat-ecu-" + Guid.NewGuid().ToString("N") + ".hex");
            // Works on a copy, so tests/data/unit.hex itself stays as it is.
            File.WriteAllText(image, File.ReadAllText(TestData.Path("unit.hex")).Replace("2D3100000000000045", "2D3200000000000044"));
            string a2l = Path.Combine(Path.GetTempPath(), "mat-a2l-" + Guid.NewGuid().ToString("N") + ".a2l");
            // The A2L copy lists a second identification label, Ident_Missing, beside
            // Ident_ControlUnit.
            File.WriteAllText(a2l, File.ReadAllText(TestData.Path("ecu.a2l")).Replace("\"Ident_ControlUnit\"", "\"Ident_ControlUnit, Ident_Missing\""));
            // First pass: the changed image with the normal firmware. Second pass: the unchanged
            // image with the changed A2L added to the firmware file.
            foreach (string unitA2l in new[] { null, a2l })
            {
                TestRepository.Make(new[] { "FW1" }, unitA2l == null ? null : (Action<ICSharpCode.SharpZipLib.Zip.ZipFile>)(zip => zip.Add(unitA2l, "ecu.a2l")));
                Project project = Ui.NewDocument();
                TestRepository.AddToProject(project);
                DeviceHelpers.Plug(unitA2l == null ? image : "unit.hex");
                // More than two detector cycles, giving the program time to try to identify the
                // unit; WaitFor cannot be used because success is the absence of a device
                // instance.
                System.Threading.Thread.Sleep(4500);
                Assert.Empty(Ui.Run(() => project.DeviceInstances.ToArray()));
            }
        }

        [Fact]
        public void UnitPluggedBeforeTheProjectOpensIsAttachedAsItOpens()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            // renamed before saving: its workbook's data source follows the name
            Ui.Run(() => provider.DeviceInstance.Name = "Rig A");
            string file = Path.Combine(Path.GetTempPath(), "unit-" + Guid.NewGuid().ToString("N") + ".matdoc");
            Ui.Run(() => Ui.Window.Document.SaveAs(file));
            // opened while the document before holds the unit, then as in a program just started:
            // an empty project, the unit plugged and found by no firmware
            OpenWithTheUnit(file);
            Ui.NewDocument();
            // Plug copies a fresh image and raises a device change before the saved document is
            // opened.
            DeviceHelpers.Plug("unit.hex");
            OpenWithTheUnit(file);
        }

        static void OpenWithTheUnit(string file)
        {
            // as File > Open calls it; the document before is not saved
            Ui.Answer = form => { form.DialogResult = System.Windows.Forms.DialogResult.No; return true; };
            try
            {
                // OpenDocument returns true when the file was opened.
                Assert.True(Ui.Run(() => Ui.Window.OpenDocument(file)));
            }
            finally
            {
                // Cleared in finally so a failed open does not leave every later dialog answered
                // No.
                Ui.Answer = null;
            }
            DeviceInstance unit = Ui.Run(() => ((Project)Ui.Window.Document.GetSection(typeof(Project))).DeviceInstances.Single());
            // Waits until the plugin's current device instance is the reopened one and its
            // provider holds a live connection.
            Ui.WaitFor(() => MATProject.MATPlugin.CurrentDeviceInstance == unit && unit.DataProvider is MATDataProvider
                && ((MATDataProvider)unit.DataProvider).Connection != null);
            Assert.Equal("FW1.0", Ui.Run(() => unit.FirmwareIdent));
            // The workbook saved with the document uses the very provider of the reopened, renamed
            // instance.
            Assert.Same(unit.DataProvider, Ui.Run(() => ((Workbook)DesktopSection.Instance.Workbooks.Single()).DataProviders.Single().IDataProvider));
            // Raw 100 at 0x20010 is MaxSpeed 10.0, which attaching did not change.
            Assert.Equal(new byte[] { 100, 0 }, DeviceHelpers.Memory((MATDataProvider)unit.DataProvider, 0x20010, 2));
        }

        [Fact]
        public void UndoBringsBackTheClosedWorkbookThatHeldTheUnit()
        {
            DeviceHelpers.Attach("unit.hex");
            DesktopSection desktop = Ui.Run(() => (DesktopSection)Ui.Window.Document.GetSection(typeof(DesktopSection)));
            Workbook workbook = Ui.Run(() => (Workbook)desktop.Workbooks.Single());
            // Round 0 closes the only workbook; round 1 first adds a new one, so the unit has
            // another workbook to move to.
            for (int round = 0; round < 2; round++)
            {
                // the second time beside a new workbook, which the unit moves to
                if (round == 1)
                    Ui.Run(() => GaugeHelpers.MenuItem(Ui.Window.MainMenuStrip.Items, "mnuNewWorkbook").PerformClick());
                // Closes the workbook's tab the way the user would, removing the workbook from the
                // desktop.
                Ui.Run(() => ((MAT.GuiLayer.WorkbookControl)Common.Framework.Document.VisualizerStore.Get(workbook)).TabbedDocument.Close());
                // time for the detector, every 2 s, to identify the unit that the workbook held
                System.Threading.Thread.Sleep(4500);
                // mnuUndo must restore the same Workbook object to the desktop.
                Ui.Run(() => GaugeHelpers.MenuItem(Ui.Window.MainMenuStrip.Items, "mnuUndo").PerformClick());
                Assert.Contains(workbook, Ui.Run(() => desktop.Workbooks.Cast<Workbook>().ToArray()));
            }
        }

        [Fact]
        public void UndoAfterTheUnitIsFirstAttachedUndoesTheUsersChangeAndKeepsItsDevice()
        {
            TestRepository.Make(new[] { "FW1" });
            Project project = Ui.NewDocument();
            TestRepository.AddToProject(project);
            // The first worksheet of the first workbook, renamed below before any unit is plugged.
            Worksheet sheet = Ui.Run(() => (Worksheet)((Workbook)DesktopSection.Instance.Workbooks[0]).Worksheets[0]);
            Ui.Run(() => sheet.Text = "Sheet B");
            DeviceHelpers.Plug("unit.hex");
            Ui.WaitFor(() => project.DeviceInstances.Any(unit => DeviceHelpers.Connection(unit) != null));
            // One undo reverts the rename, which shows that attaching the unit added no undo step
            // on top of it.
            Ui.Run(() => GaugeHelpers.MenuItem(Ui.Window.MainMenuStrip.Items, "mnuUndo").PerformClick());
            Assert.Equal("Worksheet 1", Ui.Run(() => sheet.Text));
            // The device instance outlived the undo and can still go online.
            MATDataProvider provider = Ui.Run(() => (MATDataProvider)project.DeviceInstances.Single().DataProvider);
            DeviceHelpers.Click("btnToggleOnline");
            Assert.Equal(eConnectionStatus.Online, Ui.Run(() => provider.ConnectionStatus));

            // offline, every step undone down to the adding of the firmware, which leaves the device: the unit,
            // silent and answering again, finds no firmware in the project and makes no second device
            DeviceHelpers.Click("btnToggleOnline");
            // Undoes step by step until the command stack is empty.
            Ui.Run(delegate { while (Ui.Window.Document.CommandStack.CanUndo) Ui.Window.Document.CommandStack.Undo(0); });
            DeviceHelpers.SwitchOff();
            // Switched off, the unit stops answering and the connection must drop within 10 s.
            Ui.WaitFor(() => provider.Connection == null, 10000);
            DeviceHelpers.SwitchOn();
            System.Threading.Thread.Sleep(4500);
            // Exactly one instance: the returning unit was not made into a second device.
            Assert.Single(Ui.Run(() => project.DeviceInstances.ToArray()));
        }

        [Fact]
        public void SilentUnitGivesNoDataIsReportedLostAndIsAttachedAgainWhenItAnswers()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            DeviceHelpers.Click("btnToggleOnline");
            DeviceHelpers.SwitchOff();
            // the unit's commands time out: the last reply the USB device holds is no answer
            DeviceHelpers.Click("btnUpload");
            // MaxSpeed keeps the 10.0 taken when going online, because the timed-out upload
            // changed nothing.
            Assert.Equal(10.0, Ui.Run(() => DeviceHelpers.Scalar(provider, "MaxSpeed").Value));
            Ui.WaitFor(() => provider.Connection == null, 10000);
            // The loss is written to the program's message log with the strConnectionLost text.
            Assert.Contains(App.Properties.Resources.strConnectionLost, DeviceHelpers.Messages());
            Assert.False(Ui.Run(() => DeviceHelpers.Item("btnToggleOnline").Enabled));
            // lost while online, it is offline; answering again, it is attached and goes online when asked
            Assert.Equal(eConnectionStatus.Offline, Ui.Run(() => provider.ConnectionStatus));
            DeviceHelpers.SwitchOn();
            // Once the unit answers again, the same provider gets a connection back and reports
            // Available.
            Ui.WaitFor(() => provider.Connection != null, 10000);
            Assert.Equal(eConnectionStatus.Available, Ui.Run(() => provider.ConnectionStatus));
            DeviceHelpers.Click("btnToggleOnline");
            Assert.Equal(eConnectionStatus.Online, Ui.Run(() => provider.ConnectionStatus));
            // Memory reads work again, and MaxSpeed is still raw 100.
            Assert.Equal(new byte[] { 100, 0 }, DeviceHelpers.Memory(provider, 0x20010, 2));
        }

        [Fact]
        public void OnlineTakesTheUnitsSetupAndMeasuresItCyclically()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            List<double> speeds = new List<double>();
            Ui.Run(delegate
            {
                // as a gauge shows it
                MATMeasurementDouble speed = (MATMeasurementDouble)provider.DataElements["EngineSpeed"];
                // Records each value the cyclic measurement delivers.
                speed.ValueChanged += delegate { speeds.Add(speed.Value); };
            });
            DeviceHelpers.Click("btnToggleOnline");
            // The compare dialog was shown; DeviceHelpers.Click answered it with OK.
            Assert.Contains(Ui.Dialogs, dialog => dialog.StartsWith("DataSetupCompareDialog"));
            Assert.Equal(eConnectionStatus.Online, Ui.Run(() => provider.ConnectionStatus));
            Assert.Equal(10.0, Ui.Run(() => DeviceHelpers.Scalar(provider, "MaxSpeed").Value));
            // EngineSpeed's raw 3000 reads as 300.0.
            Ui.WaitFor(() => speeds.Contains(300.0));
            // Writes raw 0x0FA0 = 4000, low byte first, at 0x20080; a later cycle must then report
            // 400.0.
            Ui.Run(() => provider.Connection.Download(0x20080, new byte[] { 0xA0, 0x0F }));
            Ui.WaitFor(() => speeds.Contains(400.0));
            DeviceHelpers.Click("btnToggleOnline");
            // Going offline returns to Available, not Offline, because the unit still answers.
            Assert.Equal(eConnectionStatus.Available, Ui.Run(() => provider.ConnectionStatus));
        }

        [Fact]
        public void UploadReadsTheSetupAndDownloadWritesIt()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            DeviceHelpers.Click("btnUpload");
            // Upload fills the data setup from the unit: MaxSpeed 10.0 and Curve 5..8.
            Assert.Equal(10.0, Ui.Run(() => DeviceHelpers.Scalar(provider, "MaxSpeed").Value));
            Assert.Equal(new double[] { 5, 6, 7, 8 }, Ui.Run(() => DeviceHelpers.Array(provider, "Curve").Values));
            Ui.Run(() => DeviceHelpers.Scalar(provider, "MaxSpeed").Value = 15.0);
            DeviceHelpers.Click("btnDownload");
            // 15.0 is downloaded as raw 150.
            Assert.Equal(new byte[] { 150, 0 }, DeviceHelpers.Memory(provider, 0x20010, 2));
        }

        [Fact]
        public void ValuesEditedOnlineAreWrittenToTheUnit()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            DeviceHelpers.Click("btnToggleOnline");
            Ui.Run(delegate
            {
                DeviceHelpers.Scalar(provider, "MaxSpeed").Value = 17.5;
                // Curve elements are written unscaled, two bytes each and low byte first, so 70 at
                // index 2 gives the third pair {70, 0}.
                DeviceHelpers.Array(provider, "Curve").Values = new double[] { 5, 6, 70, 8 };
            });
            Assert.Equal(new byte[] { 175, 0 }, DeviceHelpers.Memory(provider, 0x20010, 2));
            Assert.Equal(new byte[] { 5, 0, 6, 0, 70, 0, 8, 0 }, DeviceHelpers.Memory(provider, 0x20020, 8));
        }

        [Fact]
        public void PagesAreCopiedBetweenReferenceAndWorkPage()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            DeviceHelpers.Click("mnuReferenceToWorkPage");
            // Copying the reference page to the work page brings the reference MaxSpeed, raw 120,
            // which reads as 12.0 in both the setup and the work page.
            Assert.Equal(12.0, Ui.Run(() => DeviceHelpers.Scalar(provider, "MaxSpeed").Value));
            Assert.Equal(new byte[] { 120, 0 }, DeviceHelpers.Memory(provider, 0x20010, 2));
            Ui.Run(() => DeviceHelpers.Scalar(provider, "MaxSpeed").Value = 14.0);
            DeviceHelpers.Click("mnuWorkToReferencePage");
            // 14.0 reaches the reference page as raw 140 at 0x30010.
            Assert.Equal(new byte[] { 140, 0 }, DeviceHelpers.Memory(provider, 0x30010, 2));
        }

        [Fact]
        public void ProgrammingWritesTheFirmwaresCodeIntoTheUnit()
        {
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            // The firmware must hold exactly one code page.
            byte[] code = Ui.Run(() => provider.DeviceInstance.Firmware.FirmwareCodePages.Single().Data);
            // a page of 0x90 bytes: one block of 128 and one of 16
            Assert.Equal(0x90, code.Length);
            // Before programming, the unit holds other code at 0x10000.
            Assert.NotEqual(code, DeviceHelpers.Memory(provider, 0x10000, code.Length));
            int dialogs = Ui.Dialogs.Count;
            DeviceHelpers.Click("mnuProgramFirmware");
            // No dialog ending with the programming caption appears among those the click opened.
            Assert.DoesNotContain(Ui.Dialogs.Skip(dialogs), dialog => dialog.EndsWith(App.Properties.Resources.msgProgramCaption));
            Assert.Equal(code, DeviceHelpers.Memory(provider, 0x10000, code.Length));
        }

        [Fact]
        public void ProgrammingAUnitWithTooLittleFlashReportsTheFailure()
        {
            // unit-small.hex: the unit's flash ends at 0x10080, before the firmware's code does
            MATDataProvider provider = DeviceHelpers.Attach("unit-small.hex");
            // Counted before the click so only new dialogs are checked.
            int dialogs = Ui.Dialogs.Count;
            DeviceHelpers.Click("mnuProgramFirmware");
            // Here a dialog ending with msgProgramCaption must appear among those the click
            // opened.
            Assert.Contains(Ui.Dialogs.Skip(dialogs), dialog => dialog.EndsWith(App.Properties.Resources.msgProgramCaption));
        }
    }
}
