using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Framework;
using ICSharpCode.SharpZipLib.Zip;
using MAT.Document;
using MAT.GuiLayer;

namespace MAT.Tests
{
    /// <summary>
    /// The project explorer as a user works it: right-click menus, drag and drop, and answers
    /// to the dialogs the project jobs open.
    /// </summary>
    static class ProjectHelpers
    {
        /// <summary>
        /// A new document whose project holds the test device class with the firmware named,
        /// added from a repository made for it
        /// </summary>
        public static DeviceClass NewProject(params string[] firmwareNames)
        {
            TestRepository.Make(firmwareNames);
            return TestRepository.AddToProject(Ui.NewDocument());
        }

        public static Firmware Firmware(DeviceClass deviceClass, string name)
        {
            return Ui.Run(() => deviceClass.FirmwareList.Find(f => f.Name == name));
        }

        public static ProjectDockControl Dock
        {
            get { return MATPlugin.PlugIn.ProjectDockControl; }
        }

        public static ProjectTreeControl Tree
        {
            get { return Dock.Controls.Find("tvwOverview", true).OfType<ProjectTreeControl>().First(); }
        }

        /// <summary>
        /// The node of the given type that shows the item (run on the UI thread)
        /// </summary>
        public static T Node<T>(object item) where T : TreeNodeBaseClass
        {
            return All(Tree.Nodes).OfType<T>().First(node => node.DataObject == item);
        }

