/*
 * Hosts the COM classes of an executable server. Register creates one class factory per
 * ComClassFactoryAttribute that TypeHelper.ForEachType yields. It registers each factory with COM
 * as a suspended multi-use local server, then resumes them all at once. COM objects and LockServer
 * calls then move a shared lock counter through Lock and Unlock, and OnExit is raised when the
 * counter drops back to zero. While registered, a timer forces a garbage collection every five
 * seconds. Unregister revokes the registrations and stops the timer, so it belongs after Register.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace Common.COM
{
	#region Documentation

	/// <summary>
	/// Runtime class implementing helper methods for exe COM servers.
	/// </summary>

	#endregion

	public sealed class ExeCOMServer
	{
		#region Attributes

		/// <summary>
		/// Single instance, created when the type is first used; the private constructor keeps
		/// other code from making more.
		/// </summary>
		private static ExeCOMServer _instance = new ExeCOMServer();

		/// <summary>
		/// Cookies returned by CoRegisterClassObject, needed to revoke each class object later.
		/// </summary>
		private List<uint> _cookies = new List<uint>(16);
		private int _nLockCnt;
		private Timer _gcTimer;

		#endregion

		#region Construction

		private ExeCOMServer()
		{
		}

		#endregion

		#region Instance retrieval

		public static ExeCOMServer Instance
		{
			get
			{ return _instance; }
		}

		#endregion

		#region Control methods

		#region Registration and unregistration

		/// <summary>COM object registration</summary>
		/// <remarks>Find all managed COM object classes in the executing assembly and register all as local servers. Should be called from the Main method of the exe COM server after initial housekeeping (install/register/unregister handling)</remarks>
		public void Register()
		{
			try
			{
				int hr;

				foreach (TypeHelper.Pair<ComClassFactoryAttribute> classForType in TypeHelper.ForEachType<ComClassFactoryAttribute>(true))
				{
					Guid classGuid = classForType.Attribute.ClassType.GUID;

					// Create an instance of the class factory
					object classFactory = classForType.Attribute.ClassFactoryType.GetConstructor(new Type[] { }).Invoke(null);

					uint cookie;
					
					// Registering suspended means no client can activate any class until every
					// factory is in place; CoResumeClassObjects below makes them all available
					// together.
					hr = COMNative.CoRegisterClassObject(ref classGuid, classFactory as IClassFactory, CLSCTX.LOCAL_SERVER, REGCLS.MULTIPLEUSE | REGCLS.SUSPENDED, out cookie);
					
					if (hr != 0)
					{
						throw new ApplicationException("CoRegisterClassObject failed w/err 0x" + hr.ToString("X"));
					}
					_cookies.Add(cookie);
				}

				hr = COMNative.CoResumeClassObjects();
				if (hr != 0)
				{
					throw new ApplicationException("CoResumeClassObjects failed w/err 0x" + hr.ToString("X"));
				}
			}
			catch
			{
				// try to undo registration if one failed
				foreach (uint cookie in _cookies)
				{
					// Revokes only the factories registered so far, then rethrows so the caller
					// sees the original error.
					COMNative.CoRevokeClassObject(cookie);
				}
				_cookies.Clear();

				throw;
			}

			// The counter restarts at zero only after every registration and the resume have
			// succeeded.
			_nLockCnt = 0;

			// The first collection runs 5000 ms after registration and then every 5000 ms.
			_gcTimer = new Timer(new TimerCallback(GarbageCollect), null, 5000, 5000);
		}


		/// <summary>COM object unregistration</summary>
		/// <remarks>The counterpart method of the Register method (opposite order of calls), should be called as the last COM related call from the Main method of the exe COM server.</remarks>
		public void Unregister()
		{
			foreach (uint cookie in _cookies)
			{
				COMNative.CoRevokeClassObject(cookie);
			}
			_cookies.Clear();

			if (_gcTimer != null)
			{
				_gcTimer.Dispose();
			}
		}

		#endregion

		#region Lock counter manipulation

		/// <summary>COM interface locking counter increment</summary>
		/// <remarks>To be called from IClassFactory2.LockServer implementation with fLock=TRUE and from IUnknown.AddRef method implementation of COM objects to handle COM object reference count increment.</remarks>
		/// <returns>Incremented locking counter</returns>
		public int Lock()
		{
			return Interlocked.Increment(ref _nLockCnt);
		}


		/// <summary>COM interface locking counter decrement</summary>
		/// <remarks>To be called from IClassFactory2.LockServer implementation with fLock=FALSE and from IUnknown.Release method implementation of COM objects to handle COM object reference count decrement.</remarks>
		/// <returns>Decremented locking counter</returns>
		public int Unlock()
		{
			// if the new Lock count is zero then fire the OnExit event
			int nNewLockCnt = Interlocked.Decrement(ref _nLockCnt);

			// OnExit fires only on the exact transition to zero, for example from 1 to 0; a
			// counter that goes negative never raises it.
			if (nNewLockCnt == 0 && OnExit != null)
			{
				OnExit(this, EventArgs.Empty);
			}
			return nNewLockCnt;
		}


		/// <summary>Current COM object locking counter retreival</summary>
		/// <returns>Current locking counter state</returns>
		public int GetLockCount()
		{
			return _nLockCnt;
		}

		#endregion

		#endregion

		#region Members

		#region Event OnExit

		/// <summary>Exit event definition</summary>
		/// <remarks>The event will be fired when all COM objects are destructed ("locking count" is zero).</remarks>
		public event EventHandler OnExit;

		#endregion

		/// <summary>
		/// Timer callback for background garbage collection invokation
		/// </summary>
		/// <param name="stateInfo">State information provided by the timer (not used)</param>
		private static void GarbageCollect(object stateInfo)
		{
			// Trigger garbage collection (GC) so that COM objects are collected and released even
			// if its not clear when this exe COM server is asked to destruct itself.
			GC.Collect();
		}

		#endregion
	}
}
