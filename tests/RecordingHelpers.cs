using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Common.A2L;
using MAT.Data;
using MAT.Document;
using MAT.GuiLayer;

namespace MAT.Tests
{
    /// <summary>
    /// The steps of the recording tests as a user takes them: the simulated control unit online,
    /// the Measurements window's buttons, drops and edits on the measurement worksheet, and the
    /// recording file read back (its format is described in stubs/native/BmsFileWriter.c).
    /// </summary>
    static class RecordingHelpers
    {
        public const string Image = "ecu.h86";

        /// <summary>
        /// A new document with the test firmware (its A2L text changed by a2l), the simulated unit
        /// plugged in and taken online as a user does, the merge dialog answered with OK
        /// </summary>
        public static MATDataProvider Online(Func<string, string> a2l = null)
        {
            // Messages go to the main window's message list (a test may have made one of its own)
            Ui.Run(() => Common.LogEntry.SystemLogListView = Find<ListView>(Ui.Window, "lvwMessages"));
            Project project = Ui.NewDocument();
            Action<ICSharpCode.SharpZipLib.Zip.ZipFile> extra = null;
            if (a2l != null)
            {
                string path = Path.Combine(Path.GetTempPath(), "mat-a2l-" + Guid.NewGuid().ToString("N") + ".a2l");
                File.WriteAllText(path, a2l(File.ReadAllText(TestData.Path("ecu.a2l"))));
                extra = zip => zip.Add(path, "ecu.a2l");
            }
            TestRepository.Make(new[] { "FW1" }, extra);
            TestRepository.AddToProject(project);
            Plug(Image);
            MATDataProvider provider = null;
            Ui.WaitFor(() => { if (project.DeviceInstances.Count > 0 && MATPlugin.PlugIn.CurrentDataProvider != null && MATPlugin.PlugIn.CurrentDataProvider.IDataProvider == null) MATPlugin.PlugIn.CurrentDataProvider.Open(MATPlugin.PlugIn.CurrentDataProvider.Url); /*TEMP*/
                return (provider = project.DeviceInstances.Select(d => d.DataProvider as MATDataProvider).FirstOrDefault()) != null
                && provider.Connection != null; });
            Ui.Answer = form =>
            {
                if (!(form is DataSetupCompareDialog))
                    return false;
                form.Controls.Find("btnOK", true).OfType<Button>().First().PerformClick();
                return true;
            };
            try
            {
                Ui.Run(() => { try { provider.Online = true; } catch (Exception) { } /*TEMP*/ });
                Ui.WaitFor(() => provider.Online);
            }
            finally
            {
                Ui.Answer = null;
            }
            try { Ui.WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.Modal)); } catch (TimeoutException) { throw new Exception(string.Join(" ; ", Ui.Dialogs) + " ## " + Ui.Run(() => string.Join(";", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + f.Text + " " + f.Modal + " " + f.Visible + " disp=" + f.IsDisposed + " h=" + f.IsHandleCreated + " dr=" + f.DialogResult + " tv=" + string.Join(",", f.Controls.Find("tvwSelectionTree", true).OfType<TreeView>().SelectMany(t => t.Nodes.Cast<TreeNode>()).Select(n => n.Text + n.Checked)))))); }
            return provider;
        }

        /// <summary>Unplugs the unit, so that later tests find none</summary>
        public static void Unplug()
        {
            Environment.SetEnvironmentVariable("MAT_SIMULATED_ECU", null);
            Ui.Run(() => MAT.Comm.PlugNPlay.PlugNPlayApi.RaiseOnDeviceChange(new IntPtr(7), IntPtr.Zero));
        }

        static void Plug(string image)
        {
            string path = Path.Combine(Path.GetTempPath(), "mat-ecu-" + Guid.NewGuid().ToString("N") + ".hex");
            File.Copy(TestData.Path(image), path);
            Environment.SetEnvironmentVariable("MAT_SIMULATED_ECU", path);
            Ui.Run(() => MAT.Comm.PlugNPlay.PlugNPlayApi.RaiseOnDeviceChange(new IntPtr(7), IntPtr.Zero));
        }

        /// <summary>The texts of the program's message log</summary>
        public static string[] Messages()
        {
            return Ui.Run(() => Common.LogEntry.SystemLogListView.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
        }

        /// <summary>The bytes of the unit's memory image at the address, as the firmware's A2L lays it out</summary>
        public static byte[] Memory(MATDataProvider provider, int address, int size)
        {
            A2LModule module = provider.DeviceInstance.A2LModule;
            MemoryPage page = H86File.Load(TestData.Open(Image), module, true).Single(p => p.IsValidAddress(address));
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++)
                bytes[i] = (byte)page.ReadUInt8(address + i);
            return bytes;
        }

        public static MeasurementDockControl Dock
        {
            get { return (MeasurementDockControl)Ui.Window.Controls.Find("MeasurementDockControl", true).Single(); }
        }

        /// <summary>Clicks a button (or a menu item of a drop-down button) of the Measurements window</summary>
        public static void Click(string name)
        {
            ToolStrip toolStrip = (ToolStrip)Dock.Controls.Find("tsmMeasurement", true).Single();
            ToolStripItem item = toolStrip.Items.Cast<ToolStripItem>()
                .SelectMany(i => new[] { i }.Concat((i as ToolStripDropDownItem)?.DropDownItems.Cast<ToolStripItem>() ?? new ToolStripItem[0]))
                .Single(i => i.Name == name);
            if (!item.Enabled || (item.OwnerItem != null && !item.OwnerItem.Enabled))
                throw new InvalidOperationException(name + " is disabled");
            item.PerformClick();
        }

        public static TreeView Tree
        {
            get { return (TreeView)Dock.Controls.Find("tvwMeasurements", true).Single(); }
        }

        /// <summary>The measurement worksheet shown for the setup</summary>
        public static MeasurementWorksheetControl Worksheet(RecordingSetup setup)
        {
            return Ui.Window.Controls.Find("MeasurementWorksheetControl", true).Cast<MeasurementWorksheetControl>()
                .Single(c => ((MeasurementWorksheet)((IWorksheetControl)c).Worksheet).MeasurementSetup == setup);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>Drops labels dragged from the data element list on the control</summary>
        public static void Drop(Control target, params IDataElement[] elements)
        {
            DataObject data = new DataObject("IDataElement[]", elements);
            Raise(target, "OnDragEnter", new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.None));
            Raise(target, "OnDragDrop", new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        public static void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Makes a recording setup of the labels through the Measurements window: a new setup,
        /// the labels dropped on its worksheet, its folder and file-name template typed in
        /// </summary>
        public static RecordingSetup MakeSetup(MATDataProvider provider, string folder, string template, params string[] labels)
        {
            Project project = provider.DeviceInstance.DeviceClass.Project;
            Ui.Run(() => Click("tsbAddMeasurement"));
            RecordingSetup setup = Ui.Run(() => project.RecordingSetupFolder.Folders.SelectMany(f => f.Items).Last());
            Ui.Run(delegate
            {
                MeasurementWorksheetControl worksheet = Worksheet(setup);
                Drop(Find<DataGridView>(worksheet, "dgwMeasurementScalarLabels"), labels.Select(l => provider.DataElements[l]).ToArray());
                Find<TextBox>(worksheet, "edlFolder").Text = folder;
                Find<ComboBox>(worksheet, "cmbFileName").Text = template;
            });
            return setup;
        }

        /// <summary>A recording file as the BmsFileWriter stand-in writes it</summary>
        public class RecordingFile
        {
            public string Schema;
            public List<string> Blocks = new List<string>();
            public List<KeyValuePair<string, byte[]>> Records = new List<KeyValuePair<string, byte[]>>();
            public bool Closed;

            public IEnumerable<byte[]> Data(string block)
            {
                return Records.Where(r => r.Key == block).Select(r => r.Value);
            }

            public static RecordingFile Read(string path)
            {
                RecordingFile file = new RecordingFile();
                using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
                {
                    if (Encoding.ASCII.GetString(reader.ReadBytes(8)) != "BMSSTUB1")
                        throw new InvalidDataException(path);
                    file.Schema = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadInt32()));
                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        char tag = (char)reader.ReadByte();
                        if (tag == 'E')
                        {
                            file.Closed = true;
                            break;
                        }
                        int index = reader.ReadUInt16();
                        byte[] bytes = reader.ReadBytes(reader.ReadInt32());
                        if (tag == 'B')
                            file.Blocks.Add(Encoding.UTF8.GetString(bytes));
                        else
                            file.Records.Add(new KeyValuePair<string, byte[]>(file.Blocks[index], bytes));
                    }
                }
                return file;
            }
        }
    }
}