        static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in All(node.Nodes))
                    yield return child;
            }
        }

        static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>
        /// Right-clicks the node and tells whether the named entry of its menu is shown
        /// </summary>
        public static bool MenuShows(TreeNode node, string entry)
        {
            ContextMenuStrip menu = OpenMenu(node);
            try
            {
                return menu.Items.Find(entry, true).Single().Available;
            }
            finally
            {
                menu.Close();
            }
        }

        /// <summary>
        /// Right-clicks the node and clicks the named entry of its menu (run on the UI thread)
        /// </summary>
        public static void Menu(TreeNode node, string entry, string subEntry = null)
        {
            ContextMenuStrip menu = OpenMenu(node);
            ToolStripItem item = menu.Items.Find(entry, true).Single();
            if (subEntry != null)
            {
                ToolStripMenuItem parent = (ToolStripMenuItem)item;
                parent.ShowDropDown();
                item = parent.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == subEntry);
            }
            menu.Close();
            item.PerformClick();
        }

        /// <summary>
        /// Renames the node's item as a user does with F2: the explorer gets the edited label
        /// </summary>
        public static void Rename(TreeNode node, string label)
        {
            Tree.SelectedNode = node;
            Call(Dock, "tvwOverview_KeyDown", Tree, new KeyEventArgs(Keys.F2));
            NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node, label);
            Call(Dock, "tvwOverview_BeforeLabelEdit", Tree, new NodeLabelEditEventArgs(node));
            Call(Dock, "tvwOverview_AfterLabelEdit", Tree, e);
            // The tree shows the label unless the edit was cancelled
            if (!e.CancelEdit)
                node.Text = label;
            if (node.IsEditing)
                node.EndEdit(true);
        }

        static ContextMenuStrip OpenMenu(TreeNode node)
        {
            ProjectTreeControl tree = Tree;
            // The explorer becomes the selection of the main window when it gets the focus
            Call(Dock, "OnEnter", EventArgs.Empty);
            // The right button goes down and up on the node, brought into view, as the tree gets it from the display
            node.EnsureVisible();
            IntPtr at = (IntPtr)((node.Bounds.Y + 2) << 16 | (node.Bounds.X + 2));
            Call(tree, "WndProc", Message.Create(tree.Handle, 0x204, (IntPtr)2, at));
            Call(tree, "WndProc", Message.Create(tree.Handle, 0x205, IntPtr.Zero, at));
            return (ContextMenuStrip)typeof(ProjectDockControl)
                .GetField("cmnContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Dock);
        }

        /// <summary>
        /// Drags the source node onto the target node with the mouse, as the explorer builds
        /// the drag data, and drops it if the target accepts it. Returns the effect shown.
        /// </summary>
        public static DragDropEffects Drag(TreeNodeBaseClass source, TreeNodeBaseClass target)
        {
            DragDropEffects allowed = DragDropEffects.All;
            DataObject data = new DataObject();
            ClipboardData clip = new ClipboardData();
            if (!source.DoDrag(clip, ref allowed))
                return DragDropEffects.None;
            data.SetData(clip.GetType(), clip);
            allowed |= DragDropEffects.Link;
            if (source is TreeNodeFullDataSetupFolder)
                data.SetData(source.GetType(), source.DataObject);
            else
                data.SetData(source.DataObject.GetType(), source.DataObject);

            ProjectTreeControl tree = Tree;
            Point point = tree.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));
            DragEventArgs e = new DragEventArgs(data, 0, point.X, point.Y, allowed, DragDropEffects.None);
            Call(Dock, "tvwProjects_DragOver", tree, e);
            if (e.Effect != DragDropEffects.None)
                Call(Dock, "tvwProjects_DragDrop", tree, e);
            return e.Effect;
        }

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return form.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary>
        /// Answers a name dialog with the name
        /// </summary>
        public static bool Name(Form form, string name)
        {
            NameChangeDialog dialog = form as NameChangeDialog;
            if (dialog == null)
                return false;
            dialog.NewName = name;
            Control<Button>(form, "btnOK").PerformClick();
            return true;
        }

        /// <summary>
        /// Answers a message box with OK, or Yes when it asks yes or no
        /// </summary>
        public static bool Confirm(Form form)
        {
            if (form.GetType().Name != "MessageBoxForm")
                return false;
            bool yesNo = Descendants(form).OfType<Button>().Any(b => b.DialogResult == DialogResult.Yes);
            form.DialogResult = yesNo ? DialogResult.Yes : DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Makes a firmware file of the test A2L (under the entry name given) and H86
        /// </summary>
        public static void MakeFirmware(string path, string a2lName, params string[] extraFiles)
        {
            using (ZipFile zip = ZipFile.Create(path))
            {
                zip.Password = MATProject.ZipPassword;
                zip.BeginUpdate();
                zip.Add(TestData.Path("ecu.a2l"), a2lName);
                zip.Add(TestData.Path("ecu.h86"), "ecu.h86");
                foreach (string file in extraFiles)
                    zip.Add(file, Path.GetFileName(file));
                zip.CommitUpdate();
            }
        }

        /// <summary>
        /// Picks the item's node of the given type in a target dialog and presses OK
        /// </summary>
        public static bool Target<T>(Form form, object item) where T : TreeNodeBaseClass
        {
            if (!(form is SelectTargetDialog))
                return false;
            TreeView tree = Control<TreeView>(form, "tvwOverview");
            tree.SelectedNode = All(tree.Nodes).OfType<T>().First(node => node.DataObject == item);
            return Ok(form);
        }

        /// <summary>
        /// The compare grid of a data setup dialog
        /// </summary>
        public static MATDataSetupCompareControl Grid(Form form)
        {
            return Control<MATDataSetupCompareControl>(form, "dgwMain");
        }

        /// <summary>
        /// The rows shown, by label
        /// </summary>
        public static CompareItem[] Rows(MATDataSetupCompareControl grid)
        {
            return grid.DataGrid.Rows.Cast<DataGridViewRow>().Select(row => (CompareItem)row.Tag).ToArray();
        }

        static DataGridViewRow Row(MATDataSetupCompareControl grid, string label)
        {
            return grid.DataGrid.Rows.Cast<DataGridViewRow>().First(row => ((CompareItem)row.Tag).Path == label);
        }

        /// <summary>
        /// Clicks the action cell of the label's row; as under Mono, the grid tells of the click
        /// before the selection moves to the cell
        /// </summary>
        public static void ClickAction(MATDataSetupCompareControl grid, string label)
        {
            DataGridViewCell cell = Row(grid, label).Cells["colAction"];
            Call(grid.DataGrid, "OnCellClick", new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex));
            grid.DataGrid.CurrentCell = cell;
        }

        /// <summary>
        /// Types a value into the label's source or destination cell; the licence check when the
        /// edit begins is passed by
        /// </summary>
        public static void Type(MATDataSetupCompareControl grid, string label, string text, bool dest = false)
        {
            DataGridViewCell cell = Row(grid, label).Cells[dest ? "colDestValue" : "colSourceValue"];
            cell.Value = text;
            Call(grid.DataGrid, "OnCellEndEdit", new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex));
        }

        /// <summary>
        /// Clicks a button of the grid's tool bar, or types into its search box (if it can be
        /// clicked into)
        /// </summary>
        public static void Tool(MATDataSetupCompareControl grid, string name, string text = null)
        {
            ToolStripItem item = Control<ToolStrip>(grid.FindForm(), "toolStrip1").Items[name];
            if (text != null && item.Width > 0)
                item.Text = text;
            else
                item.PerformClick();
        }

        /// <summary>
        /// Chooses the folder in a folder dialog and presses OK
        /// </summary>
        public static bool Folder(Form form, string path)
        {
            FieldInfo owner = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
            FolderBrowserDialog dialog = owner == null ? null : owner.GetValue(form) as FolderBrowserDialog;
            if (dialog == null)
                return false;
            dialog.SelectedPath = path;
            form.DialogResult = DialogResult.OK;
            return true;
        }

        /// <summary>
        /// Presses the dialog's OK button
        /// </summary>
        public static bool Ok(Form form)
        {
            ((Button)form.AcceptButton ?? Control<Button>(form, "btnOK")).PerformClick();
            return true;
        }

        /// <summary>
        /// Chooses the file in a file dialog and presses its Open or Save button
        /// </summary>
        public static bool File(Form form, string path)
        {
            ComboBox name = Descendants(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
            if (name == null)
                return false;
            name.Text = path;
            ((Button)form.AcceptButton).PerformClick();
            return true;
        }
    }
}
