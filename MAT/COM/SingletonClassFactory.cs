using Common.COM;
using Common.Framework.Licensing;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Properties;

namespace MAT.COM
{
    /// <summary>
    /// Every time an interface is requested wih CreateInstance, the singleton is returned.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="I"></typeparam>
    class SingletonClassFactory<T, I> : IClassFactory where T : new()
    {
        private const int S_OK = 0;
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);

        private static object theSingleton;

        #region IClassFactory Members

        public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
        {
            Guid iUnknown = new Guid("00000000-0000-0000-C000-000000000046");
            Guid iDispatch = new Guid("00020400-0000-0000-C000-000000000046");
            ppvObject = IntPtr.Zero;

            ILicense pCOMAPILicense = LicenseManager.Current.GetLicense("COMApi");
            if (pCOMAPILicense == null)
            {
                MATPlugin.CallAsync(O =>
                {
                    MessageBox.Show(Resources.msgNoCOMApiLicense, Resources.strAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                );
                Marshal.ThrowExceptionForHR(E_NOINTERFACE);
            }

            // If we don't support aggregation, then the aggregation should be null
            if (pUnkOuter != IntPtr.Zero)
                Marshal.ThrowExceptionForHR(CLASS_E_NOAGGREGATION);

            // Only the T, I, IDispatch and IUnknown interfaces are supported
            if (riid == typeof(T).GUID || riid == typeof(I).GUID || riid == iDispatch || riid == iUnknown)
            {
                // If the single hasn't been created yet, create it
                if (theSingleton == null)
                {
                    theSingleton = default(T) != null ? (object)default(T) : new T();
                }

                // Return the singleton
                ppvObject = Marshal.GetComInterfaceForObject(theSingleton, typeof(I));
            }
            else
            {
                // If the requested IID isn't supported, fail
                Marshal.ThrowExceptionForHR(E_NOINTERFACE);
            }

            return S_OK;
        }

        public int LockServer(bool fLock)
        {
            return S_OK;
        }

        #endregion
    }
}
