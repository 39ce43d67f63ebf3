/*
 * Talks to a control unit through CCP request and response frames; derived classes supply the
 * frame objects, the packet size and the actual send. Connection parameters and page addresses
 * start from built-in defaults, and the A2L module's interface data can override them each time a
 * module is assigned. Each public operation (upload, download, page move, checksum, flash
 * programming, DAQ setup) wraps its commands between a counted CONNECT and DISCONNECT guarded by a
 * recursive mutex, so nested operations share one real session. A background pump thread takes
 * received DAQ packets from a queue fed by Enqueue, recycles their buffers through a free pool,
 * and copies their bytes into the registered measurement list's elements.
 */
namespace MAT.Comm.CCP
{
   using System;
   using System.Drawing;
   using System.ComponentModel;
   using System.Windows.Forms;
   using System.Collections.Generic;
   using System.Threading;
   using Common;
   using Common.A2L;
   using System.Collections;

   /// <summary>
   /// Derived classes implement Name, Send_CRO, GetCCPPaketSize, CreateCRO and CreateDTO. Every
   /// command helper below builds a fresh CRO/DTO pair through them and sends it through
   /// SendRequest.
   /// </summary>
   public abstract class CCPConnection : IConnection, IDisposable
   {
      /// <summary>
      /// Timeout in milliseconds for most single commands; the flash clear timeout is also scaled
      /// from this value.
      /// </summary>
      private const Int32 TIMEOUT_MESSAGE_START = 200;
      /// <summary>
      /// Timeout in milliseconds for each ACTION_SERVICE attempt, several times longer than a
      /// normal command.
      /// </summary>
      private const Int32 TIMEOUT_ACTION_SERVICE = 5000;
      /// <summary>
      /// Number of bytes per outer step when flashing; each step is further split into PROGRAM
      /// frames no larger than the CRO.
      /// </summary>
      private const Int32 FLASH_BLOCKSIZE = 128;

      public abstract String Name { get; }

      private A2LModule mA2LModule;
      public A2LModule A2LModule
      {
         get 
         { 
            return mA2LModule; 
         }
         set
         {
            // Reacts only to a different instance, so assigning the same module again does not
            // re-read its interface data.
            if (mA2LModule != value)
            {
               mA2LModule = value;
               if (mA2LModule != null)
               {
                  // While a module is set, mMegaIfData is not left null: a default instance
                  // replaces a missing entry, so the reset delay read during programming has a
                  // value.
                  mMegaIfData = mA2LModule.Find<A2LMegaModuleIfData>();
                  if (mMegaIfData == null) mMegaIfData = new A2LMegaModuleIfData();
               }
               else
                  mMegaIfData = null;
               // Recomputes every connection parameter from the new module, or restores the
               // defaults when the module is null.
               OnA2LModuleChanged();
            }
         }
      }
      protected A2LMegaModuleIfData mMegaIfData;

      protected abstract Boolean Send_CRO(CRO cro, DTO dto, Int32 Timeout_ms);
      protected abstract Byte GetCCPPaketSize();
      protected abstract CRO CreateCRO();
      protected abstract DTO CreateDTO();

      private UInt16 mModuleId;
      public UInt16 ModuleId
      {
         get { return mModuleId; }
      }
      private UInt16 mCRO;
      public UInt16 CRO
      {
         get { return mCRO; }
      }
      private UInt16 mDTO;
      public UInt16 DTO
      {
         get { return mDTO; }
      }
      private UInt16 mDAQ;
      public UInt16 DAQ
      {
         get { return mDAQ; }
      }
      private Byte mChannelEvent;
      public Byte ChannelEvent
      {
         get { return mChannelEvent; }
      }
      private Byte mDAQListNr;
      public Byte DAQListNr
      {
         get { return mDAQListNr; }
      }
      private UInt16 mTransmissonRatePrescaler;
      public UInt16 TransmissonRatePrescaler
      {
         get { return mTransmissonRatePrescaler; }
      }

      /// <summary>
      /// Recursive mutex held by one thread from CONNECT until DISCONNECT; it serializes CCP
      /// sessions across threads while letting the owning thread nest operations.
      /// </summary>
      private System.Threading.Mutex mConnected = new System.Threading.Mutex();

      private Int32 mAddressReferencePage;
      public Int32 AddressReferencePage
      {
         get { return mAddressReferencePage; }
      }
      private Int32 mAddressWorkPage;
      public Int32 AddressWorkpage
      {
         get { return mAddressWorkPage; }
      }
      private UInt32 mPageSize;
      public UInt32 PageSize
      {
         get { return mPageSize; }
      }
      /// <summary>
      /// Each parameter is first reset to a default and then overridden only by nonzero values from
      /// the BCCP interface data, so a zero entry in the A2L leaves the default in place. Values
      /// are masked to 16 or 8 bits before narrowing.
      /// </summary>
      protected virtual void OnA2LModuleChanged()
      {
         // Init A2LModuleIfData for BCCP-Interface
         mModuleId = 0x1234;
         mCRO = 0x7EF;  // Command Receive Object
         mDTO = 0x7EE;  // Data Transmit Objekt
         mDAQ = 0x7F0;  // Data Aquisition (dynamischer CAN-ID, nur diese ID ist Meﬂdaten !!!)
         mChannelEvent = 0;
         mDAQListNr = 0; // DAQList 0 ist auf dem MEGA reserviert, die Messkan‰le von 0 bis TPAG-1 startetn in Liste 1 !
         mTransmissonRatePrescaler = 1;

         // CalibrationPage im RAM
         mAddressWorkPage = 0x00000000;

         // ReferencePage im Flash der Control Unit
         mAddressReferencePage = 0x0B000000;
         mPageSize = 0;  // Page-Gr√∂√üe

         // Without BCCP interface data, only the defaults above remain.
         A2LModuleIfDataAsap1BCCP ifDataAsap1BCCP = null;
         if (mA2LModule != null) ifDataAsap1BCCP = mA2LModule.Find<A2LModuleIfDataAsap1BCCP>();
         if (ifDataAsap1BCCP != null)
         {
            if (ifDataAsap1BCCP.TPBLOB != null)
            {
               if (ifDataAsap1BCCP.TPBLOB.StationAddress != 0)
                  mModuleId = (UInt16)(ifDataAsap1BCCP.TPBLOB.StationAddress & 0xFFFF);
               if (ifDataAsap1BCCP.TPBLOB.CRO != 0)
                  mCRO = (UInt16)(ifDataAsap1BCCP.TPBLOB.CRO & 0xFFFF);
               if (ifDataAsap1BCCP.TPBLOB.DTO != 0)
                  mDTO = (UInt16)(ifDataAsap1BCCP.TPBLOB.DTO & 0xFFFF);

               // A page counts as the working page only if its type has both the working and the
               // global flags; a page with only the working flag is ignored.
               A2LModuleIfDataAsap1BCCP.DefinedPages.eType workingPage = A2LModuleIfDataAsap1BCCP.DefinedPages.eType.PageWorking | A2LModuleIfDataAsap1BCCP.DefinedPages.eType.PageGlobal;
               // The page size comes from whichever matching page is listed last, so with both a
               // working and a reference page, the later one sets mPageSize.
               foreach (A2LModuleIfDataAsap1BCCP.DefinedPages pages in ifDataAsap1BCCP.TPBLOB.ForEach<A2LModuleIfDataAsap1BCCP.DefinedPages>())
               {
                  if ((pages.Type & workingPage) == workingPage)
                  {
                     mAddressWorkPage = pages.Address;
                     mPageSize = (UInt32)pages.Size;
                  }
                  // The reference page needs an exact type match, unlike the flag test used for
                  // the working page.
                  if (pages.Type == A2LModuleIfDataAsap1BCCP.DefinedPages.eType.PageReference)
                  {
                     mAddressReferencePage = pages.Address;
                     mPageSize = (UInt32)pages.Size;
                  }
               }
            }
            A2LModuleIfDataAsap1BCCP.Source ifDataSource = ifDataAsap1BCCP.Find<A2LModuleIfDataAsap1BCCP.Source>();
            if (ifDataSource != null && ifDataSource.QPBLOB != null)
            {
               if (ifDataSource.QPBLOB.DAQ != 0)
                  mDAQ = (UInt16)(ifDataSource.QPBLOB.DAQ & 0xFFFF);
               if (ifDataSource.QPBLOB.DAQListNr != 0)
                  mDAQListNr = (Byte)(ifDataSource.QPBLOB.DAQListNr & 0xFF);
            }
            // The raster's channel event is applied even when it is zero, unlike the other
            // overrides.
            A2LModuleIfDataAsap1BCCP.Raster raster = ifDataAsap1BCCP.Find<A2LModuleIfDataAsap1BCCP.Raster>();
            if (raster != null)
               mChannelEvent = (Byte)(raster.CCPChannelEvent & 0xFF);
         }
      }

