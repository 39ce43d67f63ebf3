/*
 * Exercises the main window end to end: the sections of a new document, saving and reopening, the
 * recent-file menu, tool-window toggles, the language switch, the property-grid filter, the close
 * question, search and licence import. Each step that touches forms or the document runs through
 * Ui.Run, and modal dialogs are answered by the Ui.Answer callback, which tests that set it clear
 * again in a finally block. Dialogs that appeared are read back as records from Ui.Dialogs,
 * counted from a mark taken before the action. The helpers Item, Items and All walk the window's
 * controls and every tool-strip item, drop-down children included, to find menu entries and
 * buttons by name.
 */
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
                // The document must hold a Project section; the DesktopSection cast below throws
                // if GetSection hands back an object of another type.
                Assert.NotNull(document.GetSection(typeof(Project)));
                DesktopSection desktop = (DesktopSection)document.GetSection(typeof(DesktopSection));
                // Single throws unless the desktop holds exactly one workbook, and Assert.IsType
                // requires the exact type Workbook, not a derived one; the same holds for the one
                // worksheet below.
                Workbook workbook = Assert.IsType<Workbook>(desktop.Workbooks.Single());
                Worksheet worksheet = Assert.IsType<Worksheet>(workbook.Worksheets.Single());
                Assert.True(worksheet.Created);
                // The visualizer registered for the worksheet must be a WorksheetControl, so the
                // new worksheet is shown as well as created.
                Assert.IsType<MAT.GuiLayer.WorksheetControl>(VisualizerStore.Get(worksheet));
            });
        }
    
        [Fact]
        public void SavedDocumentOpensWithItsContents()
        {
            // The repository with FW1 is made before the new document is opened and its device
            // class added to the project, the same order ProjectHelpers.NewProject keeps.
            TestRepository.Make(new[] { "FW1" });
            Project project = Ui.NewDocument();
            TestRepository.AddToProject(project);
            // The "N" format writes the GUID as 32 hex digits without hyphens, so each run saves
            // to a file of its own in the temp folder.
            string file = Path.Combine(Path.GetTempPath(), "saved-" + System.Guid.NewGuid().ToString("N") + ".matdoc");
            Ui.Run(delegate
            {
                Workbook workbook = (Workbook)((DesktopSection)Ui.Window.Document.GetSection(typeof(DesktopSection))).Workbooks.Single();
                ((Worksheet)workbook.Worksheets.Single()).Text = "Renamed";
                // The rename must mark the command stack modified before the save; IsModified
                // being false after the reopen then shows the loaded document starts unmodified.
                Assert.True(Ui.Window.Document.CommandStack.IsModified);
                Ui.Window.Document.SaveAs(file);
            });
            // The modified document is not saved again when asked
            Ui.Answer = form => { form.DialogResult = System.Windows.Forms.DialogResult.No; return true; };
            try
            {
                // Ui.Run hands back the delegate's result, here the bool that OpenDocument
                // returns, which must be true.
                Assert.True(Ui.Run(() => Ui.Window.OpenDocument(file)));
            }
            finally
            {
                // Cleared in finally so the No answer does not reach the dialogs of later steps or
                // tests, even when the open fails.
                Ui.Answer = null;
            }
            Ui.Run(delegate
            {
                MAT.Document.Document document = Ui.Window.Document;
                Assert.Equal(file, document.FullName);
                // The test device class must hold just FW1 after loading, and the firmware's
                // Parent must be the same object as its DeviceClass, so the link between them is
                // rebuilt on load.
                Firmware firmware = ((Project)document.GetSection(typeof(Project))).GetDeviceClass(TestRepository.DeviceClass).FirmwareList.Single();
                Assert.Equal("FW1", firmware.Name);
                Assert.Same(firmware.Parent, firmware.DeviceClass);
                Workbook workbook = (Workbook)((DesktopSection)document.GetSection(typeof(DesktopSection))).Workbooks.Single();
                Assert.Equal("Renamed", workbook.Worksheets.Single().Text);
                Assert.False(document.CommandStack.IsModified);
            });
        }
    
        /// <summary>
        /// Returns the first item of type T with the given Name among all tool strips under the
        /// main window (a MenuStrip is a ToolStrip, so menus are searched too), or null when none
        /// matches; every call here is made inside Ui.Run.
        /// </summary>
        static T Item<T>(string name) where T : System.Windows.Forms.ToolStripItem
        {
            return All(Ui.Window).OfType<System.Windows.Forms.ToolStrip>().SelectMany(strip => Items(strip.Items)).OfType<T>().FirstOrDefault(item => item.Name == name);
        }

        /// <summary>
        /// Yields items depth first, each item before its drop-down children, to any depth; only a
        /// ToolStripDropDownItem has children, so other items end their branch. For File holding
        /// Recent holding doc1 the order is File, Recent, doc1.
        /// </summary>
        static System.Collections.Generic.IEnumerable<System.Windows.Forms.ToolStripItem> Items(System.Windows.Forms.ToolStripItemCollection items)
        {
            foreach (System.Windows.Forms.ToolStripItem item in items)
            {
                yield return item;
                System.Windows.Forms.ToolStripDropDownItem dropDown = item as System.Windows.Forms.ToolStripDropDownItem;
                if (dropDown != null)
                    foreach (System.Windows.Forms.ToolStripItem child in Items(dropDown.DropDownItems))
                        yield return child;
            }
        }

        /// <summary>
        /// Yields the control and then all its descendants, depth first, through the recursive
        /// SelectMany; a form holding a panel with a grid gives form, panel, grid.
        /// </summary>
        static System.Collections.Generic.IEnumerable<System.Windows.Forms.Control> All(System.Windows.Forms.Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<System.Windows.Forms.Control>().SelectMany(All));
        }

        [Fact]
        public void RecentFileReopensTheDocument()
        {
            Ui.NewDocument();
            string file = Path.Combine(Path.GetTempPath(), "recent-" + System.Guid.NewGuid().ToString("N") + ".matdoc");
            Ui.Run(delegate
            {
                Ui.Window.Document.SaveAs(file);
                // The flag is cleared after the save, so the saved document is left unmodified
                // when the second NewDocument replaces it.
                Ui.Window.Document.CommandStack.ResetModified();
            });
            Ui.NewDocument();
            Ui.Run(delegate
            {
                System.Windows.Forms.ToolStripMenuItem recent = Item<System.Windows.Forms.ToolStripMenuItem>("mnuMRUDocuments");
                // The first entry of the recent-files menu must carry the saved path as its Tag,
                // and clicking it must load that file into the window.
                System.Windows.Forms.ToolStripItem first = recent.DropDownItems[0];
                Assert.Equal(file, first.Tag);
                first.PerformClick();
                Assert.Equal(file, Ui.Window.Document.FullName);
            });
        }

        [Fact]
        public void ToolWindowsMenuClosesAndOpensThePlugInsWindows()
        {
            Ui.Run(delegate
            {
                // The menu item's Tag holds the dockable window it toggles. Two clicks close and
                // then reopen it, so the window ends open, as it started.
                System.Windows.Forms.ToolStripMenuItem information = Item<System.Windows.Forms.ToolStripMenuItem>("mnuShowInformationWindow");
                TD.SandDock.DockableWindow window = (TD.SandDock.DockableWindow)information.Tag;
                Assert.True(window.IsOpen);
                information.PerformClick();
                Assert.False(window.IsOpen);
                information.PerformClick();
                Assert.True(window.IsOpen);
            });
        }

        /// <summary>
        /// The properties the grid shows, and those of its object that the stored filter lets through
        /// </summary>
        static void AssertGridShowsTheFilteredProperties()
        {
            // Single fails unless the window holds exactly one PropertyGrid.
            System.Windows.Forms.PropertyGrid grid = All(Ui.Window).OfType<System.Windows.Forms.PropertyGrid>().Single();
            System.Windows.Forms.GridItem root = grid.SelectedGridItem;
            // Climbs from whatever item is selected up to the root of the grid.
            while (root.Parent != null)
                root = root.Parent;
            // Takes the labels two levels below the root, the items under each category, and sorts
            // them.
            string[] shown = root.GridItems.Cast<System.Windows.Forms.GridItem>().SelectMany(c => c.GridItems.Cast<System.Windows.Forms.GridItem>()).Select(i => i.Label).OrderBy(l => l).ToArray();
            // The expected set comes from TypeDescriptor with the window's current filter flags
            // wrapped in a RuntimePropertyAttribute; both sides are sorted by name, so only the
            // set of properties counts, not their order.
            System.Attribute[] filter = { new Common.RuntimePropertyAttribute(Ui.Window.PropertyGridFilter) };
            Assert.Equal(System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject, filter).Cast<System.ComponentModel.PropertyDescriptor>().Select(p => p.DisplayName).OrderBy(l => l), shown);
        }

        [Fact]
        public void LanguageMenuSwitchesToGermanAndBackToEnglish()
        {
            // A project with FW1 gives the explorer a firmware node whose complete-setup folder
            // text can be checked in both languages.
            Firmware firmware = ProjectHelpers.Firmware(ProjectHelpers.NewProject("FW1"), "FW1");
            Ui.Run(delegate
            {
                System.Windows.Forms.ToolStripMenuItem file = Item<System.Windows.Forms.ToolStripMenuItem>("mnuFile");
                System.Windows.Forms.ToolStripMenuItem informationItem = Item<System.Windows.Forms.ToolStripMenuItem>("mnuShowInformationWindow");
                // The controls and items are fetched once, before the switch, and read again after
                // it, so the test needs the existing objects to be relabelled in place.
                TD.SandDock.DockableWindow information = (TD.SandDock.DockableWindow)informationItem.Tag;
                System.Windows.Forms.TreeNode completeSetups = ProjectHelpers.Node<MAT.GuiLayer.TreeNodeFirmware>(firmware).Nodes.OfType<MAT.GuiLayer.TreeNodeFullDataSetupFolder>().Single();
                Common.Controls.IToolListItem value = GaugeHelpers.Toolbox().Single(item => item.Text == "Value");
                try
                {
                    Item<System.Windows.Forms.ToolStripMenuItem>("mnuLangGerman").PerformClick();
                    Assert.Equal("&Datei", file.Text);
                    Assert.Equal("Informationen", information.Text);
                    Assert.Equal("&Informationen", informationItem.Text);
                    // The resource string is read through the resources class, so it follows the
                    // language picked in the menu too.
                    Assert.Equal("Dokument x geöffnet", string.Format(App.Properties.Resources.strDocumentOpened, "x"));
                    Assert.Equal("Gesamtdatensätze", completeSetups.Text);
                    Assert.Equal("Wert", value.Text);
                }
                finally
                {
                    // English is restored in finally so a failed German assertion does not leave
                    // later tests in German; ResetModified then clears any modified flag the
                    // switches left on the document.
                    Item<System.Windows.Forms.ToolStripMenuItem>("mnuLangEnglish").PerformClick();
                    Ui.Window.Document.CommandStack.ResetModified();
                }
                Assert.Equal("&File", file.Text);
                Assert.Equal("Information", information.Text);
                Assert.Equal("&Information", informationItem.Text);
                Assert.Equal("Document x opened", string.Format(App.Properties.Resources.strDocumentOpened, "x"));
                Assert.Equal("Complete setups", completeSetups.Text);
                Assert.Equal("Value", value.Text);
            });
        }

        [Fact]
        public void ReadOnlyFilterButtonFiltersTheProperties()
        {
            Ui.Run(delegate
            {
                System.Windows.Forms.ToolStripButton readOnly = Item<System.Windows.Forms.ToolStripButton>("showReadOnlyProperties");
                // before records whether the ReadOnly flag is set in PropertyGridFilter; the click
                // must flip it, and the grid must match the filter in both states. The second
                // click at the end puts the flag back as it was.
                bool before = (Ui.Window.PropertyGridFilter & Common.RuntimePropertyKind.ReadOnly) != 0;
                AssertGridShowsTheFilteredProperties();
                readOnly.PerformClick();
                Assert.NotEqual(before, (Ui.Window.PropertyGridFilter & Common.RuntimePropertyKind.ReadOnly) != 0);
                AssertGridShowsTheFilteredProperties();
                readOnly.PerformClick();
            });
        }

        [Fact]
        public void ClosingAModifiedDocumentAsksAndCancelKeepsTheWindow()
        {
            Ui.NewDocument();
            // Dialog records are counted before the close, so only those it causes are read below.
            int dialogs = Ui.Dialogs.Count;
            Ui.Run(delegate
            {
                Workbook workbook = (Workbook)((DesktopSection)Ui.Window.Document.GetSection(typeof(DesktopSection))).Workbooks.Single();
                workbook.Text = "Changed";
                // Renaming the workbook leaves the document modified, so closing the window brings
                // up the save question.
                Ui.Window.Close();
            });
            // No answer callback is set here; exactly one record must be added after the mark, and
            // it must end with the save-dialog caption from the resources.
            Assert.EndsWith(App.Properties.Resources.strDlgSaveDocumentCaption, Ui.Dialogs.Skip(dialogs).Single());
            // The window is still visible after the question, so it was not closed.
            Assert.True(Ui.Run(() => Ui.Window.Visible));
        }

        [Fact]
        public void SearchFindsAnItemOfTheDocument()
        {
            Ui.NewDocument();
            Ui.Run(delegate
            {
                // The search dialog is built directly and given the document before SearchFor; its
                // only ListView must list exactly one hit, the worksheet named Worksheet 1 of the
                // new document.
                App.SearchDialog search = new App.SearchDialog();
                search.Document = Ui.Window.Document;
                search.SearchFor("Worksheet 1");
                System.Windows.Forms.ListView results = All(search).OfType<System.Windows.Forms.ListView>().Single();
                Assert.Equal("Worksheet 1", results.Items.Cast<System.Windows.Forms.ListViewItem>().Single().Text);
            });
        }

        [Fact]
        public void LicenceImportOfAFileWithoutLicencesShowsTheRestartNoticeOnce()
        {
            // A licence file path new to the temp folder is given, so the manager starts from a
            // file that does not exist.
            Common.Framework.Licensing.LicenseManager.Initialize(Path.Combine(Path.GetTempPath(), "import-" + System.Guid.NewGuid().ToString("N") + ".matlic"));
            int dialogs = Ui.Dialogs.Count;
            Ui.Answer = form =>
            {
                // In the licence manager the callback clicks Import and then Remove, and returns
                // false for that form.
                if (form is Common.Framework.Licensing.LicenseManagerDialog)
                {
                    ProjectHelpers.Control<System.Windows.Forms.Button>(form, "btnImport").PerformClick();
                    ProjectHelpers.Control<System.Windows.Forms.Button>(form, "btnRemove").PerformClick();
                    return false;
                }
                // The || stops at the first helper that takes the form: File answers a file dialog
                // with ecu.a2l, a file without licences, else Confirm answers a message box; any
                // other form gets false.
                return ProjectHelpers.File(form, TestData.Path("ecu.a2l")) || ProjectHelpers.Confirm(form);
            };
            try
            {
                Ui.Run(() => Item<System.Windows.Forms.ToolStripMenuItem>("mnuLicensing").PerformClick());
            }
            finally
            {
                Ui.Answer = null;
                // Initialising again with absent.matlic in temp points the manager away from the
                // file this test used.
                Common.Framework.Licensing.LicenseManager.Initialize(Path.Combine(Path.GetTempPath(), "absent.matlic"));
            }
            string[] shown = Ui.Dialogs.Skip(dialogs).ToArray();
            // Of all records after the mark, exactly one is a message box, the restart notice, and
            // none starts with "answer failed".
            Assert.Equal(1, shown.Count(d => d.StartsWith("MessageBoxForm")));
            Assert.DoesNotContain(shown, d => d.StartsWith("answer failed"));
        }
    }
}
