/*
 * Drives the program's COM surface the way a COM client would: the registered class factory, the
 * /regserver and /unregserver switches, and the Application with its documents, device classes,
 * instances, labels and events. Tests get the Application through ComClient. They build projects
 * with ComClient.MakeProject or DeviceHelpers.Attach, and join handlers to the non-public events
 * by reflection through ComClient.Advise. Calls into the program's objects are wrapped in Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MAT.COM;
using MAT.Data;
using MAT.Document;
using Microsoft.Win32;
using Xunit;

namespace MAT.Tests
{
    public class ComTests : IDisposable
    {
        /// <summary>
        /// Runs after every test, failed ones included, so the unit a test plugged in is switched
        /// off and a device change is raised before the next test starts.
        /// </summary>
        public void Dispose()
        {
            DeviceHelpers.Unplug();
        }

        [Fact]
        public void TheFactoryRegisteredAtStartRefusesWithoutTheLicence()
        {
            // The program must already be running with its main window before its class object is
            // looked up.
            Assert.NotNull(Ui.Window);
            // GetClassObject returns null when CoGetClassObject fails, so NotNull proves a factory
            // is registered for the Application's CLSID.
            Common.COM.IClassFactory factory = ComClient.GetClassObject(typeof(MAT.COM.Application));
            Assert.NotNull(factory);
            // Counted before the call so the check below looks only at dialogs that the refused
            // creation opens.
            int dialogs = Ui.Dialogs.Count;
            Guid iid = typeof(IApplication).GUID;
            IntPtr instance = IntPtr.Zero;
            // Without the licence the call must throw and leave the out pointer at zero, so the
            // client receives no object.
            Assert.ThrowsAny<Exception>(() => factory.CreateInstance(IntPtr.Zero, ref iid, out instance));
            Assert.Equal(IntPtr.Zero, instance);
            // The dialog may appear after CreateInstance has returned, so the test waits for the
            // count to rise instead of checking at once.
            Ui.WaitFor(() => Ui.Dialogs.Count > dialogs);
            // The newest dialog's text must contain the application's title.
            Assert.Contains(App.Properties.Resources.strAppTitle, Ui.Dialogs.Last());
        }

        [Fact]
        public void RegserverAndUnregserverWriteAndRemoveTheLocalServerKey()
        {
            // Must run before anything touches the registry, because Mono reads MONO_REGISTRY_PATH
            // on first use; this keeps the keys of this test in a fresh temp folder.
            ComClient.UseOwnRegistry();
            // Format "B" writes the CLSID in braces, giving CLSID\{...}\LocalServer32 under
            // HKEY_CLASSES_ROOT.
            string key = @"CLSID\" + typeof(MAT.COM.Application).GUID.ToString("B") + @"\LocalServer32";
            // Main returns 0 on success, and the key's default value must be the assembly path
            // wrapped in double quotes.
            Assert.Equal(0, App.Program.Main(new[] { "/regserver" }));
            using (RegistryKey server = Registry.ClassesRoot.OpenSubKey(key))
                Assert.Equal("\"" + typeof(MAT.COM.Application).Assembly.Location + "\"", server.GetValue(""));
            // After unregistering, OpenSubKey returns null because the LocalServer32 key is gone.
            Assert.Equal(0, App.Program.Main(new[] { "/unregserver" }));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
        }

        [Fact]
        public void ApplicationSavesAndOpensADocumentAndListsItsDeviceClassesAndInstances()
        {
            // A fresh document with one instance named Unit1, saved under a unique temp name so
            // repeated runs never collide.
            ComClient.MakeProject("Unit1");
            IApplication app = ComClient.Application;
            string path = Path.Combine(Path.GetTempPath(), "mat-com-" + Guid.NewGuid().ToString("N") + ".matdoc");
            Ui.Run(() => app.ActiveDocument.SaveAs(path));
            Assert.True(File.Exists(path));

            // Replaces the active document, so the open below must load the saved file back rather
            // than find it still active.
            Ui.NewDocument();
            List<string> changes = new List<string>();
            // Advised only after the new document exists, so the ActiveDocument change recorded
            // comes from OpenDocument and not from NewDocument.
            ComClient.Advise(app, "PropertyChanged", new MAT.COM.Application.PropertyChangedEventHandler((sender, name) => changes.Add(name)));
            Ui.Run(() => app.OpenDocument(path));
            Assert.Contains("ActiveDocument", changes);
            Assert.Equal(path, Ui.Run(() => app.ActiveDocument.FullName));
            // The reopened file must list exactly the test repository's device class and the
            // single Unit1 instance.
            Assert.Equal(new[] { TestRepository.DeviceClass }, Ui.Run(() => ((object[])app.DeviceClasses).Cast<IDeviceClass>().Select(c => c.Name).ToArray()));
            Assert.Equal(new[] { "Unit1" }, Ui.Run(() => ((object[])app.DeviceInstances).Cast<IDeviceInstance>().Select(d => d.Name).ToArray()));
        }

        [Fact]
        public void LabelsOfAnInstanceTakeValuesAndTextsOffline()
        {
            ComClient.MakeProject("Unit1");
            IApplication app = ComClient.Application;
            // Single fails if MakeProject left anything but one instance.
            IDeviceInstance device = Ui.Run(() => ((object[])app.DeviceInstances).Cast<IDeviceInstance>().Single());
            Ui.Run(() =>
            {
                ILabelDouble speed = (ILabelDouble)device.GetLabel("MaxSpeed");
                speed.Value = 120;
                Assert.Equal(120, speed.Value);
                // Setting Text parses it, so "80" becomes the numeric value 80.
                speed.Text = "80";
                Assert.Equal(80, speed.Value);
                ILabelArray curve = (ILabelArray)device.GetLabel("Curve");
                // Curve holds four elements; index 2 is the third.
                Assert.Equal(4, curve.Length);
                curve.SetValue(2, 7);
                Assert.Equal(7, curve.GetValue(2));
                ILabelAscii ident = (ILabelAscii)device.GetLabel("Ident_Serial");
                ident.Text = "SN42";
                Assert.Equal("SN42", ident.Text);
            });
        }

        [Fact]
        public void AnActivatedInstanceBecomesActiveAndItsObserversReportChanges()
        {
            DeviceInstance unit = ComClient.MakeProject("Unit1");
            IApplication app = ComClient.Application;
            List<string> changes = new List<string>();
            ComClient.Advise(app, "PropertyChanged", new MAT.COM.Application.PropertyChangedEventHandler((sender, name) => changes.Add(name)));
            // The same command the user interface uses to activate an instance; the Application
            // must raise ActiveDeviceInstance in response.
            Ui.Run(() => DeviceInstanceCommands.SetActive(unit, true));
            Assert.Contains("ActiveDeviceInstance", changes);
            Ui.Run(() =>
            {
                IDeviceInstance device = app.ActiveDeviceInstance;
                // The COM side hands out the document's own DeviceInstance object.
                Assert.Same(unit, device);
                Assert.Equal(MAT.Data.eConnectionStatus.Offline, device.ConnectionStatus);
                ILabelDouble speed = (ILabelDouble)device.GetLabel("MaxSpeed");
                // GetLabel returns a wrapper rather than the data setup item, yet its writes still
                // reach the item, as checked below.
                Assert.IsNotType<DataSetupItemDouble>(speed);
                List<string> reported = new List<string>();
                LabelObserver observer = speed.CreateObserver();
                observer.ValueChanged += label => reported.Add(label.Name);
                speed.Value = 50;
                // A new observer starts disabled and reports nothing until Enabled is set.
                Assert.Empty(reported);
                observer.Enabled = true;
                speed.Value = 60;
                Assert.Equal(new[] { "MaxSpeed" }, reported);
                // Reads the value back through the instance's data setup; 0 would mean the item is
                // missing or is not a double label.
                Assert.Equal(60, unit.DataSetup.GetItem("MaxSpeed") is ILabelDouble item ? item.Value : 0);
                observer.Dispose();
                speed.Value = 70;
                // After Dispose the observer stays silent, so only the earlier MaxSpeed report
                // remains.
                Assert.Single(reported);
            });
        }
    
        [Fact]
        public void TheActiveInstanceGoesOnlineAndItsLabelsAreReadAndWrittenOnTheUnit()
        {
            // Attach plugs a unit and waits until a device instance has a connection.
            MATDataProvider provider = DeviceHelpers.Attach("unit.hex");
            IApplication app = ComClient.Application;
            List<string> asked = new List<string>();
            MAT.COM.Application.DialogOpeningEventHandler answer =
                (IApplication sender, string name, ref bool show, ref MAT.COM.DialogResult result) =>
                {
                    asked.Add(name);
                    // Suppresses the dialog and answers Yes, as a COM client would, so the test
                    // never blocks on a modal window.
                    show = false;
                    result = MAT.COM.DialogResult.Yes;
                };
            ComClient.Advise(app, "DialogOpening", answer);
            try
            {
                IDeviceInstance device = Ui.Run(() => app.ActiveDeviceInstance);
                List<double> speeds = new List<double>();
                Ui.Run(() =>
                {
                    // Enabled before going online so the cyclic EngineSpeed values that follow
                    // Online are caught.
                    LabelObserver observer = device.GetLabel("EngineSpeed").CreateObserver();
                    observer.ValueChanged += label => speeds.Add(((ILabelDouble)label).Value);
                    observer.Enabled = true;
                    device.Online = true;
                });
                // Going online asks exactly one question, DataSetupOnConnect; with Yes, MaxSpeed
                // reads the unit's 10.0 (raw 100).
                Assert.Equal(new[] { "DataSetupOnConnect" }, asked);
                Assert.Equal(MAT.Data.eConnectionStatus.Online, Ui.Run(() => device.ConnectionStatus));
                Assert.Equal(10.0, Ui.Run(() => ((ILabelDouble)device.GetLabel("MaxSpeed")).Value));
                // EngineSpeed's raw 3000 on the unit reads as 300.0, the same tenths scale as
                // MaxSpeed.
                Ui.WaitFor(() => speeds.Contains(300.0));
                Ui.Run(() => ((ILabelDouble)device.GetLabel("MaxSpeed")).Value = 17.5);
                // Written online, 17.5 lands in the unit as raw 175, low byte first: {175, 0}.
                Assert.Equal(new byte[] { 175, 0 }, DeviceHelpers.Memory(provider, 0x20010, 2));
                Ui.Run(() => device.Online = false);
                Assert.False(Ui.Run(() => device.Online));
            }
            finally
            {
                // the client goes; later dialogs are the user's again
                ComClient.Advise(app, "DialogOpening", answer, false);
            }
        }
    }
}
