/*
 * A reference-counted base class. The first AddRef (0 to 1) calls OnLock and the last Release
 * (1 to 0) calls OnUnlock. After OnUnlock the object disposes itself through IDisposable.Dispose
 * if DisposeOnUnlock is true (the default) and the derived class implements IDisposable; this
 * class declares no Dispose of its own. A Release at count 0 does nothing.
 */
using System;

namespace Common
{
	public class SmartObject : ISmartObject
	{
		private int mRefCount = 0;
		private readonly object mLock = new object();

		public int RefCount
		{
			get { return mRefCount; }
		}

		public int AddRef()
		{
			int count;
			lock (mLock)
			{
				count = ++mRefCount;
			}
			if (count == 1)
				OnLock();
			return count;
		}

		public int Release()
		{
			int count;
			lock (mLock)
			{
				if (mRefCount == 0)
					return 0;
				count = --mRefCount;
			}
			if (count == 0)
			{
				OnUnlock();
				if (DisposeOnUnlock)
				{
					IDisposable disposable = this as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
			}
			return count;
		}

		// Called when the first reference is taken
		protected virtual void OnLock()
		{
		}

		// Called when the last reference is dropped
		protected virtual void OnUnlock()
		{
		}

		// Whether the object disposes itself when the last reference is dropped
		protected virtual bool DisposeOnUnlock
		{
			get { return true; }
		}
	}
}
