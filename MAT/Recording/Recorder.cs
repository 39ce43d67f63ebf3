/*
 * Records measurement values into a Darab file. Start groups the recording entries into blocks by
 * interval and label type, writes an XML schema, opens the file and starts a save thread. Each
 * data callback from the connection runs MeasureLabels, which copies the raw values of every block
 * that is due into a pooled buffer and queues it under a lock, counting it on a semaphore.
 * SaveMeasurements dequeues each buffer, writes a master time record whenever the timestamp
 * changes, sends the block data and returns the buffer to its block's pool. Stop detaches the
 * listener, flushes Characteristic blocks, drains and joins the thread, detaches the labels and
 * closes the file.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using Common;
using MAT.Data;
using MAT.Comm;
using MAT.Document;
using MAT.Recording.Darab;
using Common.Formatter;
using Common.A2L;
using System.Xml;

namespace MAT.Recording
{
    #region == Recorder

    /// <summary>
    /// Der Recorder verwaltet einen Recordingvorgang.
    /// Er startet den Meßvorgang beim Recordermodul und wird dort über Rückrufmethode über neue
    /// Datensätze informiert.
    /// 
    /// Ablauf der Messung
    /// 
    /// 1. Start
    ///  - Erzeugen aller Recordingblöcke und Recordingbuffer
    ///  - Erzeugen und öffen der Darabdatei
    ///  - Starten des Meß/Threads
    ///  - Starten des Recordermoduls
    /// 
    /// 2. Meßvorgang
    ///  - Rückruf durch Recordermodul (im Recorder-Thread)
    ///  - Bestimmen welche Meßgrößen gemessen werden sollen (Interval==0 und Änderung bei Characteristic)
    ///  - Messen der bestimmten Meßgrößen
    ///  - Übertragen der Meßdaten auf den Darabblock
    ///  - Versand der Darabblöcke
    /// </summary>
    public class Recorder : IRecorder, IMeasurementListener
    {
        #region == Public Data

        /// <summary>
        /// Started is raised inside Start's lock once the file is open. Stopping and Stopped are
        /// raised by Stop only if the recorder was running, before and after the file is closed.
        /// </summary>
        public event EventHandler Started;
        public event EventHandler Stopping;
        public event EventHandler Stopped;

        #endregion

        #region == Private Data

        /// <summary>
        /// Replaced by each GetSchema call. CreateElement, CreateAttribute and AddAttribute build
        /// nodes on this document, so they work only while GetSchema is running.
        /// </summary>
        private XmlDocument mXmlDocument;

        /// <summary>
        /// A non-null writer is what IsRunning reports. It exists from a successful Open until
        /// Close.
        /// </summary>
        private DarabFileWriter mDarabFile;

        /// <summary>
        /// Filled by PrepareMeasurementBlocks and cleared by Stop. Block order gives the names
        /// Block_0, Block_1 and so on, which the schema and GetBlock share.
        /// </summary>
        private SmartList<RecordingBlock> mRecordingBlocks = new SmartList<RecordingBlock>();

        private string mUrl;

        private IRecordingSetup mRecordingSetup;

        private IRecordingProvider mDataProvider;

        private IConnection mConnection;
        /// <summary>
        /// The save thread runs SaveMeasurements. The manual-reset event is reset in Start and set
        /// in Stop to end it.
        /// </summary>
        private Thread mMeasurementThread;
        private ManualResetEvent mMeasurementThreadTerminate = new ManualResetEvent(false);

        /// <summary>
        /// Absolute timestamp of the first record. Zero means unset, and every buffer's TimeStamp
        /// is stored relative to it.
        /// </summary>
        private long mMeasureStartTick;

        /// <summary>
        /// Writer block for the "Master" xtime channel, which receives one record per distinct
        /// relative timestamp.
        /// </summary>
        private DarabFileBlock mMasterFileBlock;

        /// <summary>
        /// The semaphore counts the buffers waiting in mSaveQueue. It is released once for each
        /// enqueue that grows the queue, so each count matches exactly one buffer to dequeue.
        /// </summary>
        private Semaphore mSemSaveQueue = new Semaphore(0, Int32.MaxValue);

        // Buffer welche in der Saveroutine gespeichert werden muss
        private Queue<RecordingBuffer> mSaveQueue = new Queue<RecordingBuffer>();

        // Wird genutzt um direkt aus dem msSaveQueue threadsafe die Ereignisse versenden zu können
        private System.Threading.SynchronizationContext mSyncContext;

        /// <summary>
        /// Makes the queue-overflow message log only once, until the backlog falls below 10 again.
        /// </summary>
        private bool mBlockQueueFullWarningShown = false;

        /// <summary>
        /// Last timestamp seen by MeasureLabels. Stop reuses it for the final flush of
        /// Characteristic blocks.
        /// </summary>
        private long mLastTimeStamp;

        #endregion

        #region == Constructor

        // Constructor

        public Recorder(IRecordingProvider provider, IRecordingSetup recordingSetup, string url)
        {
            // Registers this recorder with the provider. Stop clears that link again and drops the
            // provider reference.
            mDataProvider = provider;
            mDataProvider.Recorder = this;
            mRecordingSetup = recordingSetup;
            mUrl = url;
        }

        #endregion

        #region == XML Tools

        /// <summary>
        /// Container elements are created with a null value and only get child nodes.
        /// </summary>
        private XmlElement CreateElement(string name, string value)
        {
            XmlElement element = mXmlDocument.CreateElement(name);
            element.InnerText = value;
            return element;
        }

        private XmlAttribute CreateAttribute(string name, string value)
        {
            XmlAttribute attribute = mXmlDocument.CreateAttribute(name);
            attribute.InnerText = value;
            return attribute;
        }

        /// <summary>
        /// Uses the invariant culture so that numbers keep a point, e.g. 0.5 is written as "0.5"
        /// and not "0,5" under a German culture.
        /// </summary>
        private void AddAttribute(XmlElement element, string name, object value)
        {
            element.Attributes.Append(CreateAttribute(name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        #endregion

        #region == Private methods


        /// <summary>
        /// Builds the schema string: the BMSXML root, then FILEINFO, then FILEBASE/BLOCKS holding a
        /// "Master" block with an xtime channel, then one BLOCK per recording block. Block names
        /// must equal those passed to GetBlock in Start. RecordingBlocks must already be filled
        /// when this runs.
        /// </summary>
        private string GetSchema()
        {
            mXmlDocument = new XmlDocument();

            XmlElement root = CreateElement("BMSXML", null);
            mXmlDocument.AppendChild(root);
            AddAttribute(root, "version", "0.02.000");

            XmlElement fileinfo = CreateElement("FILEINFO", null);
            fileinfo.AppendChild(CreateElement("application", "MAT"));
            root.AppendChild(fileinfo);

            XmlElement filebase = CreateElement("FILEBASE", null);
            root.AppendChild(filebase);

            XmlElement blocks = CreateElement("BLOCKS", null);
            filebase.AppendChild(blocks);

            // Masterblock
            XmlElement masterBlock = CreateElement("MASTERBLOCK", null);
            blocks.AppendChild(masterBlock);
            AddAttribute(masterBlock, "name", "Master");
            XmlElement channel = CreateElement("CHANNEL", null);
            AddAttribute(channel, "name", "xtime");
            AddAttribute(channel, "unit", "s");
            AddAttribute(channel, "type", "UNSIGNED");
            AddAttribute(channel, "bits", "32");
            XmlElement quant = CreateElement("QUANTISATION", null);
            AddAttribute(quant, "offset", "0.0");
            // The physical value is the raw value times 0.001, e.g. a raw 1500 becomes 1.5 s.
            AddAttribute(quant, "factor", "0.001");
            channel.AppendChild(quant);
            masterBlock.AppendChild(channel);

            blocks.AppendChild(masterBlock);


            // Datenblöcke
            foreach (RecordingBlock recBlock in RecordingBlocks)
            {
                XmlElement measBlock = CreateElement("BLOCK", null);
                blocks.AppendChild(measBlock);
                AddAttribute(measBlock, "name", recBlock.Name);
                foreach (RecordingLabel recLabel in recBlock.Labels)
                {
                    IRawDataGet recordingItem = recLabel.RecordableItem;
                    IRawDataGet[] items;

                    // An IRecordable item expands into its RecordableItems, one channel each. Any
                    // other item becomes a single channel.
                    if (recLabel.RecordableItem is IRecordable)
                    {
                        items = (recordingItem as IRecordable).RecordableItems;
                    }
                    else
                    {
                        items = new IRawDataGet[] { recordingItem };
                    }

                    foreach(IRawDataGet item in items)
                    { 
                        channel = CreateElement("CHANNEL", null);
                        AddAttribute(channel, "name", item.Name);
                        AddAttribute(channel, "unit", item.Unit);

                        // Only the type bits are compared, so a signed value of any size maps to
                        // SIGNED. Types outside these three cases get no type attribute.
                        switch (item.DataType & eA2LDataType.TypeMask)
                        { 
                            case eA2LDataType.SByte & eA2LDataType.TypeMask:
                                AddAttribute(channel, "type", "SIGNED");
                                break;

                            case eA2LDataType.UByte & eA2LDataType.TypeMask:
                                AddAttribute(channel, "type", "UNSIGNED");
                                break;

                            case eA2LDataType.Float & eA2LDataType.TypeMask:
                                AddAttribute(channel, "type", "FLOAT");
                                break;
                        }
                        // The size bits are taken as a byte count, e.g. a size of 4 gives
                        // bits="32".
                        AddAttribute(channel, "bits", (int)(item.DataType & eA2LDataType.SizeMask) * 8);

                        // Quantisation
                        IQuantisationLinear quantObj = item.Quantisation as IQuantisationLinear;
                        // Only linear quantisation is written. Items with any other quantisation
                        // get no QUANTISATION element.
                        if (quantObj != null)
                        {
                            quant = CreateElement("QUANTISATION", null);
                            AddAttribute(quant, "offset", quantObj.ToPhysicalOffset);
                            AddAttribute(quant, "factor", quantObj.ToPhysicalGain);
                            channel.AppendChild(quant);
                        }

                        // Formatter
                        XmlElement format = CreateElement("FORMAT", null);
                        // A NumberFormatter gives the base, length and decimals. Any other
                        // formatter writes only dec="0".
                        if(item.Formatter is NumberFormatter)
                        {
                            NumberFormatter numberFormatter = (item.Formatter as NumberFormatter);
                            AddAttribute(format, "base", numberFormatter.Radix);
                            AddAttribute(format, "len", numberFormatter.Digits);
                            AddAttribute(format, "dec", numberFormatter.Decimals);
                        }
                        else
                            AddAttribute(format, "dec", "0");

                        // Characteristic items are marked with a Digital shape.
                        if (item is IDataCharacteristic)
                            AddAttribute(format, "shape", "Digital");

                        channel.AppendChild(format);

                        //  View
                        XmlElement view = CreateElement("VIEW", null);
                        AddAttribute(view, "min", item.LowerLimit);
                        AddAttribute(view, "max", item.UpperLimit);
                        channel.AppendChild(view);

                        measBlock.AppendChild(channel);
                    }
                }

            }

            // The serialized text goes to SetSchema in Open.
            return mXmlDocument.InnerXml;
        }

        // Erzeugt die Messblöcke
        private void PrepareMeasurementBlocks()
        {
            // Blocks are shared by entries with equal interval and label type. For example, two
            // entries with interval 10 and the same type both land in Block_0, and an entry with
            // interval 100 gets Block_1. Entries whose element is not IRecordable are skipped.
            RecordingBlocks.Clear();

            // Blockeinteilung erzeugen
            foreach (IRecordingEntry entry in RecordingSetup.RecordingEntries)
            {
                IDataElement element = DataProvider.DataElements[entry.LabelName];

                if (element is IRecordable)
                {
                    // Blockgröße berechnen
                    RecordingBlock recordingBlock = null;
                    foreach (RecordingBlock existBlock in RecordingBlocks)
                    {
                        if (existBlock.Interval == entry.Interval && existBlock.MeasurementLabelType == entry.LabelEntryType)
                        {
                            recordingBlock = existBlock;
                            break;
                        }
                    }
                    // wenn der Block nicht exisitiert, einen neuen erzeugen
                    if (recordingBlock == null)
                    {
                        // Using the current count as the suffix keeps block names unique and in
                        // list order.
                        recordingBlock = new RecordingBlock(this, string.Format("Block_{0}", RecordingBlocks.Count), entry.Interval, entry.LabelEntryType);
                        RecordingBlocks.Add(recordingBlock);
                    }

                    // In diesen Block einfügen
                    recordingBlock.AddLabel(element as IRawDataGet, entry.LabelEntryType);
                }
            }

            // Label-Werte auf Recordingmodus setzen und in den Buffern einfügen
            foreach (RecordingBlock recordingBlock in RecordingBlocks)
            {
                // Runs only after every label has been added, because a RecordingBuffer sizes its
                // array from RawDataSize when it is constructed. Each block starts with 100 pooled
                // buffers, and more are made on demand.
                for (int i = 0; i < 100; i++)
                {
                    recordingBlock.ReleaseRecordingBuffer(new RecordingBuffer(recordingBlock));
                }

                foreach (RecordingLabel label in recordingBlock.Labels)
                {
                    // Registering the block as listener lets value changes set its IsValueChanged
                    // flag, which Characteristic blocks need before they record.
                    label.RecordableItem.MeasurementEnabled = true;
                    label.RecordableItem.ValueChangedListener = recordingBlock;
                }
            }
        }

        // Öffnen der Recordingdatei
        private bool Open()
        {
            // Returns true only when the schema was accepted and the file opened.
            bool succeeded = false;

            try
            {
                // There is a LogMessage Menu Entry for the Problem : When the Documentation dir is not existing it should not end in an unhandled exception
                if (URL.StartsWith("file://", StringComparison.CurrentCultureIgnoreCase))
                {
                    string path = Path.GetDirectoryName(URL.Substring(7));
                    if (!String.IsNullOrEmpty(path))
                        Directory.CreateDirectory(path);
                }

                // SetSchema runs before Open, and through && a rejected schema skips Open. Any
                // exception in this block is swallowed and leaves succeeded false.
                mDarabFile = new DarabFileWriter();
                mDarabFile.URL = URL;

                // ACTION !!
                succeeded = mDarabFile.SetSchema(GetSchema()) && mDarabFile.Open();
            }
            catch
            {
            }

            // On failure the writer is disposed and nulled, so IsRunning stays false.
            if (!succeeded && mDarabFile != null)
            {
                mDarabFile.Dispose();
                mDarabFile = null;
            }

            return succeeded;
        }

        // Schießen der Recordingdatei
        private void Close()
        {
            // Does nothing when no file is open, so Stop can call it in every state.
            if (mDarabFile == null) return;

            // ACTION !!
            mDarabFile.Close();

            mDarabFile.Dispose();
            mDarabFile = null;
        }

        #endregion

        #region == Properties

        public bool IsRunning
        {
            // True between a successful Open and Close.
            get { return mDarabFile != null; }
        }

        public string URL
        {
            get { return mUrl; }
        }

        internal SmartList<RecordingBlock> RecordingBlocks
        {
            get { return mRecordingBlocks; }
        }

        public IRecordingSetup RecordingSetup
        {
            get { return mRecordingSetup; }
        }

        public IRecordingProvider DataProvider
        {
            get { return mDataProvider; }
        }

        #endregion

        #region == IRecorder implementation

        /// <summary>
        /// Startet die Messung
        /// </summary>
        public bool Start()
        {
            // Returns true only when the file opened and the save thread was started.
            bool succeeded = false;

            // Start and Stop both lock this instance, so they never interleave.
            lock (this)
            {
                // Returns false with nothing prepared when there is no connection or a recording
                // is already running.
                if (mDataProvider.Connection == null)
                    return false;

                if (IsRunning) return false;

                // sync. Context merken
                mSyncContext = SynchronizationContext.Current;

                // Blockeinteilung erzeugen
                PrepareMeasurementBlocks();

                // Needs the blocks prepared just above, because GetSchema reads them. The
                // SynchronizationContext captured before this is what SaveMeasurements later posts
                // Stop to.
                if (Open())
                {
                    // Writer blocks are looked up by the names used in the schema.
                    mMasterFileBlock = mDarabFile.GetBlock("Master");

                    foreach (RecordingBlock recordingBlock in RecordingBlocks)
                    {
                        recordingBlock.DarabFileBlock = mDarabFile.GetBlock(recordingBlock.Name);
                    }
                    // Thread
                    mConnection = mDataProvider.Connection;
                    // From here the connection calls OnDataReceived. Buffers queued before the
                    // thread starts wait, counted on the semaphore.
                    mConnection.MeasurementListener = this;


                    // starten

                    // ausgelagert, MEDC17-Schreiben nutzt extrem viel Speicher 07.08.2012
                    mMeasurementThread = new Thread(SaveMeasurements);
                    // Clears a terminate signal left by an earlier Stop, which would otherwise end
                    // the new thread at once.
                    mMeasurementThreadTerminate.Reset();
                    mMeasureStartTick = 0;
                    mMeasurementThread.Start();


                }
                // If opening failed, Stop undoes the label setup done by PrepareMeasurementBlocks.
                if (IsRunning)
                {
                    if (Started != null) Started(this, EventArgs.Empty);
                }
                else
                    Stop();

                succeeded = IsRunning;
            }
            return succeeded;
        }

        /// <summary>
        /// Stop des Recorders
        /// </summary>
        public void Stop()
        {
            // Stop can be called after a failed Start and from the posted callback of the save
            // thread. It runs in full each time, but raises its events only if a recording was
            // open.
            bool wasRunning;

            lock (this)
            {
                wasRunning = IsRunning;

                // 1. Detach the onValueChangedEvent 
                if (mConnection != null)
                {
                    // Detached first, so no new callbacks add buffers while the final records are
                    // queued and drained.
                    mConnection.MeasurementListener = null;

                    // Restwerte abfragen
                    foreach (RecordingBlock recordingBlock in RecordingBlocks)
                    {
                        // Forces every Characteristic block to count as changed. MeasureLabels
                        // still records a block only if its interval has passed since LastTick.
                        if (recordingBlock.MeasurementLabelType == eRecordingLabelType.Characteristic)
                            Interlocked.Exchange(ref recordingBlock.IsValueChanged, 1);
                    }
                    // For example, a block with Interval 10 that was last recorded at
                    // mLastTimeStamp gives 0 >= 10 and is skipped.
                    MeasureLabels(mLastTimeStamp);
                }

                // warten bis Thread komplett gelaufen
                if (mMeasurementThread != null)
                {
                    // WaitAny returns the lowest signalled index, so the semaphore (index 0) wins
                    // over the terminate event. All queued buffers are therefore saved before the
                    // thread leaves its loop, and Join waits for that.
                    mMeasurementThreadTerminate.Set();
                    mMeasurementThread.Join();
                    mMeasurementThread = null;
                }


                // 2. detach the Recorder from the labels
                foreach (RecordingBlock recordingBlock in RecordingBlocks)
                {
                    foreach (RecordingLabel label in recordingBlock.Labels)
                    {
                        // Turns measurement off on each item and removes the block as its
                        // listener.
                        label.RecordableItem.MeasurementEnabled = false;
                        label.RecordableItem.ValueChangedListener = null;
                    }

                    recordingBlock.DarabFileBlock = null;

                }
                // Dropping the blocks also drops their pooled buffers.
                RecordingBlocks.Clear();
                if (mDataProvider != null) mDataProvider.Recorder = null;

                // Handlers of Stopping run while the file is still open, and handlers of Stopped
                // run after it is closed.
                if (wasRunning && Stopping != null) Stopping(this, EventArgs.Empty);

                Close();

                if (wasRunning && Stopped != null) Stopped(this, EventArgs.Empty);

                // Clearing the provider and context means a stopped instance is not set up for
                // another Start.
                mDataProvider = null;
                mSyncContext = null;

            }
        }

        #endregion


        #region == Save Routines

        // Speicherroutine für Datensätze
        // Wird angehalten indem der MeasurementThreadTerminate Event gefeuert wird
        private void SaveMeasurements()
        {
            // Index 0 is the queue semaphore and index 1 the terminate event. The order matters
            // because WaitAny prefers the lower index when both are signalled.
            WaitHandle[] events = new WaitHandle[] { mSemSaveQueue, mMeasurementThreadTerminate };

            // Becomes false as soon as any Send fails, which ends both loops.
            bool succeeded = true;

            // Timestamp für xtime-Internal (globaler RecordingTime merken um Masterwerte versenden zu können)
            long globalTimeStamp = 0;

            while (succeeded)
            {
                int eventIndex = WaitHandle.WaitAny(events);

                // Beenden angefordert ?
                if (eventIndex == 1) break;

                // Each pass consumes one semaphore count and one buffer. WaitOne(0) takes further
                // counts without blocking, so a backlog is drained in one run.
                do
                {
                    RecordingBuffer recBuffer = null;

                    lock (mSaveQueue)
                    {
                        // Werte abholen
                        recBuffer = mSaveQueue.Dequeue();

                        // Warnung ?
                        if (!mBlockQueueFullWarningShown && mSaveQueue.Count > 500)
                        {
                            // Logged when more than 500 buffers are still waiting after a dequeue.
                            mBlockQueueFullWarningShown = true;

                            // Log-Message 
                            LogEntry.Create(LogEntry.eLogKind.Error, 1, "Messung", String.Format("Puffer: {0}", mSaveQueue.Count));
                        }
                    }

                    // Neuer Timestamp ?
                    if (globalTimeStamp != recBuffer.TimeStamp)
                    {
                        // Buffers come in timestamp order, so a master record is written when a
                        // new timestamp starts and carries the previous one. For example, buffers
                        // at 0, 0 and 10 write master 0 before the first buffer at 10. The first
                        // buffer's relative timestamp is 0, so no master record comes before it.
                        mMasterFileBlock.SetData((int)(globalTimeStamp));
                        succeeded = mMasterFileBlock.Send();
                        globalTimeStamp = recBuffer.TimeStamp;
                    }

                    // Copies the block's raw record into its writer block before sending.
                    recBuffer.RecordingBlock.DarabFileBlock.SetData(recBuffer.RawBuffer);

                    // The && keeps an earlier failure: one failed Send leaves succeeded false.
                    succeeded = recBuffer.RecordingBlock.DarabFileBlock.Send() && succeeded;

                    // The buffer goes back to its block's pool once its data has been sent.
                    recBuffer.RecordingBlock.ReleaseRecordingBuffer(recBuffer);

                }
                while (succeeded && mSemSaveQueue.WaitOne(0, false));  // Keine Wartezeit
            }

            // Letzte Vollendete Timestamp zuordnen
            if (succeeded)
            {
                // Writes the master record for the last timestamp, which no later timestamp change
                // would emit.
                mMasterFileBlock.SetData((int)(globalTimeStamp));
                succeeded = mMasterFileBlock.Send();
            }

            // Darab-Datei muss jedoch vollendet sein  wichtig 17.10.2012
            if (!succeeded)
            {
                /// Stop an den  MAIN_THREAD weiterleiten, um nicht im Sendethread stecken zu bleiben
                mSyncContext.Post(o =>
                {
                    // Stop joins this thread, so on failure it is posted to the captured context
                    // instead of being called here. The thread then blocks on the terminate event
                    // until that Stop sets it and can join.
                    Stop();
                }, null);

                /// Bis der MAIN-THREAD "sendet" muss der Sendethread stecken bleiben
                mMeasurementThreadTerminate.WaitOne();
            }
        }

        // Auswahl der Buffer die gemessen werden müssen. Nur diese werden in die Sendequeue eingefügt
        private void MeasureLabels(long timeStamp)
        {
            // Letztes Vollendete ZeitStamp zuordnen
            mLastTimeStamp = timeStamp;

            // Runs on the connection's callback thread and, at the end, inside Stop. It only
            // selects and fills buffers; all writing happens in SaveMeasurements.
            foreach (RecordingBlock recBlock in mRecordingBlocks)
            {
                // A block is due once its interval has passed. For example, with Interval 10 and
                // LastTick 100, timestamp 105 is skipped and 110 is recorded. Interval 0 records
                // on every call.
                if (timeStamp - recBlock.LastTick >= recBlock.Interval)
                {
                    // Non-Characteristic blocks record whenever they are due. Characteristic
                    // blocks record only if a change was flagged, and Interlocked.Exchange reads
                    // and clears that flag in one atomic step, so a change set at the same moment
                    // is not lost. The flag starts at 1, so each Characteristic block records once
                    // at the start.
                    if (recBlock.MeasurementLabelType != eRecordingLabelType.Characteristic || Interlocked.Exchange(ref recBlock.IsValueChanged, 0) != 0)
                    {
                        RecordingBuffer recordingBuffer = recBlock.GetRecordingBuffer();

                        foreach (RecordingLabel recLabel in recBlock.Labels)
                        {
                            // Each label writes its raw value at its own offset in the shared
                            // buffer.
                            recLabel.RecordableItem.GetRawData(recordingBuffer.RawBuffer, recLabel.Offset);
                        }

                        // The first record of the run sets the time origin, so its relative
                        // timestamp is 0.
                        if (mMeasureStartTick == 0)
                            mMeasureStartTick = timeStamp;

                        // LastTick keeps the absolute timestamp, while the buffer gets the
                        // relative one.
                        recBlock.LastTick = timeStamp;

                        recordingBuffer.TimeStamp = timeStamp - mMeasureStartTick;

                        lock (mSaveQueue)
                        {
                            // At 5000 queued buffers the newest is added and the oldest removed
                            // and returned to its pool. The length stays the same, so the
                            // semaphore is not released.
                            if (mSaveQueue.Count >= 5000)
                            {
                                mSaveQueue.Enqueue(recordingBuffer);

                                RecordingBuffer skipBuffer = mSaveQueue.Dequeue();
                                skipBuffer.RecordingBlock.ReleaseRecordingBuffer(skipBuffer);

                                // Warnung, aber nur einmalig
                                if (!mBlockQueueFullWarningShown)
                                {
                                    mBlockQueueFullWarningShown = true;

                                    // Log-Message 
                                    LogEntry.Create(LogEntry.eLogKind.Error, 1, "Messung", "Puffer enthält mehr als 500 Datenblöcke !");
                                }

                            }
                            else
                            {
                                // Once the backlog falls below 10 after an overflow, a recovery
                                // message is logged and the warning is re-armed.
                                if (mBlockQueueFullWarningShown && mSaveQueue.Count < 10)
                                {
                                    mBlockQueueFullWarningShown = false;

                                    // Log-Message 
                                    LogEntry.Create(LogEntry.eLogKind.Error, 1, "Messung", "Puffer wurde verarbeitet !");
                                }

                                mSaveQueue.Enqueue(recordingBuffer);
                                // One release per added buffer keeps the semaphore count equal to
                                // the queue length.
                                mSemSaveQueue.Release();
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region == Measurementparameter IMeasurementParameter

        void IMeasurementListener.OnDataReceived(long timeStamp)
        {
            // Each data set reported by the connection triggers one selection pass over all
            // blocks.
            MeasureLabels(timeStamp);
        }

        #endregion
    }
    #endregion
    #region == RecordingBlock

    /// <summary>
    /// A group of labels with one interval and one label type. Their raw values are packed one
    /// after another into a single record, and the block keeps its own pool of record buffers.
    /// </summary>
    internal class RecordingBlock : IValueChangedListener
    {
        internal readonly Recorder Recorder;
        internal readonly string Name;
        internal readonly eRecordingLabelType MeasurementLabelType;

        // Daraumengebung zur Bearbeitung des Blocks
        internal DarabFileBlock DarabFileBlock;

        // Zeitabstand Position im gemeinsamen Datenblock
        internal readonly int Interval;
        /// <summary>
        /// Running total of the label sizes, which is also the next label's offset.
        /// </summary>
        private int mRawDataSize;

        /// <summary>
        /// Absolute timestamp of the block's last record. It starts at 0.
        /// </summary>
        internal long LastTick;

        /// <summary>
        /// Labels keep the order of AddLabel, which fixes their offsets in the record.
        /// </summary>
        internal readonly SmartList<RecordingLabel> Labels = new SmartList<RecordingLabel>();
        /// <summary>
        /// Locked on every access because the measuring and saving threads both take and return
        /// buffers.
        /// </summary>
        private Queue<RecordingBuffer> mUnusedBuffers = new Queue<RecordingBuffer>();

        // Flag um die Daten für gemeinsame Messung auswählen zu können
        // setzen der Event kommt aus einem anderen Thread als das "auswählen" 
        // dadurch keine Synchronisierung notwendig, bei Characteristic lassen sich eventuell Änderungen übersehen ???
        internal int IsValueChanged = 1;

        // Für Characteristics muss der Wert einmalig bekannt sein bevor eine Messung möglich ist !!

        internal RecordingBlock(Recorder recorder, string name, int interval, eRecordingLabelType labelType)
        {
            // IsValueChanged starts at 1, so the first due pass records even a Characteristic
            // block.
            Recorder = recorder;
            Interval = interval;
            Name = name;
            MeasurementLabelType = labelType;
        }

        internal void AddLabel(IRawDataGet recordableItem, eRecordingLabelType labelType)
        {
            // The offset is the size so far. For example, sizes 2 and 4 give offsets 0 and 2 and a
            // RawDataSize of 6.
            RecordingLabel newLabel = new RecordingLabel(recordableItem, mRawDataSize, labelType);
            mRawDataSize += newLabel.ItemSize;
            Labels.Add(newLabel);
        }

        internal int RawDataSize
        {
            get { return mRawDataSize; }
        }

        /// <summary>
        /// Used to seed the pool, to return saved buffers and to return dropped ones.
        /// </summary>
        internal void ReleaseRecordingBuffer(RecordingBuffer buffer)
        {
            lock (mUnusedBuffers)
            {
                mUnusedBuffers.Enqueue(buffer);
            }
        }

        internal RecordingBuffer GetRecordingBuffer()
        {
            lock (mUnusedBuffers)
            {
                // An empty pool creates a new buffer, so the pool grows under load and never
                // shrinks.
                if (mUnusedBuffers.Count == 0)
                    return new RecordingBuffer(this);

                return mUnusedBuffers.Dequeue();
            }
        }

        void IValueChangedListener.OnValueReceived()
        {
            // Called when an item reports a value. An int is used so Interlocked can set it
            // atomically against the clear in MeasureLabels.
            Interlocked.Exchange(ref IsValueChanged, 1);
        }
    }

    /// <summary>
    /// One record of a block: raw bytes laid out by the label offsets, plus the timestamp relative
    /// to the start of the recording.
    /// </summary>
    internal class RecordingBuffer
    {
        // Block zu dem der Buffer gehört
        internal readonly RecordingBlock RecordingBlock;

        // BufferClass
        internal readonly byte[] RawBuffer;

        // Datensatz-Daten
        internal long TimeStamp;

        internal RecordingBuffer(RecordingBlock block)
        {
            // The array length is fixed here from the block's size at this moment.
            RawBuffer = new byte[block.RawDataSize];
            RecordingBlock = block;
        }
    }
    #region == RecordingLabel

    /// <summary>
    /// Places one item inside its block's record.
    /// </summary>
    internal class RecordingLabel
    {
        internal readonly IRawDataGet RecordableItem;
        internal readonly int ItemSize;

        internal readonly int Offset;
        internal readonly eRecordingLabelType LabelType;

        internal RecordingLabel(IRawDataGet recordableItem, int offset, eRecordingLabelType labelType)
        {
            RecordableItem = recordableItem;
            // The size is read once, when the label is created, and sets the next label's offset.
            ItemSize = recordableItem.RawSize;
            Offset = offset;
            LabelType = labelType;
        }
    }
    #endregion
    #endregion

}
