/*
 * Holds one reference to an ISmartObject. Assigning Object takes a reference on the new object
 * (AddRef) and drops the one on the old object (Release); assigning null only drops it.
 */
namespace Common
{
	public class SmartRef<T> where T : class, ISmartObject
	{
		private T mObject = null;

		public SmartRef()
		{
		}

		public SmartRef(T obj)
		{
			Object = obj;
		}

		public T Object
		{
			get { return mObject; }
			set
			{
				if (mObject == value)
					return;

				T old = mObject;
				mObject = value;
				if (mObject != null)
					mObject.AddRef();
				if (old != null)
					old.Release();
			}
		}
	}
}
