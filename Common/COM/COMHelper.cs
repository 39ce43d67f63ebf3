/*
 * Registry work for a class that an executable serves to COM, called from the class's
 * ComRegisterFunction and ComUnregisterFunction while regasm runs. Regasm registers a class as
 * an in-process server (HKEY_CLASSES_ROOT\CLSID\{clsid}\InprocServer32). Register replaces that
 * key with LocalServer32, whose default value is the quoted path of the executable holding the
 * class, so COM starts that program. Unregister removes LocalServer32 again; regasm removes the
 * rest.
 */
using System;
using Microsoft.Win32;

namespace Common.COM
{
	public static class COMHelper
	{
		private static string ClsidKeyName(Type t)
		{
			return @"CLSID\" + t.GUID.ToString("B").ToUpperInvariant();
		}

		public static void RegasmRegisterLocalServer(Type t)
		{
			if (t == null)
				throw new ArgumentNullException("t");

			using (RegistryKey keyCLSID = Registry.ClassesRoot.CreateSubKey(ClsidKeyName(t)))
			{
				keyCLSID.DeleteSubKeyTree("InprocServer32", false);
				using (RegistryKey keyLocalServer = keyCLSID.CreateSubKey("LocalServer32"))
				{
					keyLocalServer.SetValue(string.Empty, "\"" + t.Assembly.Location + "\"", RegistryValueKind.String);
				}
			}
		}

		public static void RegasmUnregisterLocalServer(Type t)
		{
			if (t == null)
				throw new ArgumentNullException("t");

			using (RegistryKey keyCLSID = Registry.ClassesRoot.OpenSubKey(ClsidKeyName(t), true))
			{
				if (keyCLSID != null)
					keyCLSID.DeleteSubKeyTree("LocalServer32", false);
			}
		}
	}
}
