/*
 * Carries the wParam and lParam of a WM_DEVICECHANGE message to PlugNPlayApi.OnWmDeviceChange
 * handlers.
 */
using System;

namespace MAT.Comm.PlugNPlay
{
    public class OnWmDeviceChangeEventArgs : EventArgs
    {
        private IntPtr mWParam;
        private IntPtr mLParam;

        public OnWmDeviceChangeEventArgs(IntPtr wParam, IntPtr lParam)
        {
            mWParam = wParam;
            mLParam = lParam;
        }

        public IntPtr WParam
        {
            get { return mWParam; }
        }

        public IntPtr LParam
        {
            get { return mLParam; }
        }
    }
}
