using System.Threading;
using System.Windows.Forms;
using Common.Framework;
using MAT.Document;

namespace MAT
{
    /// <summary>
    /// Reaches the calibration plug-in from anywhere, and runs work on the thread of the main
    /// window, either waiting for it (CallSync) or not (CallAsync). Without a main window the work
    /// runs at once on the calling thread.
    /// </summary>
    public static class MATPlugin
    {
        public static MainWindowPlugin PlugIn
        {
            get { return MATProject.MATPlugin; }
        }

        public static IMainView MainView
        {
            get { return PlugIn == null ? null : PlugIn.MainView; }
        }

        public static Project Project
        {
            get { return PlugIn == null ? null : PlugIn.Project; }
        }

        public static DeviceInstance CurrentDeviceInstance
        {
            get { return PlugIn == null ? null : PlugIn.CurrentDeviceInstance; }
        }

        public static void CallSync(SendOrPostCallback callback, object state = null)
        {
            Control window = App.MainWindow.Instance;
            if (window != null && window.IsHandleCreated && window.InvokeRequired)
                window.Invoke(callback, state);
            else
                callback(state);
        }

        public static void CallAsync(SendOrPostCallback callback, object state = null)
        {
            Control window = App.MainWindow.Instance;
            if (window != null && window.IsHandleCreated)
                window.BeginInvoke(callback, state);
            else
                callback(state);
        }

        public static void CallSync(this MainWindowPlugin plugIn, SendOrPostCallback callback, object state = null)
        {
            CallSync(callback, state);
        }

        public static void CallAsync(this MainWindowPlugin plugIn, SendOrPostCallback callback, object state = null)
        {
            CallAsync(callback, state);
        }
    }
}
