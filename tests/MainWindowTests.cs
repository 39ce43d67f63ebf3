using System.IO;
using System.Linq;
using Common.Framework.Document;
using MAT.Document;
using Xunit;

namespace MAT.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void NewDocumentHoldsAProjectAndAWorkbookWithAVisualizedWorksheet()
        {
            Ui.Run(delegate
            {
                Ui.Window.DoCommandOnSelection("none");
                MAT.Document.Document document = Ui.Window.Document;
                Assert.NotNull(document.GetSection(typeof(Project)));
                DesktopSection desktop = (DesktopSection)document.GetSection(typeof(DesktopSection));
                Workbook workbook = Assert.IsType<Workbook>(desktop.Workbooks.Single());
                Worksheet worksheet = Assert.IsType<Worksheet>(workbook.Worksheets.Single());
                Assert.True(worksheet.Created);
                Assert.IsType<MAT.GuiLayer.WorksheetControl>(VisualizerStore.Get(worksheet));
            });
        }
    
        [Fact]
        public void SavedDocumentOpensWithItsContents()
        {
            TestRepository.Make(new[] { "FW1" });
            Project project = Ui.NewDocument();
            TestRepository.AddToProject(project);
            string file = Path.Combine(Path.GetTempPath(), "saved-" + System.Guid.NewGuid().ToString("N") + ".matdoc");
            Ui.Run(delegate
            {
                Workbook workbook = (Workbook)((DesktopSection)Ui.Window.Document.GetSection(typeof(DesktopSection))).Workbooks.Single();
                ((Worksheet)workbook.Worksheets.Single()).Text = "Renamed";
                Assert.True(Ui.Window.Document.CommandStack.IsModified);
                Ui.Window.Document.SaveAs(file);
            });
            // The modified document is not saved again when asked
            Ui.Answer = form => { form.DialogResult = System.Windows.Forms.DialogResult.No; return true; };
            try
            {
                Assert.True(Ui.Run(() => Ui.Window.OpenDocument(file)));
            }
            finally
            {
                Ui.Answer = null;
            }
            Ui.Run(delegate
            {
                MAT.Document.Document document = Ui.Window.Document;
                Assert.Equal(file, document.FullName);
                Firmware firmware = ((Project)document.GetSection(typeof(Project))).GetDeviceClass(TestRepository.DeviceClass).FirmwareList.Single();
                Assert.Equal("FW1", firmware.Name);
                Assert.Same(firmware.Parent, firmware.DeviceClass);
                Workbook workbook = (Workbook)((DesktopSection)document.GetSection(typeof(DesktopSection))).Workbooks.Single();
                Assert.Equal("Renamed", workbook.Worksheets.Single().Text);
                Assert.False(document.CommandStack.IsModified);
            });
        }
    }
}
