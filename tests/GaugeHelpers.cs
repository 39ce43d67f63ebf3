using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common.Controls;
using ICSharpCode.SharpZipLib.Zip;
using MAT.Document;
using MAT.GuiLayer;

namespace MAT.Tests
{
    /// <summary>
    /// A display firmware for the tests, TestDisplay/GDU1 with tests/data/display.a2l and
    /// display.h86 (display IF_DATA, display tables over three data pages, two display
    /// measurements); the toolbox; user input on controls.
    /// </summary>
    static class GaugeHelpers
    {
        public const string DisplayClass = "TestDisplay";

        /// <summary>
        /// Makes a repository that holds only this firmware, made of the A2L (its text changed by
        /// edit) and H86 files of tests/data
        /// </summary>
        public static void MakeFirmware(string deviceClass, string name, string a2lFile, string h86File, Func<string, string> edit = null)
        {
            string folder = Path.Combine(TestRepository.Make(new string[0]), deviceClass);
            Directory.CreateDirectory(folder);
            string a2l = Path.Combine(folder, a2lFile);
            File.WriteAllText(a2l, (edit ?? (text => text))(File.ReadAllText(TestData.Path(a2lFile))));
            using (ZipFile zip = ZipFile.Create(Path.Combine(folder, name + FirmwareInformation.FileExtension)))
            {
                zip.Password = MATProject.ZipPassword;
                zip.BeginUpdate();
                zip.Add(a2l, a2lFile);
                zip.Add(TestData.Path(h86File), h86File);
                zip.CommitUpdate();
            }
        }

        /// <summary>
        /// Adds the display firmware (its A2L text changed by edit) to the project through the
        /// device class dialog as a user ticks it, and returns it once loaded
        /// </summary>
        public static DisplayFirmware AddDisplayFirmware(Project project, Func<string, string> edit = null)
        {
            MakeFirmware(DisplayClass, "GDU1", "display.a2l", "display.h86", edit);
            Ui.Answer = form =>
            {
                TreeView tree = form.Controls.Find("tvwSelectionTree", true).OfType<TreeView>().FirstOrDefault();
                if (tree == null)
                    return false;
                tree.Nodes.Cast<TreeNode>().Single(node => node.Text == DisplayClass).Checked = true;
                form.Controls.Find("btnOk", true).OfType<Button>().First().PerformClick();
                return true;
            };
            try
            {
                Ui.Run(() => DeviceClassCreateDialog.Show(project));
            }
            finally
            {
                Ui.Answer = null;
            }
            DisplayFirmware firmware = Ui.Run(() => (DisplayFirmware)project.GetDeviceClass(DisplayClass).FirmwareList.Single());
            Ui.WaitFor(() => firmware.A2LFileLoaded);
            return firmware;
        }

        /// <summary>
        /// The entries of the toolbox window
        /// </summary>
        public static IToolListItem[] Toolbox()
        {
            ToolboxDockControl toolbox = MATPlugin.MainView.SandDockManager.GetDockControls()
                .SelectMany(window => window.Controls.OfType<ToolboxDockControl>()).Single();
            return toolbox.NavigationBar.Controls.Cast<Control>()
                .SelectMany(category => category.Controls[0].Controls.OfType<IToolListItem>()).ToArray();
        }

        public static ToolStripItem MenuItem(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Name == name)
                    return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                ToolStripItem found = dropDown == null ? null : MenuItem(dropDown.DropDownItems, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A button of one of the control's tool strips
        /// </summary>
        public static ToolStripItem Button(Control control, string name)
        {
            return All(control).OfType<ToolStrip>().Select(strip => MenuItem(strip.Items, name)).First(item => item != null);
        }

        public static T Find<T>(Control control, string name) where T : Control
        {
            return control.Controls.Find(name, true).OfType<T>().Single();
        }

        static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(All(child)));
        }

        /// <summary>
        /// The user drags with the left button from one point to the other (client coordinates at
        /// the start); the mouse events come in the control's coordinates of the moment
        /// </summary>
        public static void Drag(Control control, Point from, Point to)
        {
            Point start = control.PointToScreen(from), end = control.PointToScreen(to);
            Mouse(control, "OnMouseMove", MouseButtons.None, start);
            Mouse(control, "OnMouseDown", MouseButtons.Left, start);
            Mouse(control, "OnMouseMove", MouseButtons.Left, new Point((start.X + end.X) / 2, (start.Y + end.Y) / 2));
            Mouse(control, "OnMouseMove", MouseButtons.Left, end);
            Mouse(control, "OnMouseUp", MouseButtons.Left, end);
        }

        static void Mouse(Control control, string method, MouseButtons button, Point screen)
        {
            Point p = control.PointToClient(screen);
            Raise(control, method, new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, p.X, p.Y, 0));
        }

        /// <summary>
        /// Data elements of the data element list dragged onto the control and dropped at the client
        /// point
        /// </summary>
        public static void DropElements(Control control, Point at, params object[] elements)
        {
            Point screen = control.PointToScreen(at);
            IDataObject data = new DataObject("IDataElement[]", elements.Cast<MAT.Data.IDataElement>().ToArray());
            foreach (string step in new[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
                Raise(control, step, new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        public static void Key(Control control, Keys key)
        {
            Raise(control, "OnKeyDown", new KeyEventArgs(key));
        }

        static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }
    }
}
