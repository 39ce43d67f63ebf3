/*
 * Carries CCP over a HID device: each CRO is sent as an output report with a leading report-id
 * byte, a per-command delay from the A2L module's USB interface data is waited out, and input
 * reports are then polled until a CRM with the matching counter arrives or the timeout ends. The
 * flags mErrorOnCRO, mErrorOnTimeout, mSuccessOnTimeout and mExpectDTO are set by MOVE, OnConnect
 * and the programming hooks for the next Send_CRO, and Send_CRO resets them when it returns.
 * Programming sets mIgnoreUSBRemoval and pushes USBDeviceScan.mLastUpdate forward. Measurement
 * runs a second thread that does overlapped reads and queues DAQ samples while the base pump
 * consumes them.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using MAT.Comm.CCP;

namespace MAT.Comm.USB
{
    public class USBConnection : MAT.Comm.CCP.CCPConnection
    {
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_FILE_NOT_FOUND = 2;
        /// <summary>
        /// After ReadAsync returns false, this is the only last error that keeps the measurement
        /// loop going.
        /// </summary>
        private const int ERROR_IO_PENDING = 997;
        private const int ERROR_DEVICE_NOT_CONNECTED = 1167;

        /// <summary>
        /// Payload bytes per report, which is the output report length minus the report-id byte;
        /// set in Open.
        /// </summary>
        private byte mPaketSize;
        private HIDLibrary.HidDevice mHidDevice;

        protected Common.A2L.A2LMegaModuleIfData.Connection mMegaIfDataUSB;

        /// <summary>
        /// While true, Test reports success without asking the device. It is set during programming
        /// and cleared by Program's finally block and by a successful OnConnect.
        /// </summary>
        internal bool mIgnoreUSBRemoval = false;

        /// <summary>
        /// Rolling command counter; it is a byte, so it wraps from 255 to 0. Responses are matched
        /// to their CRO by it.
        /// </summary>
        private byte mCTR = 0;
        /// <summary>
        /// Pinned receive buffer of the measurement thread; it is allocated at the start of each
        /// pump run and is null otherwise.
        /// </summary>
        private byte[] mReadBuffer = null;
        /// <summary>
        /// Measurement timestamps are milliseconds counted from this tick.
        /// </summary>
        private long mStartOfMeasurement;

        /// <summary>
        /// Creates a string representation of <B>b</B>.
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private string ByteArrayToString(byte[] b)
        {
            // For example, {0x01, 0xAB} becomes "01-AB", and an empty array gives an empty string.
            if (b.Length == 0)
            {
                return string.Empty;
            }
            else
            {
                string result;
                result = String.Format("{0:X2}", b[0]);
                for (int i = 1; i < b.Length; i++)
                {
                    result += String.Format("-{0:X2}", b[i]);
                }
                return result;
            }
        }

        public byte PaketSize
        {
            get { return mPaketSize; }
        }

        public HIDLibrary.HidDevice HidDevice
        {
            get { return mHidDevice; }
        }

        public USBConnection(HIDLibrary.HidDevice hidDevice)
        {
            mHidDevice = hidDevice;
        }

        internal void HidDeviceDisconnected()
        {
            // Disconnected, but it's in current use
            Close();
        }

        internal void HidDeviceReconnected()
        {
            // Disconnected, but open again
            Open();
        }

        protected override void Open()
        {
            // Enables HIDLibrary's device event monitoring for this device.
            mHidDevice.MonitorDeviceEvents = true;

            // Overlapped mode is given first and non-overlapped second; the measurement pump
            // relies on overlapped reads through ReadAsync and ReadEnd.
            mHidDevice.OpenDevice(HIDLibrary.HidDevice.DeviceMode.Overlapped, HIDLibrary.HidDevice.DeviceMode.NonOverlapped);
            
            mHidDevice.InputBufferCount = 128;
            
            // For example, a 65-byte output report gives a packet size of 64. This is computed
            // before base.Open runs.
            mPaketSize = (byte)(mHidDevice.Capabilities.OutputReportByteLength - 1);
            base.Open();
        }

        protected override void Close()
        {
            // The base connection is closed before the device handle. The null check is there
            // because Dispose sets mHidDevice to null.
            base.Close();
            if (mHidDevice != null)
            {
                mHidDevice.CloseDevice();
            }
            return;
        }

        public override void Dispose()
        {
            base.Dispose();
            if (mHidDevice != null)
            {
                // After this, Name returns "USB: ???" and every member that touches mHidDevice
                // needs a new connection.
                mHidDevice.Dispose();
                mHidDevice = null;
            }
        }

        protected override void OnA2LModuleChanged()
        {
            if (mMegaIfData != null)
            {
                // Picks the MEGA_USB entry of the module's interface data. If there is none, a
                // default Connection is used, so Send_CRO always has delay values while a module
                // is loaded.
                mMegaIfDataUSB = mMegaIfData.Find<Common.A2L.A2LMegaModuleIfData.Connection>(o => (o.Type == Common.A2L.A2LMegaModuleIfData.Connection.eType.MEGA_USB));
                if (mMegaIfDataUSB == null)
                {
                    mMegaIfDataUSB = new Common.A2L.A2LMegaModuleIfData.Connection();
                }
            }
            else
            {
                mMegaIfDataUSB = null;
            }
            base.OnA2LModuleChanged();
        }

        /// <summary>
        /// The display name of the connection
        /// </summary>
        public override string Name
        {
            get
            {
                if (mHidDevice != null)
                {
                    return String.Format("USB: {0}", mHidDevice.Manufacturer);
                }
                return "USB: ???";
            }
        }

        protected override byte GetCCPPaketSize()
        {
            // Takes the smaller of the stored size and what the device reports now.
            return (byte)Math.Min(mPaketSize, mHidDevice.Capabilities.OutputReportByteLength - 1);
        }

        protected override CRO CreateCRO()
        {
            return new CRO(GetCCPPaketSize());
        }

        protected override DTO CreateDTO()
        {
            return new DTO(GetCCPPaketSize());
        }

        protected override bool MOVE(uint AnzahlByte)
        {
            // Moves USBDeviceScan.mLastUpdate two seconds into the future; a scan only raises that
            // value, never lowers it.
            USBDeviceScan.mLastUpdate = DateTime.Now.AddSeconds(2);
            // Because Send_CRO resets these flags when it returns, they apply only to the first
            // CRO sent by base.MOVE: a timeout there is not logged and counts as success.
            mErrorOnTimeout = false;
            mSuccessOnTimeout = true;
            bool Success = base.MOVE(AnzahlByte);
            // These are cleared again after the move, so the next Send_CRO after MOVE also logs
            // neither a failed send nor a timeout.
            mErrorOnCRO = false;
            mErrorOnTimeout = false;
            return Success;
        }

        public override bool MoveReferenceToWorkPage()
        {
            bool Success;
            try
            {
                // InUse stays set during the page switch and its device test. A device-change scan
                // running in that window closes or reopens the connection instead of removing it.
                InUse = true;
                Success = base.MoveReferenceToWorkPage();
                TestDevice(10, 500);
            }
            finally
            {
                InUse = false;
            }
            return Success;
        }

        public override bool MoveWorkToReferencePage()
        {
            bool Success;
            try
            {
                InUse = true;
                Success = base.MoveWorkToReferencePage();
                TestDevice(10, 500);
            }
            finally
            {
                InUse = false;
            }
            return Success;
        }

        public override bool Test()
        {
            // Suppressed during programming, where the device may drop off the bus.
            if (mIgnoreUSBRemoval)
            {
                return true;
            }
            else
            {
                return base.Test();
            }
        }

        public override bool Program(Common.A2L.MemoryPage[] memoryPages)
        {
            try
            {
                return base.Program(memoryPages);
            }
            finally
            {
                // Runs even if base.Program throws, so the suppression never outlives a
                // programming run.
                mIgnoreUSBRemoval = false;
            }
        }

        protected override bool OnProgrammInitialize(Common.A2L.MemoryPage[] memoryPages, Common.LogEntry logEntry)
        {
            USBDeviceScan.mLastUpdate = DateTime.Now.AddSeconds(2);
            // Set before the base call so Test succeeds for the whole initialize step.
            mIgnoreUSBRemoval = true;
            bool Success = base.OnProgrammInitialize(memoryPages, logEntry);
            mErrorOnCRO = false;
            mErrorOnTimeout = false;
            return Success;
        }

        protected override bool OnProgrammFinalize(Common.A2L.MemoryPage[] memoryPages, Common.LogEntry logEntry)
        {
            USBDeviceScan.mLastUpdate = DateTime.Now.AddSeconds(2);
            mIgnoreUSBRemoval = true;
            bool Success = base.OnProgrammFinalize(memoryPages, logEntry);
            mErrorOnCRO = false;
            mErrorOnTimeout = false;
            return Success;
        }

        protected override bool OnConnect()
        {
            // A closed handle, for example after a disconnect, fails the connect at once without
            // sending anything.
            if (!HidDevice.IsOpen)
            {
                return false;
            }
            mErrorOnCRO = false;
            mErrorOnTimeout = false;
            if (!base.OnConnect())
            {
                // when the Mega has no affect on connect, then try same delay like program
                USBDeviceScan.mLastUpdate = DateTime.Now.AddSeconds(2);
                return false;
            }
            mIgnoreUSBRemoval = false;
            return true;
        }

        /// <summary>
        /// One-shot options for the next Send_CRO. At its end they go back to true, true, false and
        /// true; mSuccessOnTimeout starts out true but is reset to false.
        /// </summary>
        private bool mErrorOnTimeout = true;
        private bool mSuccessOnTimeout = true;
        private bool mErrorOnCRO = true;
        private bool mExpectDTO = true;
        protected override bool Send_CRO(CRO cro, DTO dto, int Timeout_ms)
        {
            bool Success = true;

            // The counter is pre-incremented, so the first CRO carries 1; the response must echo
            // it.
            cro.CTR = ++mCTR;
            // Requires 1 Byte ReportId on begin
            byte[] croData = new byte[1 + cro.mData.Length];
            // Report id 0 goes in front, so the CCP bytes start at offset 1 of the report.
            croData[0] = 0x00;
            Array.Copy(cro.mData, 0, croData, 1, cro.mData.Length);

            // Own implementation to ensure that a retry occurs when SetOutputRecord failed
            for (int retry = 0; retry < 3; retry++)
            {
                Success = mHidDevice.SetOutputRecord(croData);
                if (Success)
                {
                    break;
                }
            }
            if ((!Success) && (mErrorOnCRO))
            {
                Common.LogEntry.Create(Common.LogEntry.eLogKind.ERR, 99, "USB", "CRO: " + ByteArrayToString(cro.mData));
            }

            int DelayCmd_ms;
            switch (cro.CMD)
            {
                case MAT.Comm.CCP.CCP_Commands.cmCONNECT:
                    // mMegaIfDataUSB must be non-null here, which means an A2L module with
                    // interface data has been loaded.
                    DelayCmd_ms = mMegaIfDataUSB.DelayCmConnect;
                    break;
                case CCP_Commands.cmPROGRAM:
                    // Write Flash
                    if (cro.mData[2] == 0x06)
                    {
                        DelayCmd_ms = mMegaIfDataUSB.DelayCmProgram2;
                    }
                    else
                    {
                        DelayCmd_ms = mMegaIfDataUSB.DelayCmProgram1;
                    }
                    break;
                case CCP_Commands.cmCLEAR_MEMORY:
                    // Integer arithmetic: a size of 1024 with DelayCmClear 10 gives 1024 * 10 /
                    // 512 = 20 ms.
                    int size = cro.ReadInt32(0);
                    DelayCmd_ms = size * mMegaIfDataUSB.DelayCmClear / 512;
                    break;
                case CCP_Commands.cmMOVE:
                    // For example, 4096 bytes with DelayCmMove 5 gives 4096 * 5 / 2048 = 10 ms.
                    int memSize = cro.ReadInt32(0);
                    DelayCmd_ms = memSize * mMegaIfDataUSB.DelayCmMove / 2048;
                    break;
                default:
                    DelayCmd_ms = mMegaIfDataUSB.DelayCmOther;
                    break;
            }
            Common.PerformanceTimer.Wait(DelayCmd_ms);

            // The timeout is at least three times the command delay; a 20 ms delay raises a
            // smaller timeout to 60 ms.
            if (Timeout_ms < DelayCmd_ms * 3) { Timeout_ms = DelayCmd_ms * 3; }

            if ((mExpectDTO) && (dto != null))
            {
                // The timeout is counted from after the command delay.
                long StartTick = Common.PerformanceTimer.Tick1ms;
                CCP_Commands Last_CMD = CCP_Commands.cmNone;
                byte LastCTR = 0;
                eCRC Last_CRC = eCRC.crcAcknowledge_NoError;

                CCP_Commands resp_CMD = CCP_Commands.cmNone;
                eCRC resp_CRC = eCRC.crcAcknowledge_NoError;

                while (true)
                {
                    HIDLibrary.HidDeviceData input = mHidDevice.GetInputRecord();
                    Success = input.Status == HIDLibrary.HidDeviceData.ReadStatus.Success;
                    if (Success)
                    {
                        // Data[0] is the report id; bytes 1 to 3 hold the command, the return code
                        // and the counter.
                        resp_CMD = (CCP_Commands)input.Data[1];
                        resp_CRC = (eCRC)input.Data[2];
                        byte resp_CTR = input.Data[3];
                        // only handle the first time response of each 4 bytes
                        if ((Last_CMD != resp_CMD) || (Last_CRC != resp_CRC) || (LastCTR != resp_CTR))
                        {
                            // only CTR match with CRO is response of CRO
                            if ((resp_CMD == CCP_Commands.cmCRM) && (resp_CTR == cro.CTR))
                            {
                                bool responseHandled = false;
                                switch (resp_CRC)
                                {
                                    case eCRC.crcAcknowledge_NoError:
                                        // when the response has no error, then copy to dto
                                        Array.Copy(input.Data, 1, dto.mData, 0, dto.mData.Length);
                                        Success = true;
                                        responseHandled = true;
                                        break;
                                    case eCRC.crcFlashBusy:
                                        // the flash_busy is no error, because must be repeated
                                        Success = false;
                                        responseHandled = true;
                                        break;
                                    case eCRC.crcDeviceBusy:
                                        // the device_busy waits for the next response
                                        break;
                                    case eCRC.crcParaOutOfRange:
                                    default:
                                        // when the response has a CRC fault, then jump out
                                        Array.Copy(input.Data, 1, dto.mData, 0, dto.mData.Length);
                                        Common.LogEntry.Create(Common.LogEntry.eLogKind.ERR, 99, "USB", "Error DTO: " + ByteArrayToString(dto.mData));
                                        Success = false;
                                        responseHandled = true;
                                        break;
                                }
                                if (responseHandled)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Info with same CTR, but not CRM
                                Array.Copy(input.Data, 1, dto.mData, 0, dto.mData.Length);
                                Common.LogEntry.Create(Common.LogEntry.eLogKind.ERR, 99, "USB", "Wrong DTO: " + ByteArrayToString(dto.mData));
                            }
                            Last_CMD = resp_CMD;
                            Last_CRC = resp_CRC;
                            LastCTR = resp_CTR;
                        }
                    }
                    // A zero device handle, as after a disconnect, ends the wait the same way a
                    // timeout does.
                    if ((mHidDevice.DeviceHandle == 0) || ((Common.PerformanceTimer.Tick1ms - StartTick) > Timeout_ms))
                    {
                        if (mErrorOnTimeout)
                        {
                            Common.LogEntry.Create(Common.LogEntry.eLogKind.ERR, 99, "USB", "Timeout CRO: " + ByteArrayToString(cro.mData));
                            Success = false;
                        }
                        else
                        {
                            // When timeouts are not errors, the result is whatever
                            // mSuccessOnTimeout says, which is true only when MOVE set it.
                            Success = mSuccessOnTimeout;
                        }
                        break;
                    }
                    // Do 10 Repeats
                    Common.PerformanceTimer.Wait(Timeout_ms / 10);
                }
            }
            else
            {
                // Skipping the wait uses up the flag, so the next call waits for a response again.
                mExpectDTO = true;
            }
            // Defaults are restored on every path, which is why the callers' overrides last for
            // one call only.
            mErrorOnCRO = true;
            mErrorOnTimeout = true;
            mSuccessOnTimeout = false;
            return Success;
        }

        protected override void MeasurementPump()
        {
            // Starts a thread with the working code
            Thread pump = new Thread(USBMeasurementPump);
            pump.Name = "USBMeasurementPump";
            pump.Start();
            // Waits until the work is done
            base.MeasurementPump();
            pump.Join();
        }

        protected void USBMeasurementPump()
        {
            // This event is signalled by the overlapped read when it completes.
            ManualResetEvent mri = new ManualResetEvent(false);
            NativeOverlapped oOverlapped = new NativeOverlapped();
            oOverlapped.EventHandle = mri.SafeWaitHandle.DangerousGetHandle();

            mStartOfMeasurement = Common.PerformanceTimer.Tick1ms;

            mReadBuffer = new byte[mHidDevice.Capabilities.InputReportByteLength];
            // Both the buffer and the overlapped block are pinned because the native read writes
            // into them after ReadAsync has returned.
            GCHandle hBuff = GCHandle.Alloc(mReadBuffer, GCHandleType.Pinned);
            GCHandle hOverlapped = GCHandle.Alloc(oOverlapped, GCHandleType.Pinned);

            mHidDevice.ReadAsync(hBuff, mReadBuffer.Length, hOverlapped);

            try
            {
                int numRead = 0;
                // Index 0 is termination and index 1 is read completion. WaitAny reports the
                // lowest signalled index, so termination wins. After 200 ms without a signal it
                // returns WaitHandle.WaitTimeout and the loop waits again.
                WaitHandle[] events = new WaitHandle[] { mTerminate, mri };

                int eventIndex = 1;
                while (eventIndex != 0)
                {
                    eventIndex = WaitHandle.WaitAny(events, 200, true);

                    switch (eventIndex)
                    {
                        case 1:
                            bool readFailed = false;
                            do
                            {
                                // Completed reads are drained in a loop: ReadAsync is issued
                                // again, and as long as it returns true, the new data is collected
                                // at once.
                                if (mHidDevice.ReadEnd(ref oOverlapped, ref numRead, true))
                                {
                                    // ReportID            = mReadBuffer[0];
                                    // ODT-Nr              = mReadBuffer[1];
                                    CCPMeasurementData data = GetFreeMeasurementData();

                                    // Byte 0 is the report id, byte 1 the ODT number, and the
                                    // payload starts at byte 2.
                                    data.ODTNr = mReadBuffer[1];
                                    // Milliseconds since the pump started, cast to uint.
                                    data.TimeStamp = (uint)(Common.PerformanceTimer.Tick1ms - mStartOfMeasurement);
                                    data.CANId = DAQ;
                                    Array.Copy(mReadBuffer, 2, data.Data, 0, data.Data.Length);

                                    Enqueue(data);                            
                                }
                                else
                                {
                                    int lastErr = Marshal.GetLastWin32Error();
                                    // A failed ReadEnd with last error 0 is not treated as an
                                    // error.
                                    if (lastErr != ERROR_SUCCESS)
                                    {
                                        eventIndex = 0;
                                        readFailed = true;
                                        break;
                                    }
                                }
                                // The event is reset before the next read is issued, so WaitAny
                                // blocks until that read signals it.
                                mri.Reset();
                            } while (mHidDevice.ReadAsync(hBuff, mReadBuffer.Length, hOverlapped));

                            // A pending read is the normal way out of the drain loop; any other
                            // error stops the pump.
                            if ((!readFailed) && (Marshal.GetLastWin32Error() != USBConnection.ERROR_IO_PENDING))
                            {
                                eventIndex = 0;
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The outstanding read is cancelled before the pinned buffer and overlapped block
                // are freed, so the driver does not write into released memory.
                mHidDevice.ReadCancel();
                mri.Close();
                hOverlapped.Free();
                mri = null;
                hBuff.Free();
                mReadBuffer = null;
            }
        }
    }
}
