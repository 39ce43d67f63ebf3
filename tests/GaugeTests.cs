/*
 * Drives the gauge and display editors the way a user would: menu clicks, drags, drops and key
 * presses go through GaugeHelpers, and VisualizerStore.Get finds the control that shows a given
 * document object. The tests cover workbook and worksheet tabs, worksheets and toolbox templates
 * supplied by a firmware, placing, moving and sizing toolbox gauges on the grid, values written
 * through gauges, and editing a display and writing its configuration into a simulated device.
 * They also cover undo of display and gauge properties, export and import of pages, messages and
 * whole displays, the error report for a bad page file, and a display firmware without display
 * data. Steps that touch controls or document objects run inside Ui.Run, while waits for loading
 * or for devices use Ui.WaitFor outside it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Common.Controls;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using MAT.Data;
using MAT.Document;
using MAT.Gauges;
using MAT.GuiLayer;
using Messir.Windows.Forms;
using Xunit;

namespace MAT.Tests
{
    public class GaugeTests
    {
        [Fact]
        public void NewWorkbookAndWorksheetFromTheMenusTabsFollowTheWorksheets()
        {
            Ui.NewDocument();
            Ui.Run(delegate
            {
                DesktopSection desktop = DesktopSection.Instance;
                // The item is searched by name through the whole main menu tree. Clicking it
                // appends a workbook to the desktop, which Last then picks up.
                GaugeHelpers.MenuItem(Ui.Window.MainMenuStrip.Items, "mnuNewWorkbook").PerformClick();
                Workbook workbook = (Workbook)desktop.Workbooks.Last();
                WorkbookControl control = (WorkbookControl)VisualizerStore.Get(workbook);
                // What activating the workbook does past the Velverix licence check, after the plug-in's menu
                MenuStrip menu = GaugeHelpers.Find<MenuStrip>(control, "menuStrip");
                workbook.Document.MainView.MergeMenu(true, menu);
                // The New worksheet item exists only while the workbook's menu is merged into the
                // main menu, so it is clicked between the merge and the unmerge. After the unmerge
                // the main menu no longer has it.
                GaugeHelpers.MenuItem(Ui.Window.MainMenuStrip.Items, "mnuFileNewWorksheet").PerformClick();
                workbook.Document.MainView.MergeMenu(false, menu);
                Assert.Null(GaugeHelpers.MenuItem(Ui.Window.MainMenuStrip.Items, "mnuFileNewWorksheet"));
                TabStrip tabs = GaugeHelpers.Find<TabStrip>(control, "tabStrip");
                Assert.Equal(new[] { "Worksheet 1", "Worksheet 2" }, tabs.Items.Cast<ToolStripItem>().Select(tab => tab.Text));

                ((Worksheet)workbook.Worksheets[1]).Text = "Speeds";
                // Layout is forced so that the tab bounds reflect the renamed, possibly wider,
                // "Speeds" tab before they are read.
                tabs.PerformLayout();
                Rectangle first = tabs.Items[0].Bounds, second = tabs.Items[1].Bounds;
                // Dragging the second tab onto the first reorders the document's worksheets, not
                // just the tabs: Speeds moves to index 0, and the tab strip follows.
                GaugeHelpers.Drag(tabs, new Point(second.X + 5, second.Y + 5), new Point(first.X + 5, first.Y + 5));
                Assert.Equal(new[] { "Speeds", "Worksheet 1" }, workbook.Worksheets.Cast<Worksheet>().Select(sheet => sheet.Text));
                Assert.Equal("Speeds", tabs.Items[0].Text);

                // Closing the tabbed document also removes the workbook from the desktop.
                control.TabbedDocument.Close();
                Assert.DoesNotContain(workbook, desktop.Workbooks);
            });
        }

        [Fact]
        public void FirmwareBringsItsDefaultWorksheetsAndToolboxTemplates()
        {
            Project project = Ui.NewDocument();
            // The template gauge and the worksheet are first exported into a temp folder and then
            // packed into the firmware archive under Templates/ and Worksheets/. The assertions
            // show that these two entries become a toolbox template and a default worksheet.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mat-templates-" + Guid.NewGuid().ToString("N"))).FullName;
            Ui.Run(delegate
            {
                using (FileStream file = File.Create(Path.Combine(folder, "Speed.matvis")))
                    Exporter.ToStream(new TextGauge { Text = "Speed" }, file);
                using (FileStream file = File.Create(Path.Combine(folder, "Dashboard.matws")))
                    Exporter.ToStream(new Worksheet { Text = "Dashboard" }, file);
            });
            // The callback adds extra entries to the FW1 archive while the repository is built.
            TestRepository.Make(new[] { "FW1" }, zip =>
            {
                zip.Add(Path.Combine(folder, "Speed.matvis"), "Templates/Speed.matvis");
                zip.Add(Path.Combine(folder, "Dashboard.matws"), "Worksheets/Dashboard.matws");
            });
            Firmware firmware = Ui.Run(() => TestRepository.AddToProject(project).FirmwareList.Single());
            Ui.Run(delegate
            {
                Workbook workbook = (Workbook)MATPlugin.PlugIn.CurrentDomain;
                // What happens when a control unit with this firmware becomes the current one
                MATPlugin.PlugIn.CurrentFirmware = firmware;
                // The worksheet from the archive is added to the current workbook and flagged as
                // default.
                Assert.True(workbook.Worksheets.OfType<Worksheet>().Single(sheet => sheet.Text == "Dashboard").IsDefault);

                // The toolbox is filled for worksheet controls. The firmware's template appears as
                // a ToolListItemStream entry named Speed.
                MATPlugin.PlugIn.EnumToolboxItems(typeof(WorksheetControl));
                IToolListItem template = GaugeHelpers.Toolbox().OfType<ToolListItemStream>().Single(item => item.Text == "Speed");
                WorksheetControl sheet = (WorksheetControl)VisualizerStore.Get(workbook.Worksheets[0]);
                // Creating a control from the template at (40, 40) adds a TextGauge to the first
                // worksheet that carries the template's text.
                sheet.CreateGridControl(sheet, template, new Point(40, 40));
                Assert.Equal("Speed", ((Worksheet)workbook.Worksheets[0]).Gauges.OfType<TextGauge>().Single().Text);

                // Clearing the current firmware takes its template entries out of the toolbox
                // again.
                MATPlugin.PlugIn.CurrentFirmware = null;
                Assert.Empty(GaugeHelpers.Toolbox().OfType<ToolListItemStream>());
            });
        }

        [Fact]
        public void ToolboxGaugesAreDroppedMovedAndSizedOnTheGridAndUndone()
        {
            Ui.NewDocument();
            Ui.Run(delegate
            {
                Worksheet worksheet = (Worksheet)((Workbook)DesktopSection.Instance.Workbooks[0]).Worksheets[0];
                WorksheetControl sheet = (WorksheetControl)VisualizerStore.Get(worksheet);
                MATPlugin.PlugIn.EnumToolboxItems(typeof(WorksheetControl));
                // The start at x = 3 lies off the 8-pixel grid, and each later item goes 210
                // pixels further right (3, 213, 423 and so on). The check that every X and Y is a
                // multiple of 8 therefore shows that drops are snapped.
                int x = 3;
                foreach (IToolListItem item in GaugeHelpers.Toolbox())
                {
                    sheet.CreateGridControl(sheet, item, new Point(x, 3));
                    x += 210;
                }
                // Sorting by type name makes the comparison independent of the toolbox's order.
                // Exactly these five gauge kinds are expected.
                Assert.Equal(new[] { typeof(GroupGauge), typeof(ImageGauge), typeof(PanelGauge), typeof(TextGauge), typeof(ValueGauge) },
                    worksheet.Gauges.Select(gauge => gauge.GetType()).OrderBy(type => type.Name));
                Assert.All(worksheet.Gauges, gauge => Assert.Equal(Point.Empty, new Point(gauge.Bounds.X % 8, gauge.Bounds.Y % 8)));

                ValueGauge value = worksheet.Gauges.OfType<ValueGauge>().Single();
                Control visualizer = (Control)VisualizerStore.Get(value);
                Rectangle dropped = value.Bounds;
                // Dragging by (37, 21) moves the gauge by (40, 24): each offset snaps to the
                // nearest multiple of 8, since 37 is nearer 40 and 21 is nearer 24. The drag also
                // makes the gauge the only selected object.
                GaugeHelpers.Drag(visualizer, new Point(20, 20), new Point(57, 41));
                Assert.Equal(new Rectangle(dropped.X + 40, dropped.Y + 24, dropped.Width, dropped.Height), value.Bounds);
                Assert.Same(value, MATPlugin.MainView.SelectionContainer.Cast<object>().Single());
                // Grabbing the bottom-right pixel resizes the gauge instead of moving it. A drag
                // of (15, 3) grows the width by 16, while the height stays the same because 3
                // snaps to 0.
                GaugeHelpers.Drag(visualizer, new Point(visualizer.Width - 1, visualizer.Height - 1), new Point(visualizer.Width + 14, visualizer.Height + 2));
                Assert.Equal(new Size(dropped.Width + 16, dropped.Height), value.Bounds.Size);

                // Two undos revert first the resize and then the move, so both the model and its
                // visualizer are back at the dropped bounds.
                FrameworkManager.CommandStack.Undo(0);
                FrameworkManager.CommandStack.Undo(0);
                Assert.Equal(dropped, value.Bounds);
                Assert.Equal(dropped, visualizer.Bounds);
            });
        }

        [Fact]
        public void DroppedLabelsBecomeValueAndTableGaugesAndTypedValuesAreWritten()
        {
            Project project = Ui.NewDocument();
            TestRepository.Make(new[] { "FW1" });
            Firmware firmware = TestRepository.AddToProject(project).FirmwareList.Single();
            Ui.Run(delegate
            {
                DeviceInstance device = firmware.CreateDeviceInstance("ECU", firmware.DefaultDataSetup);
                // The device is activated before the current data elements are read, and the
                // labels MaxSpeed and Curve are then taken from that set.
                DeviceInstanceCommands.SetActive(device, true);
                IDataElements elements = MATPlugin.PlugIn.CurrentDataElements;
                Worksheet worksheet = (Worksheet)((Workbook)DesktopSection.Instance.Workbooks[0]).Worksheets[0];
                WorksheetControl sheet = (WorksheetControl)VisualizerStore.Get(worksheet);
                // One drop carries both labels: the scalar becomes a ValueGauge and the array a
                // TableGauge, and each is bound to the very element objects that were dropped.
                GaugeHelpers.DropElements(sheet, new Point(16, 16), elements["MaxSpeed"], elements["Curve"]);
                ValueGauge value = worksheet.Gauges.OfType<ValueGauge>().Single();
                Assert.Same(elements["MaxSpeed"], value.Value);
                Assert.Same(elements["Curve"], worksheet.Gauges.OfType<TableGauge>().Single().Value);
                DataGridView table = GaugeHelpers.Find<DataGridView>((Control)VisualizerStore.Get(worksheet.Gauges.OfType<TableGauge>().Single()), "dgvTable");
                Assert.Equal(4, table.Columns.Count);
                // The first row's cell 3 must show the same text that GetText(3) gives for the
                // curve.
                Assert.Equal(((IValueGetArray)elements["Curve"]).GetText(3), table.Rows[0].Cells[3].Value);

                IValueGetSetScalar maxSpeed = (IValueGetSetScalar)elements["MaxSpeed"];
                TextBox edit = GaugeHelpers.Find<TextBox>((Control)VisualizerStore.Get(value), "edlValue");
                edit.Text = "150";
                // Return commits the typed text into the element. The stored value is read back
                // through the gauge's formatter and parsed with the current culture, so the
                // decimal separator matches.
                GaugeHelpers.Key(edit, Keys.Return);
                string written = maxSpeed.GetText(value.Formatter);
                Assert.Equal(150, double.Parse(written, System.Globalization.CultureInfo.CurrentCulture));
                edit.Text = "99";
                // Escape drops the typed 99 and puts the committed text back into the box.
                GaugeHelpers.Key(edit, Keys.Escape);
                Assert.Equal(written, edit.Text);

                // Undo reverts the write, and the edit box follows the element's restored value.
                FrameworkManager.CommandStack.Undo(0);
                Assert.NotEqual(written, maxSpeed.GetText(value.Formatter));
                Assert.Equal(maxSpeed.GetText(value.Formatter), edit.Text);
            });
        }

        [Fact]
        public void DisplayIsEditedAndItsConfigurationWrittenIntoTheDisplay()
        {
            // The finally unplugs the simulated display even when an assertion fails, so later
            // tests start without it.
            try
            {
                Project project = Ui.NewDocument();
                GaugeHelpers.AddDisplayFirmware(project);
                // The simulated display is plugged in, found and attached
                DeviceHelpers.Plug("display.h86");
                // The wait ends only once the instance exists and its MATDataProvider holds a
                // connection, which comes some time after plugging in.
                Ui.WaitFor(() => project.DeviceInstances.Count > 0 && project.DeviceInstances[0].DataProvider is MATDataProvider
                    && ((MATDataProvider)project.DeviceInstances[0].DataProvider).Connection != null);
                DisplayDeviceInstance device = Ui.Run(() => (DisplayDeviceInstance)project.DeviceInstances.Single());
                string text = "A text so long that the display elements run over the three memory pages of the display tables";
                Ui.Run(delegate
                {
                    Display display = device.Display;
                    DisplayCommands.Show(display);
                    DisplayWorkbookControl editor = (DisplayWorkbookControl)VisualizerStore.Get(display.DisplayWorkbook);
                    GaugeHelpers.Button(editor, "btnPageAdd").PerformClick();
                    GaugeHelpers.Button(editor, "btnPageUp").PerformClick();
                    GaugeHelpers.Button(editor, "btnMessageAdd").PerformClick();
                    // Adding a page, moving it up and adding a message leaves two pages and one
                    // message.
                    Assert.Equal(2, display.Pages.Count);
                    Assert.Single(display.Messages);
                    DisplayPage page = display.Pages[0];
                    Assert.Same(display.DisplayWorkbook, page.DisplayWorkbook);
                    GaugeHelpers.Find<CheckedListBox>(editor, "ctlMessages").SetItemChecked(0, false);

                    DisplayPageControl surface = (DisplayPageControl)VisualizerStore.Get(page);
                    MATPlugin.PlugIn.EnumToolboxItems(typeof(DisplayPageBaseControl));
                    int y = 0;
                    // Every display toolbox item is placed 40 pixels below the previous one. Among
                    // the results are exactly one value, one bar and one text element, which
                    // Single finds below.
                    foreach (IToolListItem item in GaugeHelpers.Toolbox())
                    {
                        surface.CreateGridControl(surface, item, new Point(0, y));
                        y += 40;
                    }
                    DisplayElementValue value = page.DisplayElements.OfType<DisplayElementValue>().Single();
                    // Dropping a display label onto the value element's control binds that label
                    // to the element.
                    GaugeHelpers.DropElements((Control)VisualizerStore.Get(value), new Point(5, 5), display.DataElements["Gdu_Voltage"]);
                    Assert.Same(display.DataElements["Gdu_Voltage"], value.Label);
                    page.DisplayElements.OfType<DisplayElementBar>().Single().Label = (DisplayDataElement)display.DataElements["Gdu_Counter"];
                    // The text is long enough to run over the three data pages of the display
                    // tables, which the memory check at the end relies on.
                    page.DisplayElements.OfType<DisplayElementText>().Single().Text = text;
                    display.Messages[0].CompareLabel1Name = "Gdu_Counter";
                    display.Messages[0].CompareLabel2Name = "3";

                    // Setting the ECU A2L file adds the ECU's labels, such as EngineSpeed, to the
                    // display's elements as DisplayECUDataElement entries.
                    display.EcuA2lFilename = TestData.Path("ecu.a2l");
                    Assert.IsType<DisplayECUDataElement>(display.DataElements["EngineSpeed"]);
                    // a source that the label has not is no element, not the next one of that source
                    Assert.Null(display.DataElements["ECU\\Gdu_Counter"]);

                    device.DataProvider.Online = true;
                });
                // "Write configuration" is offered once the display has the expected firmware
                Ui.WaitFor(() => device.FirmwareOk);
                Ui.Run(() => device.WriteConfiguration());
                // The test reads 0x200 bytes back from the display at 0x30000. It expects fixed
                // leading bytes and finds the long text within the 160 bytes that start at offset
                // 0xF0.
                byte[] memory = new byte[0x200];
                Ui.Run(() => ((MATDataProvider)device.DataProvider).Connection.Upload(0x30000, memory));
                Assert.Equal(new byte[] { 0, 0, 2, 1 }, memory.Take(4));
                byte[] elements = memory.Skip(0xF0).Take(160).ToArray();
                Assert.Contains(text, Encoding.ASCII.GetString(elements));
                // The device goes offline inside the try, before the finally unplugs the display.
                Ui.Run(() => { device.DataProvider.Online = false; });
            }
            finally
            {
                DeviceHelpers.Unplug();
            }
        }

        [Fact]
        public void UndoRestoresPageVisibilityTextColourAndTheReplacedDisplay()
        {
            Project project = Ui.NewDocument();
            DisplayFirmware firmware = GaugeHelpers.AddDisplayFirmware(project);
            Ui.Run(delegate
            {
                DisplayDeviceInstance device = (DisplayDeviceInstance)firmware.CreateDeviceInstance("GDU", firmware.DefaultDataSetup);
                Display display = device.Display;
                DisplayPage page = display.Pages[0];
                // Any kind other than the current one is chosen, so the assignment is a real
                // change that has something to undo.
                DisplayPage.VisibiltyKind visibility = page.Visibility;
                page.Visibility = Enum.GetValues(typeof(DisplayPage.VisibiltyKind)).Cast<DisplayPage.VisibiltyKind>().First(kind => kind != visibility);
                FrameworkManager.CommandStack.Undo(0);
                Assert.Equal(visibility, page.Visibility);

                // Replacing the display is undoable. Undo restores the very same display object,
                // and the replacement has not disposed it.
                device.Display = new Display { Name = "Other" };
                FrameworkManager.CommandStack.Undo(0);
                Assert.Same(display, device.Display);
                Assert.False(display.Disposed);

                Worksheet worksheet = (Worksheet)((Workbook)DesktopSection.Instance.Workbooks[0]).Worksheets[0];
                TextGauge text = new TextGauge();
                // The gauge is added directly to the collection, so the colour change that follows
                // is the latest command and is the one undone.
                worksheet.Gauges.Add(text);
                Color colour = text.ForeColor;
                text.ForeColor = Color.Red;
                FrameworkManager.CommandStack.Undo(0);
                Assert.Equal(colour, text.ForeColor);
            });
        }

        [Fact]
        public void DisplaysPagesAndMessagesAreExportedAndImported()
        {
            Project project = Ui.NewDocument();
            DisplayFirmware firmware = GaugeHelpers.AddDisplayFirmware(project);
            // A folder of its own per run keeps the Directory.GetFiles lookups below unambiguous.
            // The files are found by stem, because the export picks the extension.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // These are declared outside the delegates so that the later Ui.Run blocks can reach
            // what the first one sets up.
            DisplayDeviceInstance device = null;
            Display display = null;
            DisplayWorkbookControl editor = null;
            Ui.Run(delegate
            {
                device = (DisplayDeviceInstance)firmware.CreateDeviceInstance("GDU", firmware.DefaultDataSetup);
                display = device.Display;
                DisplayCommands.Show(display);
                editor = (DisplayWorkbookControl)VisualizerStore.Get(display.DisplayWorkbook);
                GaugeHelpers.Button(editor, "btnMessageAdd").PerformClick();
                display.Pages[0].Name = "Exported";
                // Selecting index 0 in both lists makes the renamed page and the message the items
                // that the buttons export.
                GaugeHelpers.Find<CheckedListBox>(editor, "ctlPages").SelectedIndex = 0;
                GaugeHelpers.Find<CheckedListBox>(editor, "ctlMessages").SelectedIndex = 0;
            });
            int pages = Ui.Run(() => display.Pages.Count);
            foreach (string kind in new[] { "Page", "Message" })
            {
                // Ui.Answer fills the file dialog that each button opens. Export writes to the
                // stem Page or Message in the folder, and import then reads the single file with
                // that stem.
                Ui.Answer = form => ProjectHelpers.File(form, Path.Combine(folder, kind));
                Ui.Run(() => GaugeHelpers.Button(editor, "btn" + kind + "Export").PerformClick());
                string file = Directory.GetFiles(folder, kind + ".*").Single();
                Ui.Answer = form => ProjectHelpers.File(form, file);
                Ui.Run(() => GaugeHelpers.Button(editor, "btn" + kind + "Import").PerformClick());
                Ui.Answer = null;
            }
            Ui.Run(delegate
            {
                // Each import added one page or message, and the imported page keeps the name
                // Exported.
                Assert.Equal(pages + 1, display.Pages.Count);
                Assert.Equal(2, display.Pages.Count(page => page.Name == "Exported"));
                Assert.Equal(2, display.Messages.Count);
                // the imported message is the one shown
                Assert.Same(display.Messages.Last(), GaugeHelpers.Find<CheckedListBox>(editor, "ctlMessages").CheckedItems.Cast<object>().Single());
                // checking another page shows it
                int other = display.Pages.IndexOf(display.Pages.First(page => page != display.SelectedPage));
                GaugeHelpers.Find<CheckedListBox>(editor, "ctlPages").SetItemChecked(other, true);
                Assert.Same(display.Pages[other], display.SelectedPage);
            });

            // The whole display, imported into the display instance in place of its own
            Ui.Answer = form => ProjectHelpers.File(form, Path.Combine(folder, "Display"));
            Ui.Run(() => Ui.Window.DoCommandOn("Export", display, null));
            Ui.Answer = form => ProjectHelpers.File(form, Directory.GetFiles(folder, "Display.*").Single());
            Ui.Run(() => Ui.Window.DoCommandOn("Import", device, null));
            Ui.Answer = null;
            Ui.Run(delegate
            {
                // The device now holds a new display object whose page names match the exported
                // display's names in order.
                Assert.NotSame(display, device.Display);
                Assert.Equal(display.Pages.Select(page => page.Name), device.Display.Pages.Select(page => page.Name));
            });
        }

        [Fact]
        public void AFileThatIsNoPageIsReportedAndTheUserGoesOn()
        {
            Project project = Ui.NewDocument();
            DisplayFirmware firmware = GaugeHelpers.AddDisplayFirmware(project);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".matdpx");
            // The name has the .matdpx extension, but the content is plain text that cannot be
            // read as a page.
            File.WriteAllText(file, "not a page");
            DisplayWorkbookControl editor = Ui.Run(delegate
            {
                Display display = ((DisplayDeviceInstance)firmware.CreateDeviceInstance("GDU", firmware.DefaultDataSetup)).Display;
                DisplayCommands.Show(display);
                return (DisplayWorkbookControl)VisualizerStore.Get(display.DisplayWorkbook);
            });
            // Main starts the handler; past what Initialize reads of the entry assembly, which the test host lacks
            Ui.Run(() => typeof(Common.Debugging.DumpWriter).GetMethod("InitializeExceptionHandler", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
            // Dialogs are counted first, so only those opened by this import are compared.
            int dialogs = Ui.Dialogs.Count;
            // The answer fills the file dialog with the bad file and confirms any other form that
            // appears, such as the error message.
            Ui.Answer = form => ProjectHelpers.File(form, file) || ProjectHelpers.Confirm(form);
            // The message loop hands an error of a click's handler to OnThreadException
            Ui.Run(delegate
            {
                try { GaugeHelpers.Button(editor, "btnPageImport").PerformClick(); }
                catch (Exception ex) { Application.OnThreadException(ex); }
            });
            Ui.Answer = null;
            // The program's message, answered to go on
            Assert.Equal(new[] { "DialogForm", "MessageBoxForm" }, Ui.Dialogs.Skip(dialogs).Select(d => d.Split(':')[0]));
            // The main window is still visible and the editor not disposed, so reporting the error
            // did not end the program or close the editor.
            Assert.True(Ui.Run(() => Ui.Window.Visible && !editor.IsDisposed));
        }

        [Fact]
        public void DisplayFirmwareWithoutDisplayDataBuildsItsSetup()
        {
            Project project = Ui.NewDocument();
            // The edit cuts the A2L text from the MEGA_DISPLAY IF_DATA block up to the first
            // COMPU_METHOD. The firmware then has no display data and must still build a default
            // setup that contains Brightness.
            DisplayFirmware firmware = GaugeHelpers.AddDisplayFirmware(project,
                a2l => a2l.Remove(a2l.IndexOf("    /begin IF_DATA MEGA_DISPLAY"), a2l.IndexOf("    /begin COMPU_METHOD") - a2l.IndexOf("    /begin IF_DATA MEGA_DISPLAY")));
            Assert.NotNull(Ui.Run(() => firmware.DefaultDataSetup.Find("Brightness")));
        }
    }
}
