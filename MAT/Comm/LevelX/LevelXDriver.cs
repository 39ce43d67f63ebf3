/*
 * Stands in for the scan for LevelX CAN adapters, which would add one LevelXConnection per
 * adapter to the device connections, like USBDeviceScan does for USB. The adapter's driver API
 * is not in the code, so Startup finds no adapter and adds nothing, and Shutdown has nothing to
 * remove.
 */
using System;
using System.Collections;

namespace MAT.Comm.LevelX
{
	public static class LevelXDriver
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
