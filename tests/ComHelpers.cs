using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using MAT.Document;

namespace MAT.Tests
{
    /// <summary>
    /// What a COM client of the program uses: the class object that the program registered with
    /// the ole32 stand-in, and the Application as its factory creates it, past the licence check.
    /// </summary>
    static class ComClient
    {
        static readonly Guid IID_IClassFactory = new Guid("00000001-0000-0000-C000-000000000046");
        const uint CLSCTX_LOCAL_SERVER = 4;

        [DllImport("libole32stub.so")]
        static extern int CoGetClassObject(ref Guid rclsid, uint dwClsContext, IntPtr pvReserved, ref Guid riid, out IntPtr ppv);

        /// <summary>
        /// The class factory registered for the class, or null with none
        /// </summary>
        public static Common.COM.IClassFactory GetClassObject(Type classType)
        {
            Guid clsid = classType.GUID;
            Guid iid = IID_IClassFactory;
            IntPtr unknown;
            if (CoGetClassObject(ref clsid, CLSCTX_LOCAL_SERVER, IntPtr.Zero, ref iid, out unknown) != 0)
                return null;
            try { return (Common.COM.IClassFactory)Marshal.GetObjectForIUnknown(unknown); }
            finally { Marshal.Release(unknown); }
        }

        /// <summary>
        /// Points Mono's registry, which it keeps in files, at a new temporary folder; it reads
        /// the variable when the registry is first used
        /// </summary>
        public static void UseOwnRegistry()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mat-registry-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
        }

        static MAT.COM.Application mApplication;

        /// <summary>
        /// The one Application, created on the UI thread with the public constructor, as
        /// SingletonClassFactory creates it once the licence is there
        /// </summary>
        public static MAT.COM.IApplication Application
        {
            get
            {
                if (mApplication == null)
                    mApplication = Ui.Run(() => new MAT.COM.Application());
                return mApplication;
            }
        }
    
        /// <summary>
        /// Joins a handler to an event of a COM class by name, as COM's connection points do for a
        /// client's sink (the events are not public to .NET callers)
        /// </summary>
        public static void Advise(object source, string eventName, Delegate handler, bool advise = true)
        {
            EventInfo info = source.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            (advise ? info.GetAddMethod(true) : info.GetRemoveMethod(true)).Invoke(source, new object[] { handler });
        }

        /// <summary>
        /// A new document whose project holds the test firmware and one device instance of it
        /// </summary>
        public static DeviceInstance MakeProject(string instanceName)
        {
            Project project = Ui.NewDocument();
            TestRepository.Make(new[] { "FW1" });
            DeviceClass deviceClass = TestRepository.AddToProject(project);
            return Ui.Run(delegate
            {
                Firmware firmware = deviceClass.FirmwareList.Single();
                return firmware.CreateDeviceInstance(instanceName, firmware.DefaultDataSetup);
            });
        }
    }
}