      private IMeasurementListener mMeasurementListener;
      public IMeasurementListener MeasurementListener
      {
         get 
         { 
            return mMeasurementListener; 
         }
         set
         {
            if (mMeasurementListener != value)
            {
               // Takes the same lock that ProcessData holds while calling the listener, so
               // swapping listeners waits for a notification in progress.
               lock (this)
               {
                  mMeasurementListener = value;
               }
            }
         } 
      }
      /// <summary>
      /// Nesting counter raised by each successful CONNECT and by Program, and lowered by each
      /// DISCONNECT and at the end of Program; InUse reports whether it is above zero.
      /// </summary>
      private Int32 mInUse;
      public Boolean InUse 
      {
         get 
         { 
            return mInUse > 0; 
         }
         set
         {
            if (value) mInUse++;
            else mInUse--;
         } 
      }

      /// <summary>
      /// Guarded by the lock on mMeasurementDataFree, which Enqueue also holds. The lock is
      /// reentrant, so Enqueue can set this property inside its own lock.
      /// </summary>
      private DateTime mLastResponseTime;
      public DateTime LastResponseTime
      {
         get
         {
            lock (mMeasurementDataFree)
            {
               return mLastResponseTime;
            }
         }
         private set
         {
            lock (mMeasurementDataFree)
            {
               mLastResponseTime = value;
            }
         }
      }


      /// <summary>
      /// Starts the measurement pump thread through Open and returns true in every case.
      /// </summary>
      public virtual Boolean Initialize()
      {
         Open();
         return true;
      }
      /// <summary>
      /// Subscribers are notified before Close stops the pump thread.
      /// </summary>
      public virtual void Dispose()
      {
         if (Disposing != null) Disposing(this, EventArgs.Empty);
         Close();
      }

      protected virtual void Open()
      {
         StartMeasurement();
      }
      protected virtual void Close()
      {
         StopMeasurement();
      }


      /// <summary>
      /// Nesting depth of CONNECT on the thread that holds mConnected. Only the step from zero to
      /// one sends a real CONNECT, and only the step from one back to zero sends DISCONNECT.
      /// </summary>
      private Int32 mConnectedCount;

      /// <summary>
      /// Every command goes through here. A successful reply refreshes LastResponseTime; a failure
      /// leaves it unchanged.
      /// </summary>
      private Boolean SendRequest(CRO cro, DTO dto, Int32 Timeout_ms)
      {
         if (!Send_CRO(cro, dto, Timeout_ms)) return false;
         LastResponseTime = DateTime.Now;
         return true;
      }

      /// <summary>
      /// Acquires the mutex, failing at once when timeout is 0 and another thread holds it, and
      /// keeps it held on success until DISCONNECT. Example: Download nested inside
      /// ActionServiceAndDownload finds the count at 2 and returns true without sending a frame.
      /// </summary>
      private Boolean CONNECT(Int32 timeout)
      {
         if (!mConnected.WaitOne(timeout, true)) return false;
         mConnectedCount++; // Function not multitasking aware !!
         InUse = true;
         if (mConnectedCount > 1) return true;

         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmCONNECT;
         cro.WriteInt16(0, (Int16)mModuleId);
         Boolean Success = SendRequest(cro, CreateDTO(), TIMEOUT_MESSAGE_START);
         // On failure the count, InUse and the mutex are all rolled back, so a failed CONNECT must
         // not be followed by DISCONNECT.
         if (!Success)
         {
            mConnectedCount--;
            InUse = false;
            mConnected.ReleaseMutex();
         }
         return Success;
      }
      private Boolean DISCONNECT(Byte Parameter)
      {
         // The mutex is recursive, so the owning thread's zero-timeout wait succeeds at once and
         // raises its hold to two.
         if (!mConnected.WaitOne(0, true)) return false; // Nicht CONNECTED oder MultitaskingSchutz greift
         if (mConnectedCount == 0) return false; // Not Connected

         Boolean Success = true;
         // Only the outermost level sends the DISCONNECT frame; inner levels just unwind the
         // counters.
         if (mConnectedCount == 1)
         {
            CRO cro = CreateCRO();
            cro.CMD = CCP_Commands.cmDISCONNECT;
            cro[0] = Parameter;
            cro.WriteInt16(2, (Int16)mModuleId);
            Success = SendRequest(cro, CreateDTO(), TIMEOUT_MESSAGE_START);
         }
         mConnectedCount--;
         InUse = false;

         // Two releases: one matches the wait above, and one matches the hold left by the
         // corresponding CONNECT.
         mConnected.ReleaseMutex();
         mConnected.ReleaseMutex();

         return Success;
      }

