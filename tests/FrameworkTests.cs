/*
 * Exercises the application framework through the main window. Ui.NewDocument opens a fresh
 * document, and Ui.Run wraps the steps that touch document objects and controls. The tests cover
 * four areas: undo and redo on the command stack for a single property change and for a frame that
 * groups several changes, export and import round trips of a whole project and of one worksheet,
 * licence switches read from a licence file, and localised strings with a culture change that
 * re-applies control texts. FirstWorkbook is the shared way to reach the first workbook of the
 * current document.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Common.Framework;
using Common.Framework.CommandStack;
using Common.Framework.ImportExport;
using Common.Framework.Licensing;
using Common.Framework.Localisation;
using MAT.Document;
using Xunit;

namespace MAT.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Gets the desktop section of the current document and returns its first workbook. The
        /// casts throw if the section or its first entry has another type, and First throws when
        /// there are no workbooks.
        /// </summary>
        static Workbook FirstWorkbook()
        {
            return (Workbook)((DesktopSection)Ui.Window.Document.GetSection(typeof(DesktopSection))).Workbooks.First();
        }

        [Fact]
        public void UndoAndRedoOfAPropertyAndOfAGroup()
        {
            Ui.NewDocument();
            Ui.Run(delegate
            {
                Workbook workbook = FirstWorkbook();
                Worksheet worksheet = (Worksheet)workbook.Worksheets.Single();
                string oldText = worksheet.Text, workbookText = workbook.Text;
                CommandStack stack = Ui.Window.Document.CommandStack;

                // A lone assignment lands on the stack as its own command, so the following Undo
                // reverts only this text, and Redo puts "A" back.
                worksheet.Text = "A";
                stack.Undo(0);
                Assert.Equal(oldText, worksheet.Text);
                stack.Redo(0);
                Assert.Equal("A", worksheet.Text);

                // The frame gathers every change made inside the using block under the one command
                // named "both". Disposing the frame at the end of the block closes the group, so a
                // single Undo reverts the worksheet and workbook texts together.
                using (stack.CreateFrame(new UndoCommand("both")))
                {
                    worksheet.Text = "B";
                    workbook.Text = "W2";
                }
                Assert.Equal("both", stack.UndoCommand(0).Description);
                stack.Undo(0);
                Assert.Equal("A", worksheet.Text);
                Assert.Equal(workbookText, workbook.Text);
                stack.Redo(0);
                Assert.Equal("B", worksheet.Text);
                Assert.Equal("W2", workbook.Text);
                // After the group is redone there is nothing left to redo, and the group is back
                // on top of the undo side.
                Assert.Null(stack.RedoCommand());
                Assert.Equal("both", stack.UndoCommand(0).Description);
            });
        }

        [Fact]
        public void ExportedItemsComeBackWithValuesReferencesAndParents()
        {
            // The repository with firmware FW1 is built before the document opens, so AddToProject
            // can find it.
            TestRepository.Make(new[] { "FW1" });
            Project project = Ui.NewDocument();
            DeviceClass deviceClass = TestRepository.AddToProject(project);
            string file = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N") + ".matws");
            Ui.Run(delegate
            {
                Firmware firmware = deviceClass.FirmwareList.Single();
                firmware.CreateDeviceInstance("Unit", firmware.DefaultDataSetup);

                // A project with references inside it
                MemoryStream stream = new MemoryStream();
                Exporter.ToStream(project, stream);
                // The import reads a fresh stream over the exported bytes. It passes null as the
                // first argument, unlike the worksheet import below, which passes the workbook.
                Project copy = (Project)Importer.FromStream(null, new MemoryStream(stream.ToArray()));
                DeviceInstance unit = copy.DeviceInstances.Single();
                Assert.Equal("Unit", unit.Name);
                // Assert.Same shows that references were rewired to objects inside the copy and
                // were not left pointing at the original project. The parents of the firmware and
                // of the recording folder are set as well.
                Assert.Same(copy.DeviceClasses.Single().FirmwareList.Single(), unit.Firmware);
                Assert.Same(copy.DeviceClasses.Single(), unit.Firmware.Parent);
                Assert.Same(copy, copy.RecordingSetupFolder.Parent);

                // A worksheet exported to its file type and imported into the workbook
                Workbook workbook = FirstWorkbook();
                Worksheet worksheet = (Worksheet)workbook.Worksheets.Single();
                worksheet.Text = "Exported";
                Exporter.ToFile(worksheet, file);
                object imported = Importer.FromFile(workbook, file);
                // FromFile only reads the worksheet. InsertImportedObject adds it to the workbook
                // and returns true, so afterwards the workbook holds the original and the copy,
                // both named "Exported", and the copy's parent is the workbook.
                Assert.True(Importer.InsertImportedObject(workbook, imported));
                Assert.Equal(new[] { "Exported", "Exported" }, workbook.Worksheets.Select(w => w.Text));
                Assert.Same(workbook, ((Worksheet)imported).Parent);
            });
        }

        [Fact]
        public void LicenceFileAnswersPresentAbsentAndDisabledSwitches()
        {
            Assert.False(MATProject.Megaline);
            string file = Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid().ToString("N") + ".matlic");
            // The file declares one enabled switch with a description and one switch marked
            // Disabled. The name Absent is not in the file at all.
            File.WriteAllText(file, "<LicenseManager Id=\"1\"><Licenses>" +
                "<LicenseSwitch Id=\"2\" Name=\"TestSwitch\" Description=\"on\" />" +
                "<LicenseSwitch Id=\"3\" Name=\"TestSwitchOff\" Disabled=\"true\" /></Licenses></LicenseManager>");
            try
            {
                LicenseManager.Initialize(file);
                Assert.Equal("on", LicenseManager.Current.GetLicense<LicenseSwitch>("TestSwitch").Description);
                // A disabled switch is answered in the same way as one the file lacks, with null.
                Assert.Null(LicenseManager.Current.GetLicense("TestSwitchOff"));
                Assert.Null(LicenseManager.Current.GetLicense("Absent"));
            }
            finally
            {
                // Re-initialising from a file name the test never writes leaves the manager
                // without this file's switches for the tests that follow.
                LicenseManager.Initialize(Path.Combine(Path.GetTempPath(), "absent.matlic"));
            }
        }

        [Fact]
        public void LocalizedStoreFindsTextsAndCultureSwitchReappliesThem()
        {
            Ui.Run(delegate
            {
                Assert.Equal("Workbook", LocalizedStore.GetString("MAT.FileType_Workbook"));
                // An unknown key may come back as null or as empty, and the ?? folds both into an
                // empty string.
                Assert.Equal("", LocalizedStore.GetString("MAT.NoSuchKey") ?? "");

                // The shared list view is saved before the log control is built and assigned back
                // right after, because constructing the control may take it over.
                ListView messages = Common.LogEntry.SystemLogListView;
                using (Common.Controls.LogDockControl log = new Common.Controls.LogDockControl())
                {
                    Common.LogEntry.SystemLogListView = messages;
                    ColumnHeader column = ((ListView)log.Controls.Find("lvwMessages", true).Single()).Columns[0];
                    string text = column.Text;
                    // The header is altered on purpose, so that the assertion proves ChangeCulture
                    // re-applied the localised text instead of merely leaving it alone.
                    column.Text = "changed";
                    Culture.ChangeCulture("en", log);
                    Assert.Equal("en", System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                    Assert.Equal(text, column.Text);
                }
            });
        }
    }
}
