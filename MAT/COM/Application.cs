/*
 * Exposes the main window, the active document, the project's device and recording data and
 * recording control to COM clients, and relays application events back to them. The constructor
 * subscribes to window, plug-in and framework events. The handlers turn those into this object's
 * PropertyChanged, DialogOpening and Quit events. Closing the main window detaches every handler
 * before Quit is raised. Getters read live state on each call. Calls that change the document or
 * recording state run through MATPlugin.CallSync.
 */
using Common.COM;
using Common.Framework;
using Common.Framework.Licensing;
using MAT.Data;
using MAT.Document;
using MAT.Recording;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/// <summary>
/// Implemented by a COM Object.
/// </summary>

namespace MAT.COM
{
    /// <summary>
    /// The class factory attribute routes COM activation through SingletonClassFactory, so clients
    /// share one instance; ComSourceInterfaces publishes IApplicationEvents as the outgoing event
    /// interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IApplication))]
    [ComVisible(true)]
    [Guid("864D3746-779F-413A-AB4D-D02F6BEFBEA7")]
    [ComClassFactory(ClassType = typeof(Application), ClassFactoryType = typeof(SingletonClassFactory<Application, IApplication>))]
    [ProgId("MegaApplicationTool.Application")]
    [ComSourceInterfaces(typeof(IApplicationEvents))]
    public class Application : IApplication
    {
        #region COM Registration

        /// <summary>
        /// Called by RegAsm. Retained in Release mode.
        /// </summary>
        /// <param name="t"></param>
        [ComRegisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Register(Type t) { try { COMHelper.RegasmRegisterLocalServer(t); } catch (Exception ex) { Console.WriteLine(ex.Message); throw ex; } }

        /// <summary>
        /// Called by RegAsm. Retained in Release mode.
        /// </summary>
        /// <param name="t"></param>
        [ComUnregisterFunction]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void Unregister(Type t) { try { COMHelper.RegasmUnregisterLocalServer(t); } catch (Exception ex) { Console.WriteLine(ex.Message); throw ex; } }

        #endregion

        /// <summary>
        /// Constructor must be public to instantiate through COM
        /// </summary>
        public Application()
        {
            // These handlers are attached to shared instances, so they stay attached until
            // MainWindow_FormClosed removes each of them.
            MainWindow.FormClosed += new FormClosedEventHandler(MainWindow_FormClosed);
            MainWindow.DocumentChanged += new EventHandler(MainWindow_DocumentChanged);
            MATPlugin.PlugIn.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PlugIn_PropertyChanged);
            FrameworkManager.DialogOpening += new EventHandler<DialogOpeningEventArgs>(FrameworkManager_DialogOpening);
        }

#pragma warning disable 67

        /// <summary>
        /// Forwards a framework dialog notification to COM subscribers, who may change ShowDialog
        /// and the result by reference; the result is converted to the Windows Forms type and back
        /// so their changes reach the framework's arguments.
        /// </summary>
        private void FrameworkManager_DialogOpening(object sender, DialogOpeningEventArgs e)
        {
            // With no subscriber the framework's arguments are left exactly as they arrived.
            if (DialogOpening != null)
            {
                var dlgResult = (DialogResult)e.DialogResult;
                DialogOpening(this, e.DialogName, ref e.ShowDialog, ref dlgResult);
                e.DialogResult = (System.Windows.Forms.DialogResult)dlgResult;
            }
        }

        /// <summary>
        /// These private events back the IApplicationEvents source interface, whose members COM
        /// interop matches to events by name.
        /// </summary>
        private event PropertyChangedEventHandler PropertyChanged;
        private event QuitEventHandler Quit;
        private event DialogOpeningEventHandler DialogOpening;

#pragma warning restore 67
        /// <summary>
        /// Kept out of COM so that only the event source interface, not these delegate types, is
        /// exported.
        /// </summary>
        [ComVisible(false)]
        public delegate void PropertyChangedEventHandler(IApplication sender, string propertyName);
        [ComVisible(false)]
        public delegate void QuitEventHandler(IApplication sender);
        [ComVisible(false)]
        public delegate void DialogOpeningEventHandler(IApplication sender, string dialogName, ref bool showDialog, ref DialogResult dialogResult);

        #region IApplication Members

