using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using MAT.Document;

namespace MAT.Tests
{
    /// <summary>
    /// A firmware repository made for the tests: TestClass/FW1.mata2l holds tests/data/ecu.a2l
    /// and ecu.h86, zipped with the program's own password constant as it stands.
    /// </summary>
    static class TestRepository
    {
        public const string DeviceClass = "TestClass";

        /// <summary>
        /// Makes a new repository folder with the firmware files named, points the settings at it
        /// and returns its path. extra adds more entries to each firmware zip.
        /// </summary>
        public static string Make(string[] firmwareNames, Action<ZipFile> extra = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "mat-repository-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, DeviceClass));
            foreach (string name in firmwareNames)
                MakeFirmware(Path.Combine(Path.Combine(folder, DeviceClass), name + FirmwareInformation.FileExtension), extra);
            App.Properties.Settings.Current.FirmwareRepository = folder;
            return folder;
        }

        public static void MakeFirmware(string path, Action<ZipFile> extra = null)
        {
            using (ZipFile zip = ZipFile.Create(path))
            {
                zip.Password = MATProject.ZipPassword;
                zip.BeginUpdate();
                zip.Add(TestData.Path("ecu.a2l"), "ecu.a2l");
                zip.Add(TestData.Path("ecu.h86"), "ecu.h86");
                if (extra != null)
                    extra(zip);
                zip.CommitUpdate();
            }
        }

        /// <summary>
        /// Adds every firmware of the repository to the project through the device class dialog,
        /// as a user ticks them and presses OK, and waits for the firmware to be loaded.
        /// </summary>
        public static DeviceClass AddToProject(Project project)
        {
            Ui.Answer = form =>
            {
                TreeView tree = form.Controls.Find("tvwSelectionTree", true).OfType<TreeView>().FirstOrDefault();
                if (tree == null)
                    return false;
                foreach (TreeNode node in tree.Nodes)
                    node.Checked = true;
                form.Controls.Find("btnOk", true).OfType<Button>().First().PerformClick();
                return true;
            };
            try
            {
                Ui.Run(() => MAT.GuiLayer.DeviceClassCreateDialog.Show(project));
            }
            finally
            {
                Ui.Answer = null;
            }
            DeviceClass deviceClass = Ui.Run(() => project.GetDeviceClass(DeviceClass));
            foreach (Firmware firmware in Ui.Run(() => deviceClass.FirmwareList.ToArray()))
                Ui.WaitFor(() => firmware.A2LFileLoaded);
            return deviceClass;
        }
    }
}