      /// <summary>
      /// Sets memory transfer address Nr; this class uses 0 as the transfer address and 1 as the
      /// MOVE destination in MovePage.
      /// </summary>
      private Boolean SET_MTA(Byte Nr, Byte AdrExt, Int32 Adresse)
      {
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmSET_MTA;
         cro[0] = Nr;
         cro[1] = AdrExt;
         cro.WriteInt32(2, Adresse);
         return SendRequest(cro, CreateDTO(), TIMEOUT_MESSAGE_START);
      }
      private Boolean CLEAR_MEMORY(Int32 AnzahlByte, Int32 timeout)
      {
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmCLEAR_MEMORY;
         cro.WriteInt32(0, AnzahlByte);
         return SendRequest(cro, CreateDTO(), timeout);
      }
      /// <summary>
      /// size is both input and output: it is capped to what one frame carries and handed back, so
      /// the caller advances by the bytes actually sent. Example with a 6-byte CRO: size 128
      /// becomes 6 and is sent with PROGRAM_6 from byte 0; size 2 is sent with PROGRAM, the count
      /// in byte 0 and the data from byte 1.
      /// </summary>
      private Boolean PROGRAM(Byte[] Daten, Int32 offset, ref Int32 size)
      {
         CRO cro = CreateCRO();
         if (size > cro.Length) size = cro.Length;
         // The six-byte command is used only when exactly six bytes fill the whole CRO. Otherwise
         // byte 0 holds the count, which trims size to Length - 1.
         if (size == 6 && size == cro.Length)
         {
            cro.CMD = CCP_Commands.cmPROGRAM_6;
            cro.CopyFrom(0, Daten, offset, size);
         }
         else
         {
            if (size > (cro.Length - 1)) size = cro.Length - 1;
            cro.CMD = CCP_Commands.cmPROGRAM;
            cro[0] = (Byte)size;
            cro.CopyFrom(1, Daten, offset, size);
         }
         return SendRequest(cro, CreateDTO(), TIMEOUT_MESSAGE_START);
      }
      /// <summary>
      /// Same framing rules as PROGRAM, using the DNLOAD and DNLOAD_6 commands.
      /// </summary>
      private Boolean DNLOAD(Byte[] Daten, Int32 offset, ref Int32 size)
      {
         CRO cro = CreateCRO();
         if (size > cro.Length) size = cro.Length;
         if (size == 6 && size == cro.Length)
         {
            cro.CMD = CCP_Commands.cmDNLOAD_6;
            cro.CopyFrom(0, Daten, offset, size);
         }
         else
         {
            if (size > (cro.Length - 1)) size = cro.Length - 1;
            cro.CMD = CCP_Commands.cmDNLOAD;
            cro[0] = (Byte)size;
            cro.CopyFrom(1, Daten, offset, size);
         }
         return SendRequest(cro, CreateDTO(), TIMEOUT_MESSAGE_START);
      }
      /// <summary>
      /// Reads up to one DTO's worth of bytes from the current MTA; size is trimmed to dto.Length
      /// and returned so callers can advance by it.
      /// </summary>
      private Boolean UPLOAD(Byte[] Data, Int32 offset, ref Int32 size)
      {
         CRO cro = CreateCRO();
         DTO dto = CreateDTO();
         if (size > dto.Length) size = dto.Length;
         cro.CMD = CCP_Commands.cmUPLOAD;
         cro[0] = (Byte)size;
         if (!SendRequest(cro, dto, TIMEOUT_MESSAGE_START)) return false;
         dto.CopyTo(0, Data, offset, size);
         return true;
      }
      /// <summary>
      /// Like UPLOAD, but carries its own address and extension, so Upload addresses each chunk
      /// explicitly as deviceAddress plus the offset.
      /// </summary>
      private Boolean SHORT_UP(Byte AdrExt, Int32 Adresse, Byte[] Data, Int32 offset, ref Int32 size)
      {
         CRO cro = CreateCRO();
         DTO dto = CreateDTO();
         if (size > dto.Length) size = dto.Length;
         cro.CMD = CCP_Commands.cmSHORT_UP;
         cro[0] = (Byte)size;
         cro[1] = AdrExt;
         cro.WriteInt32(2, Adresse);
         if (!SendRequest(cro, dto, TIMEOUT_MESSAGE_START)) return false;
         dto.CopyTo(0, Data, offset, size);
         return true;
      }
      private Boolean TEST(Int32 Kennung, Byte[] Puffer, Byte iProzessorkennung)
      {
         CRO cro = CreateCRO();
         DTO dto = CreateDTO();
         cro.CMD = CCP_Commands.cmTEST;
         cro.WriteInt16(9, (Int16)Kennung);
         cro[2] = iProzessorkennung;
         if (!SendRequest(cro, dto, TIMEOUT_MESSAGE_START)) return false;
         dto.CopyTo(0, Puffer, 0, dto.Length);
         return true;
      }
      /// <summary>
      /// Uses a fixed 30-second timeout; on failure Checksumme is 0 and the method returns false.
      /// </summary>
      private Boolean BUILD_CHKSUM(Int32 Size, out UInt32 Checksumme)
      {
         CRO cro = CreateCRO();
         DTO dto = CreateDTO();
         cro.CMD = CCP_Commands.cmBUILD_CHKSUM;
         cro.WriteInt32(0, (Int32)Size);
         if (!SendRequest(cro, dto, 30000))
         {
            Checksumme = 0;
            return false;
         }
         Checksumme = (UInt32)dto.ReadInt32(0);
         return true;
      }
      /// <summary>
      /// Callers fill the CRO payload. The command byte is overwritten here, so the same CRO can be
      /// resent on each retry.
      /// </summary>
      private Boolean ACTION_SERVICE(CRO cro, DTO dto)
      {
         cro.CMD = CCP_Commands.cmACTION_SERVICE;
         return SendRequest(cro, dto, TIMEOUT_ACTION_SERVICE);
      }
      private Boolean SELECT_CAL_PAGE()
      {
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmSELECT_CAL_PAGE;
         return SendRequest(cro, CreateDTO(), TIMEOUT_MESSAGE_START);
      }
      /// <summary>
      /// Copies AnzahlByte bytes from MTA 0 to MTA 1 as MovePage sets them up, with a 10-second
      /// timeout; derived classes may override it.
      /// </summary>
      protected virtual Boolean MOVE(UInt32 AnzahlByte)
      {
         CRO cro = CreateCRO();
         DTO dto = CreateDTO();
         cro.CMD = CCP_Commands.cmMOVE;
         cro.WriteInt32(0, (Int32)AnzahlByte);
         return SendRequest(cro, dto, 10000);
      }

