// Stands in for HIDLibrary's HidDevice, HidDeviceCapabilities and HidDeviceData (an open USB HID device, in the
// modified form the program uses). Here the device is the USB side of a SimulatedControlUnit:
// - SetOutputRecord hands the command to the unit at once and keeps its reply for GetInputRecord, which returns
//   the latest reply, again and again like HidD_GetInputReport (NoDataRead before the first one): a command
//   without reply leaves the reply before it in place;
// - a unit no longer named by MAT_SIMULATED_ECU is switched off: it neither answers nor sends DAQ reports,
//   while its USB device stays open until the program scans again;
// - while the device is open, a thread collects the unit's DAQ reports every 10 ms into a FIFO of
//   InputBufferCount reports, read through ReadAsync/ReadEnd like an overlapped ReadFile: a completed read sets
//   the event of the caller's NativeOverlapped, and the Win32 last error is set as the caller expects
//   (997 ERROR_IO_PENDING while a read waits).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace HIDLibrary
{
    public class HidDevice : IDisposable
    {
        public enum DeviceMode
        {
            NonOverlapped = 0,
            Overlapped = 1
        }

        // 64 bytes of CCP packet behind the report id byte
        private const int ReportLength = 65;
        private const int DaqPeriod_ms = 10;

        private const int ERROR_SUCCESS = 0;
        private const int ERROR_INVALID_HANDLE = 6;
        private const int ERROR_OPERATION_ABORTED = 995;
        private const int ERROR_IO_INCOMPLETE = 996;
        private const int ERROR_IO_PENDING = 997;
        private const int ERROR_DEVICE_NOT_CONNECTED = 1167;

        private static int mLastHandle = 0;

        private readonly string mDevicePath;
        private readonly string mManufacturer;
        private readonly SimulatedControlUnit mUnit;
        private readonly HidDeviceCapabilities mCapabilities = new HidDeviceCapabilities(ReportLength, ReportLength);
        private readonly object mLock = new object();

        private int mHandle = 0;
        private int mInputBufferCount = 32;
        private byte[] mReply = null;
        private readonly Queue<byte[]> mDaqReports = new Queue<byte[]>();
        private Thread mDaqThread = null;
        private ManualResetEvent mStopDaq = null;

        // The one overlapped read in progress
        private bool mReadPending = false;
        private bool mReadDone = false;
        private int mReadError = ERROR_SUCCESS;
        private byte[] mReadBuffer = null;
        private int mReadLength = 0;
        private ManualResetEvent mReadEvent = null;
        private IntPtr mReadEventHandle = IntPtr.Zero;

        internal HidDevice(string devicePath, string manufacturer, SimulatedControlUnit unit)
        {
            mDevicePath = devicePath;
            mManufacturer = manufacturer;
            mUnit = unit;
        }

        public string DevicePath
        {
            get { return mDevicePath; }
        }

        public string Manufacturer
        {
            get { return mManufacturer; }
        }

        public bool MonitorDeviceEvents { get; set; }

        public HidDeviceCapabilities Capabilities
        {
            get { return mCapabilities; }
        }

        /// <summary>
        /// Size of the FIFO of DAQ reports; the oldest report is dropped when it is full.
        /// </summary>
        public int InputBufferCount
        {
            get { return mInputBufferCount; }
            set { mInputBufferCount = Math.Max(1, value); }
        }

        public bool IsOpen
        {
            get { return mHandle != 0; }
        }

        /// <summary>
        /// 0 while the device is closed.
        /// </summary>
        public int DeviceHandle
        {
            get { return mHandle; }
        }

        public void OpenDevice(DeviceMode readMode, DeviceMode writeMode)
        {
            lock (mLock)
            {
                if (mHandle != 0)
                {
                    return;
                }
                mHandle = Interlocked.Increment(ref mLastHandle);
                mReply = null;
                mDaqReports.Clear();
                mStopDaq = new ManualResetEvent(false);
                mDaqThread = new Thread(DaqLoop);
                mDaqThread.Name = "Simulated ECU DAQ";
                mDaqThread.IsBackground = true;
                mDaqThread.Start(mStopDaq);
            }
        }

        public void CloseDevice()
        {
            Thread daqThread;
            ManualResetEvent stopDaq;
            lock (mLock)
            {
                if (mHandle == 0)
                {
                    return;
                }
                mHandle = 0;
                mReply = null;
                mDaqReports.Clear();
                if (mReadPending && !mReadDone)
                {
                    FinishRead(ERROR_OPERATION_ABORTED);
                }
                stopDaq = mStopDaq;
                daqThread = mDaqThread;
                mStopDaq = null;
                mDaqThread = null;
            }
            stopDaq.Set();
            daqThread.Join();
            stopDaq.Close();
        }

        public void Dispose()
        {
            CloseDevice();
        }

        /// <summary>
        /// Sends one command report: [report id][CRO]. The unit's reply, if any, is ready when this returns.
        /// </summary>
        public bool SetOutputRecord(byte[] data)
        {
            lock (mLock)
            {
                if (mHandle == 0 || data == null || data.Length < 2 || data.Length > ReportLength)
                {
                    return false;
                }
                byte[] cro = new byte[data.Length - 1];
                Array.Copy(data, 1, cro, 0, cro.Length);
                byte[] dto = HidDevices.IsSwitchedOn(mDevicePath) ? mUnit.Command(cro, ReportLength - 1) : null;
                if (dto != null)
                {
                    mReply = new byte[ReportLength];
                    Array.Copy(dto, 0, mReply, 1, dto.Length);
                }
                return true;
            }
        }

        /// <summary>
        /// The latest command reply [report id][DTO]; NoDataRead before the first one.
        /// </summary>
        public HidDeviceData GetInputRecord()
        {
            lock (mLock)
            {
                if (mHandle == 0)
                {
                    return new HidDeviceData(HidDeviceData.ReadStatus.NotConnected);
                }
                if (mReply == null)
                {
                    return new HidDeviceData(HidDeviceData.ReadStatus.NoDataRead);
                }
                return new HidDeviceData((byte[])mReply.Clone(), HidDeviceData.ReadStatus.Success);
            }
        }

        /// <summary>
        /// Starts reading one DAQ report into the pinned buffer. True when it completed at once; false with last
        /// error ERROR_IO_PENDING while it waits for a report. In both cases the event of the pinned
        /// NativeOverlapped is set on completion.
        /// </summary>
        public bool ReadAsync(GCHandle pinnedBuffer, int length, GCHandle pinnedOverlapped)
        {
            bool done = false;
            int error;
            lock (mLock)
            {
                if (mHandle == 0)
                {
                    error = ERROR_DEVICE_NOT_CONNECTED;
                }
                else
                {
                    mReadBuffer = (byte[])pinnedBuffer.Target;
                    mReadLength = Math.Min(length, mReadBuffer.Length);
                    SetReadEvent(((NativeOverlapped)pinnedOverlapped.Target).EventHandle);
                    mReadPending = true;
                    mReadDone = false;
                    CompleteRead();
                    done = mReadDone;
                    error = done ? ERROR_SUCCESS : ERROR_IO_PENDING;
                }
            }
            SetLastError(error);
            return done;
        }

        /// <summary>
        /// Ends the read started by ReadAsync (waiting for it when wait is true); true when a report was read.
        /// </summary>
        public bool ReadEnd(ref NativeOverlapped overlapped, ref int numRead, bool wait)
        {
            bool ok = false;
            int error;
            lock (mLock)
            {
                while (wait && mReadPending && !mReadDone)
                {
                    Monitor.Wait(mLock);
                }
                if (mReadPending && mReadDone)
                {
                    mReadPending = false;
                    error = mReadError;
                    ok = (error == ERROR_SUCCESS);
                    numRead = ok ? mReadLength : 0;
                }
                else
                {
                    error = mReadPending ? ERROR_IO_INCOMPLETE : ERROR_INVALID_HANDLE;
                }
            }
            SetLastError(error);
            return ok;
        }

        /// <summary>
        /// Drops the read in progress without setting its event.
        /// </summary>
        public void ReadCancel()
        {
            lock (mLock)
            {
                mReadPending = false;
                mReadBuffer = null;
                Monitor.PulseAll(mLock);
            }
        }

        private void DaqLoop(object stopEvent)
        {
            ManualResetEvent stop = (ManualResetEvent)stopEvent;
            while (!stop.WaitOne(DaqPeriod_ms))
            {
                if (!HidDevices.IsSwitchedOn(mDevicePath))
                {
                    continue;
                }
                List<byte[]> reports = mUnit.SampleDaq(ReportLength - 1);
                if (reports.Count == 0)
                {
                    continue;
                }
                lock (mLock)
                {
                    if (mHandle == 0)
                    {
                        break;
                    }
                    foreach (byte[] daq in reports)
                    {
                        byte[] report = new byte[ReportLength];
                        Array.Copy(daq, 0, report, 1, daq.Length);
                        if (mDaqReports.Count >= mInputBufferCount)
                        {
                            mDaqReports.Dequeue();
                        }
                        mDaqReports.Enqueue(report);
                    }
                    CompleteRead();
                }
            }
        }

        // Under mLock: fills the pending read from the FIFO.
        private void CompleteRead()
        {
            if (mReadPending && !mReadDone && mDaqReports.Count > 0)
            {
                Array.Copy(mDaqReports.Dequeue(), 0, mReadBuffer, 0, mReadLength);
                FinishRead(ERROR_SUCCESS);
            }
        }

        // Under mLock
        private void FinishRead(int error)
        {
            mReadDone = true;
            mReadError = error;
            if (mReadEvent != null)
            {
                mReadEvent.Set();
            }
            Monitor.PulseAll(mLock);
        }

        // Under mLock: a handle on the caller's event (not owned, so never closed here)
        private void SetReadEvent(IntPtr handle)
        {
            if (handle == mReadEventHandle)
            {
                return;
            }
            mReadEventHandle = handle;
            mReadEvent = null;
            if (handle != IntPtr.Zero)
            {
                mReadEvent = new ManualResetEvent(false);
                SafeWaitHandle own = mReadEvent.SafeWaitHandle;
                mReadEvent.SafeWaitHandle = new SafeWaitHandle(handle, false);
                own.Dispose();
            }
        }

        // Marshal.GetLastWin32Error reads what this sets, on Mono and on .NET Framework.
        private static readonly Action<int> mSetLastWin32Error = FindSetLastWin32Error();

        private static Action<int> FindSetLastWin32Error()
        {
            MethodInfo method = typeof(Marshal).GetMethod("SetLastWin32Error", BindingFlags.NonPublic | BindingFlags.Static, null, new Type[] { typeof(int) }, null);
            if (method == null)
            {
                return null;
            }
            return (Action<int>)Delegate.CreateDelegate(typeof(Action<int>), method);
        }

        [DllImport("kernel32.dll", EntryPoint = "SetLastError", SetLastError = true)]
        private static extern void Kernel32SetLastError(int error);

        private static void SetLastError(int error)
        {
            if (mSetLastWin32Error != null)
            {
                mSetLastWin32Error(error);
            }
            else
            {
                Kernel32SetLastError(error);
            }
        }
    }

    public class HidDeviceCapabilities
    {
        internal HidDeviceCapabilities(short inputReportByteLength, short outputReportByteLength)
        {
            InputReportByteLength = inputReportByteLength;
            OutputReportByteLength = outputReportByteLength;
        }

        public short InputReportByteLength { get; private set; }
        public short OutputReportByteLength { get; private set; }
    }

    public class HidDeviceData
    {
        public enum ReadStatus
        {
            Success = 0,
            NoDataRead = 3,
            NotConnected = 5
        }

        public HidDeviceData(ReadStatus status)
        {
            Data = new byte[0];
            Status = status;
        }

        public HidDeviceData(byte[] data, ReadStatus status)
        {
            Data = data;
            Status = status;
        }

        public byte[] Data { get; private set; }
        public ReadStatus Status { get; private set; }
    }
}
