// Stands in for HIDLibrary's HidDevices (device enumeration) and HidDeviceEventMonitor (plug and play hook).
// No real USB device is reached: Enumerate offers one simulated CCP control unit when an Intel-HEX memory
// image for it is named (see SimulatedImagePath).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace HIDLibrary
{
    public static class HidDevices
    {
        private const int SimulatedVendorId = 0x04B4;
        private const int SimulatedProductId = 0x0811;
        private const string SimulatedManufacturer = "Simulated ECU";

        // One unit per image file, so that its memory outlives the device objects of each enumeration.
        private static readonly Dictionary<string, SimulatedControlUnit> mUnits = new Dictionary<string, SimulatedControlUnit>();

        public static IEnumerable<HidDevice> Enumerate(int vendorId, int productId)
        {
            List<HidDevice> devices = new List<HidDevice>();
            string path = SimulatedImagePath();
            if (vendorId != SimulatedVendorId || productId != SimulatedProductId || String.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return devices;
            }
            path = Path.GetFullPath(path);
            SimulatedControlUnit unit;
            lock (mUnits)
            {
                if (!mUnits.TryGetValue(path, out unit))
                {
                    try
                    {
                        unit = new SimulatedControlUnit(path);
                    }
                    catch (Exception e) when (e is IOException || e is FormatException || e is UnauthorizedAccessException)
                    {
                        Trace.TraceError("Simulated ECU: cannot load {0}: {1}", path, e.Message);
                        return devices;
                    }
                    mUnits.Add(path, unit);
                }
            }
            devices.Add(new HidDevice("sim://" + path, SimulatedManufacturer, unit));
            return devices;
        }

        /// <summary>
        /// True while MAT_SIMULATED_ECU names the image of the unit behind the device path.
        /// </summary>
        internal static bool IsSwitchedOn(string devicePath)
        {
            string path = SimulatedImagePath();
            return !String.IsNullOrEmpty(path) && devicePath == "sim://" + Path.GetFullPath(path);
        }

        /// <summary>
        /// The Intel-HEX file holding the simulated control unit's memory, or null for no simulated unit.
        /// </summary>
        private static string SimulatedImagePath()
        {
            return Environment.GetEnvironmentVariable("MAT_SIMULATED_ECU");
        }
    }

    public static class HidDeviceEventMonitor
    {
        /// <summary>
        /// The window that receives WM_DEVICECHANGE; kept only, since no Windows message tells of the simulated unit.
        /// </summary>
        public static IntPtr NotifyWindowHandle { get; set; }

        public static void OnDeviceChange(int wParam, IntPtr lParam)
        {
        }
    }
}