      /// <summary>
      /// The first two DTO bytes carry the ODT count and the first PID; both out values are 0 on
      /// failure.
      /// </summary>
      private Boolean GET_DAQ_SIZE(Byte DAQ_List_Nr, UInt16 DTO_CAN_Id, out Byte MaxODTCount, out Byte First_PID)
      {
         CRO cro = CreateCRO();
         DTO dto = CreateDTO();
         cro.CMD = CCP_Commands.cmGET_DAQ_SIZE;
         cro[0] = DAQ_List_Nr;
         cro.WriteInt16(2, (Int16)DTO_CAN_Id);
         if (!SendRequest(cro, dto, TIMEOUT_MESSAGE_START))
         {
            MaxODTCount = 0;
            First_PID = 0;
            return false;
         }
         MaxODTCount = dto[0];
         First_PID = dto[1];
         return true;
      }
      private Boolean SET_DAQ_PTR(Byte DAQ_List_Nr, Byte ODT_Nr, Byte Element_Nr)
      {
         DTO dto = CreateDTO();
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmSET_DAQ_PTR;
         cro[0] = DAQ_List_Nr;
         cro[1] = ODT_Nr;
         cro[2] = Element_Nr;
         return SendRequest(cro, dto, TIMEOUT_MESSAGE_START);
      }
      private Boolean WRITE_DAQ(Byte Size_Of_Element, Byte Element_Adressextension, UInt32 Element_Adresse)
      {
         DTO dto = CreateDTO();
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmWRITE_DAQ;
         cro[0] = Size_Of_Element;
         cro[1] = Element_Adressextension;
         cro.WriteInt32(2, (Int32)Element_Adresse);
         return SendRequest(cro, dto, TIMEOUT_MESSAGE_START);
      }
      /// <summary>
      /// InitDAQ passes Modus 0 to stop a list and the list's StartStopMode to start it.
      /// </summary>
      private Boolean START_STOP(Byte Modus, Byte DAQ_List_Nr, Byte Last_ODT_Nr, Byte Event_ChannelNr, UInt16 Transmission_Rate_Prescaler)
      {
         DTO dto = CreateDTO();
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmSTART_STOP;
         cro[0] = Modus;
         cro[1] = DAQ_List_Nr;
         cro[2] = Last_ODT_Nr;
         cro[3] = Event_ChannelNr;
         cro.WriteInt16(4, (Int16)Transmission_Rate_Prescaler);
         return SendRequest(cro, dto, TIMEOUT_MESSAGE_START);
      }
      private Boolean SET_S_STATUS(Byte Status)
      {
         DTO dto = CreateDTO();
         CRO cro = CreateCRO();
         cro.CMD = CCP_Commands.cmSET_S_STATUS;
         cro[0] = Status;
         return SendRequest(cro, dto, TIMEOUT_MESSAGE_START);
      }

      #region IDisposer Members

      public event EventHandler Disposing;
      #endregion // IDisposer Members

      #region -- Process Generic -------------------------------------------------------

      /// <summary>
      /// A value of -1 means no programming stage is active, so CurrentProgress returns
      /// mCurrentProgress unscaled.
      /// </summary>
      private Int32 mProgressStepSize = -1;
      private Int32 mCurrentProgress;
      private Int32 mProgressStepBase;
      protected void ResetProgress()
      {
         mProgressStepSize = -1;
         mCurrentProgress = 0;
      }
      /// <summary>
      /// Maps the current step's percentage into that step's share of the whole job. Example: base
      /// 33, step size 33 and mCurrentProgress 50 give 33 + 50*33/100 = 49.
      /// </summary>
      public Int32 CurrentProgress
      {
         get
         {
            if (mProgressStepSize == -1) return mCurrentProgress;
            return mProgressStepBase + ((mCurrentProgress * mProgressStepSize) / 100);
         }
      }
      public A2LMegaModuleIfData MegaIfData
      {
         get
         {
            return mMegaIfData;
         }
      } // MegaIfData
      private eOperation mCurrentOperation;
      public eOperation CurrentOperation
      {
         get 
         {
            return mCurrentOperation; 
         }
      }
      #endregion // -- Generic -------------------------------------------------------

      #region -- Process Program -------------------------------------------------------

      /// <summary>
      /// Only the entry at index 0 is ever set up for DAQ or processed.
      /// </summary>
      private List<CCPMeasurementList> mMeasurementLists = new List<CCPMeasurementList>();
      private Thread mThread;
      /// <summary>
      /// Manual reset, so it stays signalled until StartMeasurement resets it, and the pump cannot
      /// miss it.
      /// </summary>
      protected EventWaitHandle mTerminate = new EventWaitHandle(false, EventResetMode.ManualReset);
      /// <summary>
      /// Counts packets waiting in mMeasurementData; a new one is created for each pump run.
      /// </summary>
      private Semaphore mDataAvailable;
      /// <summary>
      /// Binary semaphore the pump holds while distributing one packet. Changes to the measurement
      /// lists take it first, so they never run in the middle of a packet.
      /// </summary>
      private Semaphore ProcessingData = new Semaphore(1, 1);
      private Queue<CCPMeasurementData> mMeasurementData = new Queue<CCPMeasurementData>(500);
      /// <summary>
      /// Pool of reusable packet buffers. It is also the lock object for both queues and for
      /// LastResponseTime.
      /// </summary>
      private Queue<CCPMeasurementData> mMeasurementDataFree = new Queue<CCPMeasurementData>(500);

      /// <summary>
      /// Sequence: connect, switch the unit to bootloader mode and reset it, close the session,
      /// reconnect with up to 11 attempts, run clear, download and verify up to three times, switch
      /// back to normal mode and reset, then probe the device. Returns false at the first failed
      /// stage.
      /// </summary>
      public virtual Boolean Program(MemoryPage[] memoryPages)
      {
         ResetProgress();

         if (!OnConnect()) return false;

         Boolean successful = true;
         try
         {
            InUse = true;
            LogEntry logEntry = LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", "");
            Int32 offset = 0;
            Int32 allSize = 0;

            // get total size of memory pages
            foreach (MemoryPage memoryPage in memoryPages) allSize += 3*(memoryPage.DeviceSize);

            try
            {
                /* Enter device to bootloader mode */
                if (successful) successful = OnProgrammInitialize(memoryPages, logEntry);
            }
            finally
            {
               // The session is closed whether or not initialization succeeded, so the reconnect
               // below starts a fresh session.
               DISCONNECT(0);
            }

            /* Reconnect to the device */
            if (successful) successful = TryConnect(10, 500);

            if (successful)
            {
               int retryCount = 0;
               try
               {
                  while (successful)
                  {
                     retryCount++;
                     // offset starts again at zero for each attempt, so the progress display
                     // restarts with it.
                     offset = 0;
                     if (OnProgrammClear(memoryPages, logEntry, ref offset, ref allSize) &&
                        OnProgrammDownload(memoryPages, logEntry, ref offset, ref allSize) &&
                        OnProgrammVerify(memoryPages, logEntry, ref offset, ref allSize))
                        break;
                     // After the third failed round the loop exits with successful false, and
                     // finalize is skipped.
                     if (retryCount == 3) successful = false;
                  }
                  if (successful) successful = OnProgrammFinalize(memoryPages, logEntry);
               }
               finally
               {
                  // Closes the session opened by TryConnect, including after an exception in the
                  // loop.
                  DISCONNECT(0);
               }
            }

            /* Reconnect to the device */
            if (successful) TestDevice(10, 500);

            /* Finish */
            if (successful) 
            {
               logEntry.Description = "Programming the new firmware was successful !";
               LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);
            }
         }
         finally
         {
            // Balances the InUse = true above, even when an exception is thrown.
            InUse = false;
         }

