/*
 * The measurement elements a data provider wants measured on its connection. Start and
 * StartSynchronous hand the list to IConnection.StartMeasurement and remember the connection;
 * IsStarted tells whether the connection took it. Stop hands it back through StopMeasurement and
 * may be called at any time, also when the list was never started. IsActive is set by the
 * connection through SetActive while it delivers data for the list. Elements are changed only
 * while the list is stopped: the connection reads them when it starts the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MAT.Comm
{
	public class MeasurementList : IEnumerable<IMeasurementElement>
	{
		private List<IMeasurementElement> mElements = new List<IMeasurementElement>();
		private IConnection mConnection = null;
		private bool mIsStarted = false;
		private volatile bool mIsActive = false;

		public int Count
		{
			get { return mElements.Count; }
		}

		// True while the connection delivers data for this list
		public bool IsActive
		{
			get { return mIsActive; }
		}

		// Called by the connection when it starts or stops delivering data for this list
		public void SetActive(bool active)
		{
			mIsActive = active;
		}

		// True after a connection has accepted the list, until Stop
		public bool IsStarted
		{
			get { return mIsStarted; }
		}

		public void Add(IMeasurementElement element)
		{
			if (!mElements.Contains(element))
				mElements.Add(element);
		}

		public void Remove(IMeasurementElement element)
		{
			mElements.Remove(element);
		}

		// Starts the list on the connection and returns whether the connection accepted it
		public bool StartSynchronous(IConnection connection)
		{
			if (mIsStarted)
				Stop();
			if (connection == null)
				return false;

			mConnection = connection;
			mIsStarted = connection.StartMeasurement(this);
			if (!mIsStarted)
				mConnection = null;
			return mIsStarted;
		}

		// Starts the list on the connection; a failure leaves IsStarted false
		public void Start(IConnection connection)
		{
			StartSynchronous(connection);
		}

		public void Stop()
		{
			IConnection connection = mConnection;
			mConnection = null;
			mIsStarted = false;
			if (connection != null)
				connection.StopMeasurement(this);
		}

		public IEnumerator<IMeasurementElement> GetEnumerator()
		{
			return mElements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mElements.GetEnumerator();
		}
	}
}