        /// <summary>
        /// Re-publishes the plug-in's change under the COM property name; any other property name
        /// is ignored.
        /// </summary>
        private void PlugIn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentDeviceInstance":
                    OnPropertyChanged("ActiveDeviceInstance");
                    break;
            }       
        }

        /// <summary>
        /// Any document switch in the main window is reported as a change of ActiveDocument.
        /// </summary>
        private void MainWindow_DocumentChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("ActiveDocument");      
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, propertyName);
        }

        /// <summary>
        /// Detaches every handler added in the constructor, so no further events are relayed once
        /// the window is gone, and only then tells COM clients the application is quitting.
        /// </summary>
        private void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            MainWindow.FormClosed		-= new FormClosedEventHandler(MainWindow_FormClosed);
            MainWindow.DocumentChanged	-= new EventHandler(MainWindow_DocumentChanged);
            MATPlugin.PlugIn.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(PlugIn_PropertyChanged);
            FrameworkManager.DialogOpening			-= new EventHandler<DialogOpeningEventArgs>(FrameworkManager_DialogOpening);

            if (Quit != null)
                Quit(this);
        }

        /// <summary>
        /// Looked up on every access rather than cached, so it always reflects
        /// App.MainWindow.Instance at that moment.
        /// </summary>
        private App.MainWindow MainWindow
        {
            [DebuggerStepperBoundary]  
            get { return App.MainWindow.Instance; }
        }


        public bool Visible
        {
            [DebuggerStepperBoundary]  
            get { return MainWindow.Visible; }
            [DebuggerStepperBoundary]  
            set { MainWindow.Visible = value; }
        }

        public IDocument ActiveDocument
        {
            [DebuggerStepperBoundary]  
            get
            {
                MAT.Document.Document document = MainWindow.Document;
                // A document that is still being created or is being destroyed is reported as
                // null, so clients only ever receive a fully created document.
                return document != null && document.Created && !document.Creating && !document.Destroying ? document : (IDocument)null;
            }
        }

        /// <summary>
        /// Gets the current instance (COM interop doesn't want to use the generic interface type, which is what this would
        /// look like otherwise). 
        /// </summary>
        public IDeviceInstance ActiveDeviceInstance
        {
            [DebuggerStepperBoundary]  
            get
            {
                // With no usable active document there is no meaningful device instance, so null
                // is returned even if the plug-in holds one.
                if (this.ActiveDocument == null)
                    return null;
                else
                    return MATProject.MATPlugin.CurrentDeviceInstance;
            }
        }

        /// <summary>
        /// Each call returns a fresh array typed as object, so COM receives it as a VARIANT holding
        /// an array snapshot of the project's collection.
        /// </summary>
        public object DeviceClasses
        {
            [DebuggerStepperBoundary]  
            get
            {
                return MATProject.MATPlugin.Project.DeviceClasses.ToArray();
            }
        }

        public object DeviceInstances
        {
            [DebuggerStepperBoundary]  
            get
            {
                return MATProject.MATPlugin.Project.DeviceInstances.ToArray();
            }
        }

        public object RecordingSetups
        {
            [DebuggerStepperBoundary]  
            get
            {
                // The capacity of 16 is only an initial size; the list grows if the folder
                // enumerates more setups.
                List<RecordingSetup> recordingSetups = new List<RecordingSetup>(16);
                MATProject.MATPlugin.Project.RecordingSetupFolder.EnumRecordingSetups(recordingSetups);
                return recordingSetups.ToArray();
            }
        }

        public void Close()
        {
            MainWindow.Close();
        }

        /// <summary>
        /// The file is opened on the calling thread, and only the assignment to the window runs
        /// through CallSync; a null result from Open leaves the current document untouched.
        /// </summary>
        public void OpenDocument(string filename)
        {
            MAT.Document.Document doc = MAT.Document.Document.Open(filename);
            if (doc != null)
                MATPlugin.CallSync(o => MainWindow.Document = doc);
        }

        /// <summary>
        /// If the device is not a MAT DeviceInstance or its data provider cannot record, the call
        /// returns silently without starting anything.
        /// </summary>
        public void StartRecording(IDeviceInstance _deviceInstance, IRecordingSetup iRecordingSetup, eConnectionTarget connectionTarget)
        {
            MATPlugin.CallSync(delegate(object o)
            {
                MAT.Document.DeviceInstance deviceInstance = _deviceInstance as MAT.Document.DeviceInstance;
                IRecordingProvider recordingProvider = deviceInstance == null ? null : deviceInstance.DataProvider as IRecordingProvider;
                RecordingSetup recordingSetup = iRecordingSetup as RecordingSetup;
                if (recordingProvider == null)
                    return;
                var url = recordingSetup.BuildUrl(connectionTarget);
                RecordingManager.StartRecorder(recordingProvider, recordingSetup, url);
            });
        }

        /// <summary>
        /// This does nothing when the device has no recording provider or when that provider has no
        /// active recorder.
        /// </summary>
        public void StopRecording(IDeviceInstance _deviceInstance)
        {
            MATPlugin.CallSync(o =>
            {
                MAT.Document.DeviceInstance deviceInstance = _deviceInstance as MAT.Document.DeviceInstance;
                IRecordingProvider recordingProvider = deviceInstance == null ? null : deviceInstance.DataProvider as IRecordingProvider;
                if (recordingProvider != null && recordingProvider.Recorder != null)
                    recordingProvider.Recorder.Stop();
            });
        }

        #endregion
    }
}
