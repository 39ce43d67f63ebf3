using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MAT.Comm;
using MAT.Comm.PlugNPlay;
using MAT.Data;
using MAT.Document;
using MAT.GuiLayer;

namespace MAT.Tests
{
    /// <summary>
    /// The simulated control unit of the HIDLibrary stand-in as the program meets it: MAT_SIMULATED_ECU
    /// names its memory image (a copy of one under tests/data), and a device change makes the program
    /// scan, as Windows' WM_DEVICECHANGE does. Also the Information window's toolbar, used as a user
    /// uses it.
    /// </summary>
    static class DeviceHelpers
    {
        /// <summary>
        /// A new project with the test firmware (extra adds entries to its file) and a plugged unit
        /// with the given memory image; returns the data provider of the device instance the
        /// program attached the unit to.
        /// </summary>
        public static MATDataProvider Attach(string image, Action<ICSharpCode.SharpZipLib.Zip.ZipFile> extra = null)
        {
            // the program's message log, which a test may have pointed elsewhere
            Ui.Run(() => Common.LogEntry.SystemLogListView = All(Ui.Window).OfType<Common.Controls.LogDockControl>().Single()
                .Controls.Find("lvwMessages", true).OfType<ListView>().Single());
            TestRepository.Make(new[] { "FW1" }, extra);
            Project project = Ui.NewDocument();
            TestRepository.AddToProject(project);
            Plug(image);
            Ui.WaitFor(() => project.DeviceInstances.Any(unit => Connection(unit) != null));
            return Ui.Run(() => (MATDataProvider)project.DeviceInstances.Single().DataProvider);
        }

        public static IConnection Connection(DeviceInstance unit)
        {
            MATDataProvider provider = unit.DataProvider as MATDataProvider;
            return provider == null ? null : provider.Connection;
        }

        static string mImage;

        /// <summary>Plugs in a unit whose memory is a copy of the image (the unit plugged before goes)</summary>
        public static void Plug(string image)
        {
            mImage = Path.Combine(Path.GetTempPath(), "mat-ecu-" + Guid.NewGuid().ToString("N") + ".hex");
            File.Copy(TestData.Path(image), mImage);
            SwitchOn();
            DeviceChange();
        }

        /// <summary>The unit plugged last answers again</summary>
        public static void SwitchOn()
        {
            Environment.SetEnvironmentVariable("MAT_SIMULATED_ECU", mImage);
        }

        /// <summary>The unit goes silent; its USB device stays until the next device change</summary>
        public static void SwitchOff()
        {
            Environment.SetEnvironmentVariable("MAT_SIMULATED_ECU", null);
        }

        public static void Unplug()
        {
            SwitchOff();
            DeviceChange();
        }

        static void DeviceChange()
        {
            // DBT_DEVNODES_CHANGED
            Ui.Run(() => PlugNPlayApi.RaiseOnDeviceChange(new IntPtr(7), IntPtr.Zero));
        }

        /// <summary>
        /// Clicks an item of the Information window's toolbar, leaving the progress dialog to close
        /// itself and answering the merge dialog of going online with OK
        /// </summary>
        public static void Click(string name)
        {
            Ui.Answer = form =>
            {
                if (form is DataSetupCompareDialog)
                    form.Controls.Find("btnOK", true).OfType<Button>().Single().PerformClick();
                return form is ProgressDialog || form is DataSetupCompareDialog;
            };
            try
            {
                Ui.Run(() => Item(name).PerformClick());
            }
            finally
            {
                Ui.Answer = null;
            }
        }

        public static ToolStripItem Item(string name)
        {
            InfoDockControl info = All(Ui.Window).OfType<InfoDockControl>().Single();
            return Items(info.Controls.Find("toolStrip1", true).OfType<ToolStrip>().Single().Items).Single(item => item.Name == name);
        }

        static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                ToolStripDropDownItem dropDown = item as ToolStripDropDownItem;
                if (dropDown != null)
                    foreach (ToolStripItem child in Items(dropDown.DropDownItems))
                        yield return child;
            }
        }

        static IEnumerable<Control> All(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(All));
        }

        /// <summary>Bytes of the unit's memory, read through the program's connection</summary>
        public static byte[] Memory(MATDataProvider provider, int address, int length)
        {
            byte[] data = new byte[length];
            Ui.Run(() => Xunit.Assert.True(provider.Connection.Upload(address, data)));
            return data;
        }

        public static DataSetupItemDouble Scalar(MATDataProvider provider, string name)
        {
            return (DataSetupItemDouble)provider.DataSetup.Find(name);
        }

        public static DataSetupItemArray Array(MATDataProvider provider, string name)
        {
            return (DataSetupItemArray)provider.DataSetup.Find(name);
        }

        /// <summary>The texts of the program's message log</summary>
        public static string[] Messages()
        {
            return Ui.Run(() => Common.LogEntry.SystemLogListView.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
        }
    }
}
