/*
 * Tests that drive recording the way a user does. Each test takes the simulated unit online with
 * Online, builds a recording setup on the measurement worksheet, and starts and stops recording
 * from the Measurements window or through the COM Application. It then reads the written file back
 * with RecordingFile.Read and compares its records with the unit's memory bytes. All steps share
 * the one main window from Ui, so UI work goes through Ui.Run on its thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Common.A2L;
using MAT.Data;
using MAT.Document;
using MAT.GuiLayer;
using MAT.Recording;
using Xunit;
using static MAT.Tests.RecordingHelpers;

namespace MAT.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test and disposes it afterwards, so Dispose runs after
    /// every test, whether it passes or fails.
    /// </summary>
    public class RecordingTests : IDisposable
    {
        public void Dispose()
        {
            // Unplugs the simulated unit that Online attached, so the next test's Online starts
            // from a detached device.
            DeviceHelpers.Unplug();
        }

        static string NewFolder()
        {
            // A GUID makes the path unique on each call, so files from other tests or runs are
            // never read back; nothing creates the folder here.
            return Path.Combine(Path.GetTempPath(), "mat-recording-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>The labels' bytes in the unit's memory, one after the other, as a record holds them</summary>
        static byte[] MemoryOf(MATDataProvider provider, params string[] labels)
        {
            // For each label in turn, reads its A2L address and its element size on the UI thread,
            // then reads that many bytes from the unit. The results are concatenated in argument
            // order, so labels given in setup order give the bytes of one Block_0 record.
            return labels.SelectMany(name => DeviceHelpers.Memory(provider,
                Ui.Run(() => provider.DeviceInstance.A2LModule.Find<A2LMeasurement>(m => m.Name == name).Address),
                Ui.Run(() => ((MATDataElement)provider.DataElements[name]).Size))).ToArray();
        }

        [Fact]
        public void MeasurementsWindowMakesASetupOfLabelsIntervalsAndFileName()
        {
            MATDataProvider provider = Online();
            Project project = Ui.Run(() => provider.DeviceInstance.DeviceClass.Project);
            string folder = NewFolder();

            // The folder is created before the setup, so the setup lands inside it, and
            // Folders.Single().Items.Single() below finds exactly that setup.
            Ui.Run(() => Click("tsbCreateFolder"));
            Ui.Run(() => Click("tsbAddMeasurement"));
            RecordingSetup setup = Ui.Run(() => project.RecordingSetupFolder.Folders.Single().Items.Single());
            Ui.Run(delegate
            {
                MeasurementWorksheetControl worksheet = Worksheet(setup);
                DataGridView grid = Find<DataGridView>(worksheet, "dgwMeasurementScalarLabels");
                Drop(grid, provider.DataElements["EngineSpeed"], provider.DataElements["Temperature"]);
                // Row 1, column 1 is the second dropped label's interval. EngineSpeed keeps the
                // default 10, as the assertion below expects.
                grid.CurrentCell = grid.Rows[1].Cells[1];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "25";
                grid.EndEdit();

                Find<TextBox>(worksheet, "edlFolder").Text = folder;
                ComboBox fileName = Find<ComboBox>(worksheet, "cmbFileName");
                fileName.Text = "{name} ";
                // The caret is placed at 7, the end of "{name} ". Leaving the box keeps that
                // position, so the double-clicked wildcard is inserted there, which gives "{name}
                // {configname}".
                fileName.Select(7, 0);
                Raise(fileName, "OnLeave", EventArgs.Empty);
                ListBox wildcards = Find<ListBox>(worksheet, "lbWildcards");
                wildcards.SelectedValue = "{configname}";
                Raise(wildcards, "OnDoubleClick", EventArgs.Empty);
            });

            Ui.Run(delegate
            {
                TreeNode folderNode = Tree.Nodes.Cast<TreeNode>().Single();
                Assert.Equal(App.Properties.Resources.strNewRecordingSetupFolder, folderNode.Text);
                Assert.Equal(App.Properties.Resources.strNewMeasurementWorkbook, folderNode.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(new[] { "EngineSpeed 10", "Temperature 25" }, setup.RecordingEntries.Select(e => e.LabelName + " " + e.Interval));
                Assert.Equal(folder, setup.FileFolder);
                Assert.Equal("{name} {configname}", setup.FileTemplate);
                // Expected preview: {name} becomes the device instance name, {configname} becomes
                // the setup's text, and ".bin" is appended.
                Assert.Equal(Path.Combine(folder, provider.DeviceInstance.Name + " " + setup.Text + ".bin"),
                    Find<Label>(Worksheet(setup), "lNamePreview").Text);
                // Removing the entry from the model alone must shrink the grid to one row.
                setup.RecordingEntries.RemoveAt(1);
                Assert.Single(Find<DataGridView>(Worksheet(setup), "dgwMeasurementScalarLabels").Rows);
            });
        }

        [Fact]
        public void RecordingToAFileHoldsTheValuesTheUnitSent()
        {
            MATDataProvider provider = Online();
            string folder = NewFolder();
            MakeSetup(provider, folder, "{name}", "EngineSpeed", "Temperature");
            // The memory bytes before the change; the first record must equal them.
            byte[] before = MemoryOf(provider, "EngineSpeed", "Temperature");
            MATMeasurementDouble speed = Ui.Run(() => (MATMeasurementDouble)provider.DataElements["EngineSpeed"]);
            // Waits for first values so that starting the recording leaves the DAQ lists as they
            // are, instead of producing zero-filled records.
            Show(provider, "EngineSpeed", "Temperature");

            Ui.Run(() => Click("tsmSaveToFile"));
            IRecorder recorder = Ui.Run(() => provider.Recorder);
            Assert.NotNull(recorder);
            bool stoppingShown = false;
            // Captures whether the stopped dialog is visible at the moment the recorder stops, not
            // afterwards.
            recorder.Stopping += delegate { stoppingShown = Application.OpenForms.OfType<RecordingStoppedDialog>().Any(f => f.Visible); };
            // Lets records with the old values accumulate before the download.
            Thread.Sleep(200);
            // EngineSpeed 4000 (400.0 km/h) in the unit's memory
            Ui.Run(() => provider.Connection.Download(0x20080, new byte[] { 0xA0, 0x0F }));
            byte[] after = MemoryOf(provider, "EngineSpeed", "Temperature");
            // Waits until the new value has reached the data element, then sleeps so records with
            // the new value follow.
            Ui.WaitFor(() => speed.Value == 400.0);
            Thread.Sleep(200);
            Ui.Run(() => Click("tsbStopMeasurement"));

            Assert.True(stoppingShown);
            Assert.Null(Ui.Run(() => provider.Recorder));
            // The "{name}" template gives the device instance name plus ".bin".
            RecordingFile file = RecordingFile.Read(Path.Combine(folder, Ui.Run(() => provider.DeviceInstance.Name) + ".bin"));
            Assert.True(file.Closed);
            Assert.Equal(new[] { "Master", "Block_0" }, file.Blocks);
            byte[][] records = file.Data("Block_0").ToArray();
            Assert.Equal(before, records.First());
            Assert.Equal(after, records.Last());
            // the values before the change, then the values after it
            Assert.Equal(records.Length, records.TakeWhile(r => r.SequenceEqual(before)).Count() + records.SkipWhile(r => r.SequenceEqual(before)).Count(r => r.SequenceEqual(after)));
            // The first four bytes of each Master record are read as a uint time. There must be
            // one time per Block_0 record, non-decreasing, with equal neighbours allowed.
            uint[] times = file.Data("Master").Select(record => BitConverter.ToUInt32(record, 0)).ToArray();
            Assert.Equal(records.Length, times.Length);
            Assert.Equal(times.OrderBy(t => t), times);
        }

        [Fact]
        public void RecordingToAConnectionNeedsADataServer()
        {
            MATDataProvider provider = Online();
            RecordingSetup setup = MakeSetup(provider, NewFolder(), "{name}", "EngineSpeed");
            Ui.Run(delegate
            {
                Find<ComboBox>(Worksheet(setup), "cmbServer").Text = "server";
                Find<ComboBox>(Worksheet(setup), "cmbVehicle").Text = "vehicle";
            });
            // The server and vehicle boxes combine into the setup's template as server/vehicle.
            Assert.Equal("server/vehicle", Ui.Run(() => setup.WdsTemplate));

            // With no data server, starting must fail: no recorder remains and the start-failed
            // message names the setup.
            Ui.Run(() => Click("tsmSaveToConnection"));

            Assert.Null(Ui.Run(() => provider.Recorder));
            Assert.Contains(string.Format(App.Properties.Resources.strRecordingStartFailed, setup.Text), DeviceHelpers.Messages());
        }

        [Fact]
        public void ComStartsAndStopsARecording()
        {
            MATDataProvider provider = Online();
            string folder = NewFolder();
            MakeSetup(provider, folder, "com", "Temperature");
            // The COM Application is created on the UI thread, but the start and stop calls below
            // come from the test thread.
            MAT.COM.IApplication application = Ui.Run(() => new MAT.COM.Application());
            MAT.COM.IDeviceInstance device = Ui.Run(() => application.ActiveDeviceInstance);
            MAT.COM.IRecordingSetup setup = Ui.Run(() => ((object[])application.RecordingSetups).Cast<MAT.COM.IRecordingSetup>().Single());

            // A client calls from a thread of its own
            application.StartRecording(device, setup, eConnectionTarget.File);
            // The URL is the file path built from the "com" template.
            Assert.Equal("file://" + Path.Combine(folder, "com.bin"), Ui.Run(() => device.RecordingToUrl));
            Thread.Sleep(300);
            application.StopRecording(device);

            // After stopping, the URL reads as an empty string.
            Assert.Equal("", Ui.Run(() => device.RecordingToUrl));
            RecordingFile file = RecordingFile.Read(Path.Combine(folder, "com.bin"));
            Assert.True(file.Closed);
            Assert.NotEmpty(file.Data("Block_0"));
            // Memory is read after the recording. Every record must match it, as Temperature does
            // not change during the test.
            byte[] memory = MemoryOf(provider, "Temperature");
            Assert.All(file.Data("Block_0"), record => Assert.Equal(memory, record));
        }

        [Fact]
        public void RecordedArraysHoldTheElementsTheUnitSent()
        {
            // Adds a four-element UWORD array at 0x20020 to the A2L module, inserted before its
            // end marker.
            MATDataProvider provider = Online(a2l => a2l.Replace("/end MODULE",
                "/begin MEASUREMENT Points \"\" UWORD CM_Raw 1 0 0 1000 ECU_ADDRESS 0x20020 ARRAY_SIZE 4 /end MEASUREMENT\n/end MODULE"));

            string folder = NewFolder();
            MakeSetup(provider, folder, "rec", "Points", "Temperature");
            Show(provider, "Points", "Temperature");
            Ui.Run(() => Click("tsmSaveToFile"));
            Thread.Sleep(300);
            Ui.Run(() => Click("tsbStopMeasurement"));

            RecordingFile file = RecordingFile.Read(Path.Combine(folder, "rec.bin"));
            Assert.NotEmpty(file.Data("Block_0"));
            byte[] memory = MemoryOf(provider, "Points", "Temperature");
            // Ensures that the per-record comparison below cannot pass on the all-zero records
            // that a label just added reads.
            Assert.Contains(memory, b => b != 0);
            Assert.All(file.Data("Block_0"), record => Assert.Equal(memory, record));
        }

        [Fact]
        public void SchemaNumbersAreWrittenTheSameInEveryCulture()
        {
            MATDataProvider provider = Online();
            string folder = NewFolder();
            MakeSetup(provider, folder, "rec", "EngineSpeed");
            Ui.Run(delegate
            {
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // German culture writes decimals with a comma, so any culture-dependent formatting
                // in the schema would show up as "0,001".
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    Click("tsmSaveToFile");
                }
                finally
                {
                    // Restored in finally, because the UI thread is shared with later steps and
                    // tests.
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            });
            Ui.Run(() => Click("tsbStopMeasurement"));

            RecordingFile file = RecordingFile.Read(Path.Combine(folder, "rec.bin"));
            XmlDocument schema = new XmlDocument();
            schema.LoadXml(file.Schema);
            // Offset, then factor, of each QUANTISATION element in document order; two elements
            // are expected.
            Assert.Equal(new[] { "0.0", "0.001", "0", "0.1" }, schema.SelectNodes("//QUANTISATION").Cast<XmlElement>()
                .SelectMany(q => new[] { q.GetAttribute("offset"), q.GetAttribute("factor") }));
        }

        [Fact]
        public void FileNameTokensAreReplacedWithoutADevice()
        {
            RecordingSetup setup = Ui.Run(() => new RecordingSetup { Text = "Setup" });
            // With a null device, the device tokens are replaced by the fixed texts in the
            // expected name, and {configname} by the setup's Text.
            string name = Ui.Run(() => RecordingManager.GenerateFilename("file:///r/{name} {serialnumber} {deviceclass} {firmware} {configname}", null, setup));
            Assert.Equal("file:///r/DeviceName #012345 DeviceClassName FirmwareName Setup.bin", name);
        }
    }
}
