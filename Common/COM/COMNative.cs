/*
 * The ole32 calls and types with which ExeCOMServer publishes its class factories.
 */
using System;
using System.Runtime.InteropServices;

namespace Common.COM
{
	/// <summary>
	/// COM's class-factory interface, matched by its fixed IID, with its methods following IUnknown
	/// in vtable order.
	/// </summary>
	[ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IClassFactory
	{
		/// <summary>
		/// PreserveSig keeps the HRESULT as the int return instead of turning a failure into an
		/// exception.
		/// </summary>
		[PreserveSig]
		int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

		[PreserveSig]
		int LockServer(bool fLock);
	}

	/// <summary>
	/// Flags, so contexts combine with |, e.g. INPROC_SERVER | LOCAL_SERVER is 0x5.
	/// </summary>
	[Flags]
	public enum CLSCTX : uint
	{
		INPROC_SERVER = 0x1,
		INPROC_HANDLER = 0x2,
		LOCAL_SERVER = 0x4,
		REMOTE_SERVER = 0x10
	}

	[Flags]
	public enum REGCLS : uint
	{
		SINGLEUSE = 0,
		MULTIPLEUSE = 1,
		MULTI_SEPARATE = 2,
		SUSPENDED = 4,
		SURROGATE = 8
	}

	public static class COMNative
	{
		/// <summary>
		/// Returns an HRESULT, and the cookie put in lpdwRegister is the value CoRevokeClassObject
		/// later takes.
		/// </summary>
		[DllImport("ole32.dll")]
		public static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnk, CLSCTX dwClsContext, REGCLS flags, out uint lpdwRegister);

		[DllImport("ole32.dll")]
		public static extern int CoResumeClassObjects();

		[DllImport("ole32.dll")]
		public static extern int CoRevokeClassObject(uint dwRegister);
	}
}
