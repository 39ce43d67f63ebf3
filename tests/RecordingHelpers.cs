using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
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
        /// <summary>
        /// A new project with the test firmware (its A2L text changed by a2l) and the simulated
        /// unit of tests/data/unit.hex attached and taken online in the Information window
        /// </summary>
        public static MATDataProvider Online(Func<string, string> a2l = null)
        {
            Action<ICSharpCode.SharpZipLib.Zip.ZipFile> extra = null;
            if (a2l != null)
            {
                string path = Path.Combine(Path.GetTempPath(), "mat-a2l-" + Guid.NewGuid().ToString("N") + ".a2l");
                File.WriteAllText(path, a2l(File.ReadAllText(TestData.Path("ecu.a2l"))));
                extra = zip => zip.Add(path, "ecu.a2l");
            }
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex", extra);
            DeviceHelpers.Click("btnToggleOnline");
            Ui.WaitFor(() => provider.Online && !Application.OpenForms.Cast<Form>().Any(f => f.Modal));
            return provider;
        }

        /// <summary>
        /// Shows the labels as gauges do, until each has had its first value from the unit. A
        /// recording of labels that are measured already starts without changing the unit's DAQ
        /// lists: reports still under way when the lists change are read in the new layout, where
        /// a label just added reads 0.
        /// </summary>
        public static void Show(MATDataProvider provider, params string[] labels)
        {
            HashSet<string> received = new HashSet<string>();
            Ui.Run(delegate
            {
                foreach (string label in labels)
                {
                    string name = label;
                    ((MATDataElement)provider.DataElements[name]).ValueChanged += delegate { received.Add(name); };
                }
            });
            Ui.WaitFor(() => received.Count == labels.Length);
        }

        public static MeasurementDockControl Dock
        {
            get { return (MeasurementDockControl)Ui.Window.Controls.Find("MeasurementDockControl", true).Single(); }
        }

        public static TreeView Tree
        {
            get { return Find<TreeView>(Dock, "tvwMeasurements"); }
        }

        /// <summary>Clicks a button (or a menu item of a drop-down button) of the Measurements window</summary>
        public static void Click(string name)
        {
            ToolStripItem item = Find<ToolStrip>(Dock, "tsmMeasurement").Items.Cast<ToolStripItem>()
                .SelectMany(i => new[] { i }.Concat((i as ToolStripDropDownItem)?.DropDownItems.Cast<ToolStripItem>() ?? new ToolStripItem[0]))
                .Single(i => i.Name == name);
            if (!item.Enabled || (item.OwnerItem != null && !item.OwnerItem.Enabled))
                throw new InvalidOperationException(name + " is disabled");
            item.PerformClick();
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

        /// <summary>Raises a control's event as Windows Forms does</summary>
        public static void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Makes a recording setup of the labels in the Measurements window: a new setup, the
        /// labels dropped on its worksheet, its folder and file-name template typed in
        /// </summary>
        public static RecordingSetup MakeSetup(MATDataProvider provider, string folder, string template, params string[] labels)
        {
            Project project = Ui.Run(() => provider.DeviceInstance.DeviceClass.Project);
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
