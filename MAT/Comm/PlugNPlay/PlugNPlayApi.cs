/*
 * Creates a hidden native window that receives WM_DEVICECHANGE messages and hands each one to
 * HidDeviceEventMonitor and then to OnWmDeviceChange subscribers. For device-node changes it also
 * posts AfterDeviceChange through the current SynchronizationContext, and that raises
 * OnDeviceChanged later. mDetectPosted makes a burst of such changes produce only one deferred
 * OnDeviceChanged. Initialize must run before WindowHandle is read or any message arrives.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

using HIDLibrary;

namespace MAT.Comm.PlugNPlay
{
    /// <summary>
    /// Implements the PlugNPlay-API
    /// </summary>
    public static class PlugNPlayApi
    {
        /// <summary>
        /// The single notification sink; it stays null until Initialize creates it.
        /// </summary>
        private static MessageFilterWindow mMessageFilterWindow = null;
        /// <summary>
        /// True from the moment an AfterDeviceChange is posted until it runs; while it is true,
        /// further device-node changes post nothing more.
        /// </summary>
        private static bool mDetectPosted = false;

        public static System.EventHandler<OnWmDeviceChangeEventArgs> OnWmDeviceChange = null;
        public static System.EventHandler OnDeviceChanged = null;

        public static IntPtr WindowHandle
        {
            // Valid only after Initialize, because the window is null before that.
            get { return mMessageFilterWindow.Handle; }
        }

        public static void Initialize()
        {
            // Repeated calls are no-ops, so only one sink window ever exists.
            if (mMessageFilterWindow == null)
            {
                mMessageFilterWindow = new MessageFilterWindow();
                CreateParams cp = new CreateParams();
                cp.Caption = "WmDeviceChange Notification Sink";
                // Creating the native handle is what lets WndProc start receiving WM_DEVICECHANGE.
                mMessageFilterWindow.CreateHandle(cp);
            }
        }

        /// <summary>
        /// Called at exit; the hidden window goes with the process. Mono's DestroyHandle throws
        /// for a window that belongs to no control.
        /// </summary>
        public static void Dispose()
        {
            mMessageFilterWindow.ReleaseHandle();
        }

        internal static void RaiseOnDeviceChange(IntPtr wParam, IntPtr lParam)
        {
            // The HID monitor sees the message before any public subscriber does.
            HidDeviceEventMonitor.OnDeviceChange(wParam.ToInt32(), lParam);

            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            System.EventHandler<OnWmDeviceChangeEventArgs> handler = OnWmDeviceChange;
            if (handler != null)
            {
                handler.Invoke(null, new OnWmDeviceChangeEventArgs(wParam, lParam));
            }
        }

        internal static void AfterDeviceChange(object state)
        {
            // Cleared before the handlers run, so a change that arrives while they run can post a
            // new notification.
            mDetectPosted = false;
            
            System.EventHandler handler = OnDeviceChanged;
            if (handler != null)
            {
                handler.Invoke(null, EventArgs.Empty);
            }
        }

        private class MessageFilterWindow : NativeWindow
        {
            private const int WM_DEVICECHANGE = 0x219;

            private const int DBT_DEVNODES_CHANGED = 0x0007;
            
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == WM_DEVICECHANGE)
                {
                    if (m.WParam.ToInt32() == DBT_DEVNODES_CHANGED)
                    {
                        // Only one DBT_DEVNODES_CHANGED for Update simulated with OnWmDeviceChange
                        if (!mDetectPosted)
                        {
                            mDetectPosted = true;
                            // The callback runs later on the context that pumps this window's
                            // messages, after WndProc has returned.
                            SynchronizationContext.Current.Post(AfterDeviceChange, null);
                        }
                    }
                    // Every WM_DEVICECHANGE is forwarded, whatever its wParam.
                    RaiseOnDeviceChange(m.WParam, m.LParam);
                }
                base.WndProc(ref m);
            }
        }
    }
}
