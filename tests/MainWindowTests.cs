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
    }
}
