/*
 * Stands in for the scan for PEAK CAN adapters (PCAN-Basic), which would add their connections
 * to the device connections, like USBDeviceScan does for USB. No PCAN-Basic calls are in the
 * code, so Startup finds no adapter and adds nothing, and Shutdown has nothing to remove.
 */
using System;
using System.Collections;

namespace MAT.Comm.Peak
{
	public static class PeakDevice
	{
		private static IList mDeviceConnections = null;

		public static void Startup(IList deviceConnections)
		{
			mDeviceConnections = deviceConnections;
		}

		public static void Shutdown()
		{
			mDeviceConnections = null;
		}
	}
}