         return successful;
      }
      /// <summary>
      /// Makes up to retries + 1 attempts, sleeping between attempts but not after the last one.
      /// Example: 10 retries at 500 ms give at most 11 attempts and about 5 seconds of waiting.
      /// </summary>
      protected Boolean TryConnect(Int32 retries, Int32 timeBetweenRetries)
      {
         Boolean successful;
         for (Int32 i = 0; ; i++)
         {
            successful = OnConnect();
            if (successful) break;
            if (i == retries) break;
            Thread.Sleep(timeBetweenRetries);
         }
         return successful;
      }
      /// <summary>
      /// Overridable hook; the default connects without waiting for the mutex.
      /// </summary>
      protected virtual Boolean OnConnect()
      {
         return CONNECT(0);
      }
      protected virtual Boolean OnProgrammBackup(MemoryPage[] memoryPages, LogEntry logEntry, ref Int32 offset, ref Int32 allSize)
      {
         logEntry.Description = "Making backup of current firmware ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);

         mCurrentOperation = eOperation.FirmwareUpload;
         foreach (MemoryPage page0 in memoryPages)
         {
            // Example: offset 1000 and allSize 3000 give base 33; a 1000-byte page gives step size
            // 33.
            mProgressStepBase = (offset * 100) / allSize;
            mProgressStepSize = (page0.DeviceSize * 100 / allSize);

            MemoryPage page1 = new MemoryPage(page0.A2LMemoryLayout);
            if (!Upload(page1.DeviceAddress, page1.Data)) return false;

            offset += page0.DeviceSize; 
         }
         return true;
      }
      protected virtual Boolean OnProgrammInitialize(MemoryPage[] memoryPages, LogEntry logEntry)
      {
         CRO cro = CreateCRO();

         mCurrentOperation = eOperation.WaitingForBootloaderMode;

         /* Set internal control unit state to bootloader mode */
         logEntry.Description = "Entering device in firmware upgrade mode ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);

         cro[0] = (Byte)1;
         cro[1] = (Byte)1;
         if (!ActionService(cro, CreateDTO())) return false;

         /* Reset the control unit */
         logEntry.Description = "Resetting the control unit ...";
         cro[0] = (Byte)3;
         cro[1] = (Byte)3;
         if (!ActionService(cro, null)) return false;

         // Waits the configured reset delay before returning, so the reconnect in Program does not
         // start while the unit is still resetting.
         Thread.Sleep(mMegaIfData.ResetDelay);

         return true;
      }
      /// <summary>
      /// Mirrors OnProgrammInitialize with a different service payload, followed by the same reset
      /// and delay.
      /// </summary>
      protected virtual Boolean OnProgrammFinalize(MemoryPage[] memoryPages, LogEntry logEntry)
      {
         CRO cro = CreateCRO();

         mCurrentOperation = eOperation.WaitingForNormalOperationMode;

         /* Set internal control unit state to normal operation */
         logEntry.Description = "Entering device in normal operation mode ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);

         cro[0] = (Byte)2;
         cro[1] = (Byte)2;
         if (!ActionService(cro, CreateDTO())) return false;

         /* Reset the control unit */
         logEntry.Description = "Resetting the control unit ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);

         cro[0] = (Byte)3;
         cro[1] = (Byte)3;
         if (!ActionService(cro, null)) return false;

         Thread.Sleep(mMegaIfData.ResetDelay);

         return true;
      }
      protected virtual Boolean OnProgrammClear(MemoryPage[] memoryPages, LogEntry logEntry, ref Int32 offset, ref Int32 allSize)
      {
         logEntry.Description = "Clear flash memory of device ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);

         mCurrentOperation = eOperation.FirmwareClearMemory;
         foreach (MemoryPage memoryPage in memoryPages)
         {
            mProgressStepBase = (offset * 100) / allSize;
            mProgressStepSize = (memoryPage.DeviceSize * 100 / allSize);

            if (!SET_MTA(0, 0, memoryPage.DeviceAddress)) return false;
            // The clear timeout grows with the page size as DeviceSize * 200 / 512 * 2 ms, with a
            // minimum of 1 second. Example: a 65536-byte page gives 51200 ms.
            Int32 timeout = Math.Max(1000, memoryPage.DeviceSize * TIMEOUT_MESSAGE_START / 512 * 2);
            if (!SET_MTA(0, 0, memoryPage.DeviceAddress) || !CLEAR_MEMORY(memoryPage.DeviceSize, timeout)) return false;

            offset += memoryPage.DeviceSize; 
         }
         return true;
      }
      protected virtual Boolean OnProgrammDownload(MemoryPage[] memoryPages, LogEntry logEntry, ref Int32 offset, ref Int32 allSize)
      {
         logEntry.Description = "Downloading new firmware to device ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);

         mCurrentOperation = eOperation.FirmwareProgram;
         foreach (MemoryPage memoryPage in memoryPages)
         {
            mProgressStepBase = (offset * 100) / allSize;
            mProgressStepSize = (memoryPage.DeviceSize * 100 / allSize);

            // The MTA is set once per page; PROGRAM frames carry no address, so the write position
            // follows from this starting address.
            if (!SET_MTA(0, 0, memoryPage.DeviceAddress)) return false;
            for (Int32 i = 0; i < memoryPage.Data.Length;)
            {
               mCurrentProgress = (i * 100) / memoryPage.Data.Length;
               // The last block of a page may be shorter. Example: 300 bytes give blocks of 128,
               // 128 and 44.
               Int32 block = Math.Min(FLASH_BLOCKSIZE, memoryPage.Data.Length - i);
               for(Int32 j = 0; j < block;)
               {
                  // PROGRAM trims size to one frame, so this loop resends until the block is done.
                  // With a 6-byte CRO, a 128-byte block takes 21 six-byte frames and one 2-byte
                  // frame.
                  Int32 size = block - j;
                  if (!PROGRAM(memoryPage.Data, i + j, ref size)) return false;
                  j += size;
               }
               i += FLASH_BLOCKSIZE;
               offset += block;
            }
         }
         return true;
      }
      protected virtual Boolean OnProgrammVerify(MemoryPage[] memoryPages, LogEntry logEntry, ref Int32 offset, ref Int32 allSize)
      {
         mCurrentOperation = eOperation.FirmwareUpload;
         logEntry.Description = "Verifying new firmware of device ...";
         LogEntry.Create(LogEntry.eLogKind.Information, 99, "Firmware", logEntry.Description);
         foreach (MemoryPage page0 in memoryPages)
         {
            mProgressStepBase = (offset * 100) / allSize;
            mProgressStepSize = (page0.DeviceSize * 100 / allSize);

            // A fresh page built from the same layout receives the device contents, which are then
            // compared byte by byte. One mismatch fails the round, and Program retries it.
            MemoryPage page1 = new MemoryPage(page0.A2LMemoryLayout);
            if (!Upload(page1.DeviceAddress, page1.Data)) return false;
            for (Int32 i = 0; i < page0.Data.Length; i++)
            {
               if (page1.Data[i] != page0.Data[i]) return false;
            }
            offset += page0.DeviceSize; 
         }
         return true;
      }
      /// <summary>
      /// deviceAddress -1 skips SET_MTA and continues at the current MTA, which is how
      /// ActionServiceAndDownload uses it. Up to three whole attempts are made, each restarting at
      /// byte 0.
      /// </summary>
      public Boolean Download(Int32 deviceAddress, Byte[] Data)
      {
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            mCurrentOperation = eOperation.DataSetupDownload;
            for (Int32 i = 0; i < 3; i++)
            {
               if (deviceAddress != -1) Successful = SET_MTA(0, 0, deviceAddress);
               else Successful = true;

               // For empty Data the inner loop never runs, so there is no division by zero and the
               // result is that of SET_MTA.
               for (Int32 j = 0; j < Data.Length && Successful != false; )
               {
                  mCurrentProgress = (j * 100) / Data.Length;
                  Int32 size = Data.Length - j;
                  Successful = DNLOAD(Data, j, ref size);
                  j += size;
               }
               if (Successful) break;
            }
         }
         finally
         {
            DISCONNECT(0);
         }
         return Successful;
      }
      /// <summary>
      /// Up to three attempts, each rereading the whole buffer; empty Data succeeds without sending
      /// any request.
      /// </summary>
      public Boolean Upload(Int32 deviceAddress, Byte[] Data)
      {
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            mCurrentOperation = eOperation.DataSetupUpload;
            for (Int32 i = 0; i < 3; i++)
            {
               Successful = true;
               for (Int32 j = 0; j < Data.Length && Successful != false; )
               {
                  mCurrentProgress = (j * 100) / Data.Length;
                  Int32 size = Data.Length - j;
                  Successful = SHORT_UP(0, deviceAddress + j, Data, j, ref size);
                  j += size;
               }
               if (Successful) break;
            }
         }
         finally
         {
            DISCONNECT(0);
         }
         return Successful;
      }
      /// <summary>
      /// Page addresses and size come from OnA2LModuleChanged; when no pages are defined, the size
      /// stays 0.
      /// </summary>
      public virtual Boolean MoveWorkToReferencePage()
      {
         return MovePage(mAddressWorkPage, mAddressReferencePage, mPageSize);
      }
      public virtual Boolean MoveReferenceToWorkPage()
      {
         return MovePage(mAddressReferencePage, mAddressWorkPage, mPageSize);
      }
      private Boolean MovePage(Int32 deviceAddressFrom, Int32 deviceAddressTo, UInt32 pageSize)
      {
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            if (Successful) Successful = SET_MTA(0, 0, deviceAddressFrom);
            if (Successful) Successful = SET_MTA(1, 0, deviceAddressTo);
            if (Successful) Successful = MOVE(pageSize);
         }
         finally
         {
            DISCONNECT(0);
         }
         return Successful;
      }
      /// <summary>
      /// Uses a fixed 10-second timeout, unlike the size-scaled timeout used when clearing flash
      /// during programming.
      /// </summary>
      public Boolean ClearMemory(Int32 deviceAddress, Int32 deviceSize)
      {
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            Successful = SET_MTA(0, 0, deviceAddress);
            if (Successful) Successful = CLEAR_MEMORY(deviceSize, 10000);
         }
         finally
         {
            DISCONNECT(0);
         }
         return Successful;
      }
      public Boolean SelectCalibrationPage(Int32 deviceAddress)
      {
         Boolean Successful;
         if (CONNECT(0))
         {
            try
            {
               Successful = (SET_MTA(0, 0, deviceAddress) && SELECT_CAL_PAGE());
            }
            finally
            {
               DISCONNECT(0);
            }
         }
         else
            return false;
         return Successful;
      }
      /// <summary>
      /// Returns UInt32.MaxValue for a failed connect, a failed address set or a failed checksum
      /// request.
      /// </summary>
      public UInt32 CalcChecksum(Int32 deviceAddress, Int32 deviceSize)
      {
         UInt32 chksum = UInt32.MaxValue;
         if (CONNECT(0))
         {
            try
            {
               if (!SET_MTA(0, 0, deviceAddress)) return chksum;
               if (!BUILD_CHKSUM(deviceSize, out chksum)) return UInt32.MaxValue;
            }
            finally
            {
               DISCONNECT(0);
            }
         }
         return chksum;
      }
      /// <summary>
      /// Always sends a stop first. With StartStopMode 0 the method ends there, which is how
      /// StopMeasurement stops a list; otherwise the list is configured element by element and then
      /// started.
      /// </summary>
      private Boolean InitDAQ(DAQList DAQList)
      {
         // Init DAQ-list
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            Successful = START_STOP(0, DAQList.DAQListNr, DAQList.LastODTNr, DAQList.EventChannel, DAQList.TransmissonRatePrescaler);
            if (DAQList.StartStopMode != 0)
            {
               if (Successful) Successful = SET_S_STATUS(0x80);
               Byte MaxODTCount = 0;
               Byte First_PID = 0;
               if (Successful) Successful = GET_DAQ_SIZE(DAQList.DAQListNr, DAQList.CANId, out MaxODTCount, out First_PID);
               // ODT numbers start at 0, so LastODTNr must stay below MaxODTCount. Example:
               // MaxODTCount 3 allows ODTs 0 to 2; a LastODTNr of 3 sets the error and skips
               // configuration, while Successful stays true.
               DAQList.bSizeError = (DAQList.LastODTNr >= MaxODTCount);
               if (Successful && !DAQList.bSizeError)
               {
                  foreach (DAQItem DAQItem in DAQList.DAQItems)
                  {
                     // Each element is placed by pointing at its ODT and index, then writing its
                     // size and address there.
                     Successful = SET_DAQ_PTR(DAQItem.DAQListNr, DAQItem.ODTNr, DAQItem.ODTIndex);
                     if (Successful) Successful = WRITE_DAQ(DAQItem.ElementSize, 0x00, DAQItem.ElementAddress);
                     if (!Successful) break;
                  }

                  if (Successful) Successful = SET_S_STATUS(0x80 + 0x02);                  // Reset calibration mode + Resume mode
                  if (Successful) Successful = START_STOP(DAQList.StartStopMode, DAQList.DAQListNr, DAQList.LastODTNr, DAQList.EventChannel, DAQList.TransmissonRatePrescaler);
               }
            }
         }
         finally
         {
            DISCONNECT(0);
         }
         return Successful;
      }
      /// <summary>
      /// The same CRO and DTO are resent up to three times within one session.
      /// </summary>
      public Boolean ActionService(CRO cro, DTO dto)
      {
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            for (Int32 i = 0; i < 3; i++)
            {
               Successful = ACTION_SERVICE(cro, dto);
               if (Successful) break;
            }
         }
         finally
         {
            DISCONNECT(0);
         }
         return Successful;
      }
      /// <summary>
      /// The service reply in the DTO gives the length to upload. The data is then read in chunks
      /// with UPLOAD from the current MTA, with up to three whole attempts.
      /// </summary>
      public Boolean ActionServiceAndUpload(CRO cro, DTO dto, out Byte[] uploadData)
      {
         uploadData = null;
         if (!CONNECT(0)) return false;
         Boolean Successful = true;
         try
         {
            // ActionService opens a nested CONNECT that only adds a level, so the service and the
            // upload share one session.
            if (!ActionService(cro, dto)) return false;
            UInt32 uploadSize = 
               (UInt32)dto[0]         |
               ((UInt32)dto[2] << 8)  |
               ((UInt32)dto[3] << 16) |
               ((UInt32)dto[4] << 24);
            uploadData = new Byte[uploadSize];

            // Actual upload
            for (Int32 i = 0; i < 3; i++)
            {
               Successful = true;
               for (Int32 j = 0; j < uploadSize && Successful != false; )
               {
                  Int32 size = (Int32)(uploadSize - j);
                  Successful = UPLOAD(uploadData, j, ref size);
                  j += size;
               }
               if (Successful) break;
            }
         }
         finally
         {
            DISCONNECT(0);
         }
         // uploadData is null after any failure, including an early return before it is allocated.
         if (!Successful) uploadData = null;
         return Successful;
      }
      /// <summary>
      /// The service and the download run inside one session; Download with -1 keeps the MTA the
      /// service left.
      /// </summary>
      public Boolean ActionServiceAndDownload(CRO cro, DTO dto, Byte[] downloadData)
      {
         if (!CONNECT(0)) return false;
         try
         {
            if (!ActionService(cro, dto)) return false;
            return Download(-1, downloadData);
         }
         finally
         {
            DISCONNECT(0);
         }
      }

      /// <summary>
      /// The result is discarded; this only waits until the device answers a connect again.
      /// </summary>
      public void TestDevice(Int32 retries, Int32 timeBetweenRetries)
      {
         if (!TryConnect(retries, timeBetweenRetries)) return;
         DISCONNECT(0);
      }
      /// <summary>
      /// Returns true without sending anything when another thread holds the session, so a running
      /// operation counts as a responding device.
      /// </summary>
      public virtual Boolean Test()
      {
         // Lock DAQ-Handling, this may be a very asynchronous process !!
         if (!mConnected.WaitOne(0, true)) return true;

         Boolean success = OnConnect();
         if (success) DISCONNECT(0);

         // Releases this method's own wait; the hold taken by CONNECT is released by DISCONNECT.
         mConnected.ReleaseMutex();
         return success;
      }

      /// <summary>
      /// Packs every channel of the single measurement list into ODTs of at most packet size minus
      /// one bytes, numbering elements within each ODT, then sends the list to the device. Returns
      /// false when there is not exactly one list or when no element part results.
      /// </summary>
      private Boolean InitDAQ()
      {
         if (mMeasurementLists.Count != 1) return false;
         CCPMeasurementList ccpMeasurementList = mMeasurementLists[0];
         MeasurementList ccpList = ccpMeasurementList.MeasurementList;

         DAQList daqList = new DAQList();
         ccpMeasurementList.DAQList = daqList;
         daqList.DAQItems = new List<DAQItem>(ccpList.Count);
         daqList.CANId = this.DAQ;
         daqList.DAQListNr = this.DAQListNr;
         daqList.LastODTNr = 0;
         daqList.EventChannel = this.ChannelEvent;
         daqList.TransmissonRatePrescaler = this.TransmissonRatePrescaler;

         Byte iODTNr = 0;
         Byte iODTIndex = 0;
         Byte iODTPos = 0;
         Byte maxChannelSize = GetCCPPaketSize();
         maxChannelSize--;  // „Das Bit 7 im Feld¬∑ELEMENT¬∑SIZE¬∑darf¬∑nicht¬∑gesetzt¬∑sein."
         foreach (IMeasurementElement ccpChannel in ccpList)
         {
            Int32 idataOffset = 0;
            while (true)
            {
               // Asks for the channel's next part from idataOffset, passing the room left in the
               // current ODT and the maximum size of an ODT; null ends the channel.
               IMeasurementElementPart ccpPart = ccpChannel.GetMeasurementPart(idataOffset, (Int32)(maxChannelSize - iODTPos), (Int32)maxChannelSize);
               if (ccpPart == null) break;
               Byte dataSize = ccpPart.Size;
               idataOffset += dataSize;

               // A part that would overflow the current ODT starts a new one. Example: with
               // maxChannelSize 7, a 4-byte part at position 4 gives 8 > 7, so it goes to the next
               // ODT at position 0.
               if (iODTPos + dataSize > maxChannelSize)
               {
                  iODTNr++;
                  iODTIndex = 0;
                  iODTPos = 0;
               }

               DAQItem daqItem = new DAQItem();
               daqItem.DAQListNr = daqList.DAQListNr;
               daqItem.ODTNr = iODTNr;
               daqItem.ODTIndex = iODTIndex;
               daqItem.ODTPos = iODTPos;
               daqItem.ElementPart = ccpPart;
               daqItem.ElementAddress = (UInt32)ccpPart.Address;
               daqItem.ElementSize = dataSize;
               daqList.DAQItems.Add(daqItem);

               iODTIndex++;
               iODTPos += dataSize;
            }
         }
         // The list is told the number of the last ODT used, which InitDAQ checks against the
         // device's limit.
         daqList.LastODTNr = iODTNr;
         if (daqList.DAQItems.Count == 0) return false;

         // Requirement: First ODT may not be an DAQList-ODT
         daqList.StartStopMode = 1;
         if (!InitDAQ(daqList)) return false;

         return true;
      }
      private Int32 IndexOf(MeasurementList list)
      {
         for (Int32 i = 0; i < mMeasurementLists.Count; i++)
            if (mMeasurementLists[i].MeasurementList == list) return i;
         return -1;

      }
      /// <summary>
      /// Pauses the pump while the list set changes. An empty list is accepted without DAQ setup; a
      /// failed setup removes the list again after the pump has resumed.
      /// </summary>
      public Boolean StartMeasurement(MeasurementList list)
      {
         Boolean ok = false;
         InterruptMeasurement();
         try
         {
            Int32 index = IndexOf(list);
            if (index == -1)
            {
               CCPMeasurementList measurementList = new CCPMeasurementList();
               measurementList.MeasurementList = list;
               mMeasurementLists.Add(measurementList);
            }
            ok = list.Count == 0 || InitDAQ();
            if (ok) list.SetActive(true);
         }
         finally
         {
            ContinueMeasurement();
         }
         // Runs after ContinueMeasurement because StopMeasurement takes the semaphore itself.
         if (!ok) StopMeasurement(list);

         return ok;
      }
      public void StopMeasurement(MeasurementList list)
      {
         // Marks the list inactive even when it was never registered.
         InterruptMeasurement();
         try
         {
            Int32 index = IndexOf(list);
            list.SetActive(false);
            if (index != -1)
            {
               CCPMeasurementList measurementList = mMeasurementLists[index];
               if (measurementList.DAQList != null)
               {
                  // Clearing the items and setting mode 0 makes InitDAQ send only the stop
                  // command.
                  measurementList.DAQList.DAQItems.Clear();
                  measurementList.DAQList.StartStopMode = 0x00;
                  InitDAQ(measurementList.DAQList);
               }
               mMeasurementLists.RemoveAt(index);
            }
         }
         finally
         {
            ContinueMeasurement();
         }
      }
      // Get free port-memory for measurement
      protected CCPMeasurementData GetFreeMeasurementData()
      {
         // When the pool is empty, the oldest queued packet is taken back, blocking until one
         // exists. Its semaphore count is consumed so the pump stays in step, and that packet's
         // contents are lost.
         CCPMeasurementData data;
         lock (mMeasurementDataFree)
         {
            if (mMeasurementDataFree.Count > 0)
            {
               data = mMeasurementDataFree.Dequeue();
            }
            else
            {
               mDataAvailable.WaitOne();
               data = mMeasurementData.Dequeue();
            }
         }
         return data;
      }
      // Set the Measurement-Data available to the pump
      protected void Enqueue(CCPMeasurementData data)
      {
         lock (mMeasurementDataFree)
         {
            // Raises the semaphore once per queued packet, under the same lock the pump uses to
            // dequeue.
            mMeasurementData.Enqueue(data);
            mDataAvailable.Release();
            LastResponseTime = DateTime.Now;
         }
      }
      /// <summary>
      /// Must run before Enqueue or GetFreeMeasurementData, since it creates mDataAvailable and
      /// tops up the pool to 500 buffers sized by the packet size.
      /// </summary>
      public void StartMeasurement()
      {
         mTerminate.Reset();
         mThread = new Thread(this.MeasurementPump);
         mThread.Name = "CCPConnection Measurement Pump";
         mDataAvailable = new Semaphore(0, Int32.MaxValue);
         while (mMeasurementDataFree.Count < 500)
            mMeasurementDataFree.Enqueue(new CCPMeasurementData(GetCCPPaketSize()));
         mThread.Start();
      }
      /// <summary>
      /// Blocks until the pump ends; on its way out the pump clears both queues and closes the
      /// semaphore.
      /// </summary>
      public void StopMeasurement()
      {
         if (mThread != null)
         {
            mTerminate.Set();
            mThread.Join();
            mThread = null;
         }
      }
      /// <summary>
      /// Polls every 10 ms and pumps window messages meanwhile, so a UI thread waiting for the pump
      /// stays responsive.
      /// </summary>
      private void InterruptMeasurement()
      {
         while (!ProcessingData.WaitOne(10, true))
            Application.DoEvents();
      }
      private void ContinueMeasurement()
      {
         ProcessingData.Release();
      }
      protected virtual void MeasurementPump()
      {
         // WaitAny returns the lowest signalled index, so termination wins over pending data.
         WaitHandle[] handles = new WaitHandle[] { mTerminate, mDataAvailable };
         // The pump keeps one buffer outside the queues. Each round returns it to the pool and
         // takes the next packet, so ProcessData works on a buffer that producers cannot refill.
         CCPMeasurementData oldMeasurementData = new CCPMeasurementData(GetCCPPaketSize());
         while (true)
         {
            Int32 sel = WaitHandle.WaitAny(handles);
            if (sel == 0) break;

            lock (mMeasurementDataFree)
            {
               mMeasurementDataFree.Enqueue(oldMeasurementData);
               oldMeasurementData = mMeasurementData.Dequeue();
            }

            ProcessingData.WaitOne();
            try
            {
               if (mMeasurementLists.Count > 0) ProcessData(mMeasurementLists[0], oldMeasurementData);
            }
            finally
            {
               ProcessingData.Release();
            }
         }

         // Emptying the pool means the next StartMeasurement refills it to 500.
         mMeasurementDataFree.Clear();
         mMeasurementData.Clear();
         if (mDataAvailable != null)
         {
            mDataAvailable.Close();
            mDataAvailable = null;
         }
      }
      /// <summary>
      /// Inactive lists and lists without DAQ setup ignore packets. Each item belonging to the
      /// packet's ODT copies ElementSize bytes from its own position.
      /// </summary>
      private void ProcessData(CCPMeasurementList list, CCPMeasurementData data)
      {
         if (!list.MeasurementList.IsActive || list.DAQList == null) return;

         foreach (DAQItem ccpItem in list.DAQList.DAQItems)
         {
            if (ccpItem.ODTNr != data.ODTNr) continue;
            ccpItem.ElementPart.PutData(data.Data, ccpItem.ODTPos, ccpItem.ElementSize);
         }

         // The listener is called under lock(this), the same lock its setter takes.
         lock(this)
         {
            if (mMeasurementListener != null) mMeasurementListener.OnDataReceived(data.TimeStamp);
         }
      }

      #endregion // -- Process Program -------------------------------------------------------
   }
}
