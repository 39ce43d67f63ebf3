/*
 * Keeps the list of USB connections in step with the HID devices attached, keyed by device path,
 * and mirrors additions and removals into the connection list given to Startup. Startup needs
 * PlugNPlayApi.Initialize to have run, because it reads its window handle. It subscribes to
 * OnWmDeviceChange and scans once at the start. Each scan adds new devices, reopens in-use ones
 * whose handle was closed, and removes idle missing ones; in-use missing ones are only closed.
 * Shutdown unsubscribes and disposes every connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MAT.Comm.USB
{
    public static class USBDeviceScan
    {
        private static IList mDeviceConnections = null;
        private static Dictionary<string, MAT.Comm.USB.USBConnection> mHidDevices = new Dictionary<string, MAT.Comm.USB.USBConnection>();
        /// <summary>
        /// A scan only raises this value to the current time, so a future time set by USBConnection
        /// stays in place until the clock passes it.
        /// </summary>
        internal static DateTime mLastUpdate = DateTime.MinValue;

        public static void Startup(IList deviceConnections)
        {
            mDeviceConnections = deviceConnections;

            HIDLibrary.HidDeviceEventMonitor.NotifyWindowHandle = MAT.Comm.PlugNPlay.PlugNPlayApi.WindowHandle;

            MAT.Comm.PlugNPlay.PlugNPlayApi.OnWmDeviceChange += new EventHandler<MAT.Comm.PlugNPlay.OnWmDeviceChangeEventArgs>(OnDeviceChanged);

            // The first scan runs at once so devices that are already plugged in appear.
            OnDeviceChanged(null, null);
        }

        public static void Shutdown()
        {
            // A new delegate still unsubscribes, because delegates compare equal by target and
            // method.
            MAT.Comm.PlugNPlay.PlugNPlayApi.OnWmDeviceChange -= new EventHandler<MAT.Comm.PlugNPlay.OnWmDeviceChangeEventArgs>(OnDeviceChanged);

            foreach (KeyValuePair<string, MAT.Comm.USB.USBConnection> pair in mHidDevices)
            {
                mDeviceConnections.Remove(pair.Value);
                pair.Value.Dispose();
            }
            mHidDevices.Clear();
            mDeviceConnections = null;
        }

        internal static void OnDeviceChanged(object sender, EventArgs e)
        {
            if (mLastUpdate < DateTime.Now)
            {
                mLastUpdate = DateTime.Now;
            }
            
            // A copy of the map; whatever is left in it after enumeration was not found this time.
            Dictionary<string, MAT.Comm.USB.USBConnection> hidDevicesMissingKeys = new Dictionary<string, MAT.Comm.USB.USBConnection>(mHidDevices);
            
            USBConnection conn;
            
            // Only HID devices matching the two ids passed to Enumerate are considered.
            foreach (HIDLibrary.HidDevice hidDevice in HIDLibrary.HidDevices.Enumerate(0x04b4, 0x0811))
            {
                if (mHidDevices.TryGetValue(hidDevice.DevicePath, out conn))
                {
                    hidDevicesMissingKeys.Remove(hidDevice.DevicePath);
                    // A zero handle on an in-use connection means an earlier scan closed it when
                    // the device went missing; it is opened again here.
                    if ((conn.InUse) && (conn.HidDevice.DeviceHandle == 0))
                    {
                        conn.HidDeviceReconnected();
                    }
                }
                else
                {
                    MAT.Comm.USB.USBConnection newConn = new MAT.Comm.USB.USBConnection(hidDevice);

                    mHidDevices.Add(hidDevice.DevicePath, newConn);
                    newConn.Initialize();
                    Common.LogEntry.Create(Common.LogEntry.eLogKind.USB, 99, "USB", "  Added: " + newConn.HidDevice.Manufacturer);
                    mDeviceConnections.Add(newConn);
                }
            }
                       
            foreach (MAT.Comm.USB.USBConnection missingConn in hidDevicesMissingKeys.Values)
            {
                // A busy connection is closed but kept in the map, so a later scan can reopen it
                // under the same device path.
                if (missingConn.InUse)
                {
                    missingConn.HidDeviceDisconnected();
                }
                else
                {
                    Common.LogEntry.Create(Common.LogEntry.eLogKind.USB, 99, "USB", "  Removed: " + missingConn.HidDevice.Manufacturer);
                    mHidDevices.Remove(missingConn.HidDevice.DevicePath);
                    mDeviceConnections.Remove(missingConn);
                    missingConn.Dispose();
                }
            }
        }
    }
}
