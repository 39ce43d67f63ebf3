/*
 * Keeps a history of log entries for each device, shows them in one shared owner-drawn list view
 * and appends them to one text file per history log source. A subclass's Create fills the entry
 * and raises the static OnLogging event. Unless a handler cancels, it then calls AddItemToListView
 * and its own WriteLogLine, which ends in WriteToFile. All entries share static state: the list
 * view and its UI synchronization context, the currently selected source, and a map from log file
 * path to a flag saying whether a document line is still owed. Events from the main view's
 * document write opened, saved and discarded lines into each file in that map.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using MAT.Data;
using System.IO;
using System.Threading;
using Common;
using Common.Framework.Document;
using Common.Controls;


namespace MAT.Document
{

  /// <summary>
  /// Subclasses supply WriteLogLine for the file text and DrawItem for the list row. Each entry
  /// owns one ListViewItem, whose Tag is set back to the entry.
  /// </summary>
  public abstract class HistoryEntry
  {
    #region Public Events
    

    public delegate void OnLoggingHandler (HistoryEntry entry, System.ComponentModel.CancelEventArgs e);
    /// <summary>
    /// Handlers are added and removed without a lock. Each pass combines or removes against a
    /// snapshot and publishes the result with CompareExchange, retrying if another thread replaced
    /// the delegate meanwhile, so no concurrent change is lost.
    /// </summary>
    public static event OnLoggingHandler OnLogging
    {
      add
      {
        OnLoggingHandler oldHandler;
        OnLoggingHandler curHandler = mOnLogging;
        do
        {
          oldHandler = curHandler;
          OnLoggingHandler newHandler = (OnLoggingHandler)Delegate.Combine(oldHandler, value);
          curHandler = System.Threading.Interlocked.CompareExchange (ref mOnLogging, newHandler, oldHandler);
        }
        while (! object.ReferenceEquals (oldHandler, curHandler));
      }
      remove
      {
        OnLoggingHandler oldHandler;
        OnLoggingHandler curHandler = mOnLogging;
        do
        {
          oldHandler = curHandler;
          OnLoggingHandler newHandler = (OnLoggingHandler)Delegate.Remove(oldHandler, value);
          curHandler = System.Threading.Interlocked.CompareExchange (ref mOnLogging, newHandler, oldHandler);
        }
        while (! object.ReferenceEquals (oldHandler, curHandler));
      }
    }
    #endregion Public Events

    #region Public Fields

    public const char CenterDot = '\u2022';

    public static ListView mHistoryListView = null;
    /// <summary>
    /// Captured by the HistoryLogSource-independent HistoryListView setter; AddItemToListView posts
    /// to it when called off the UI thread.
    /// </summary>
    public static SynchronizationContext mSyncContext = null;
    #endregion //Public Fields

    #region Protected Fields
    
    /// <summary>
    /// Set while a post to the UI thread is pending for this entry, so repeated off-thread calls
    /// queue only one AddItemToListView.
    /// </summary>
    protected bool mModified;
    protected bool mVisible;
    protected ListViewItem mItem;
    #endregion //Protected Fields

    #region Private Fields


    /// <summary>
    /// Maps each log file path written since the document was opened to true while a saved or
    /// discarded line is still owed. Access is guarded by locking the dictionary itself.
    /// </summary>
    private static Dictionary<String, bool> mDocumentLogList = new Dictionary<string, bool>();
    /// <summary>
    /// The main view's current document, kept so its PropertyChanged subscription can be moved when
    /// the document changes.
    /// </summary>
    private static Common.Framework.Document.Document mDocument;

    #endregion //Private Fields

    #region Local Events
    private static OnLoggingHandler mOnLogging = null;

    #endregion //Local Events

    #region public Properties
    public static ListView HistoryListView
    {
      get
      {
        return mHistoryListView;
      }
      // Must be set on the UI thread, because the synchronization context current at that moment
      // is the one AddItemToListView later posts to.
      set
      {
        mHistoryListView = value;
        mSyncContext = SynchronizationContext.Current;
      }
    }

    /// <remarks>
    ///   This has to execute on UI-Thread
    /// </remarks>
    static HistoryEntry()
    {
      MATProject.MATPlugin.MainView.DocumentChanged += new EventHandler(MainView_DocumentChanged);
    }

    #endregion //Ctor
    
    #region Private Methods
    /// <summary>
    /// Moves the PropertyChanged subscription from the previous document to the new one, so only
    /// the current document's save and discard are logged.
    /// </summary>
    private static void MainView_DocumentChanged(object sender, EventArgs e)
    {
      if (mDocument != null)
      {
        mDocument.PropertyChanged -= mDocument_PropertyChanged;
      }
      mDocument =  MATProject.MATPlugin.MainView.Document;
      if (mDocument != null)
      {
        mDocument.PropertyChanged += mDocument_PropertyChanged;
      }
    }

    /// <summary>
    /// Forgets every log file, so the next write to each one starts again with a document-opened
    /// line.
    /// </summary>
    public static void ClearDocumentList()
    {
      lock (mDocumentLogList)
      {
        mDocumentLogList.Clear();
      }
    }
    
    /// <summary>
    /// Opens the file in append mode, creating it if absent, and writes one tab-separated line:
    /// short date, long time, online state, message type, message. The writer is disposed after
    /// each line, so nothing stays open between calls.
    /// </summary>
    private static void LogMessageTo(String logFile, String message, String messageType = "", String onlineState = "")
    {
      using(StreamWriter writer = new StreamWriter(logFile, true))
      {
        String logLine = string.Format("{0}\t{1}\t{2}\t{3}\t{4}", DateTime.Now.ToShortDateString(), 
                                                   DateTime.Now.ToLongTimeString(),
                                                   onlineState,
                                                   messageType,
                                                   message);

        writer.WriteLine(logLine);

        writer.Close();
      }
    }

    /// <summary>
    /// Treats a FullName change of the current document as a save, and a Created change to false as
    /// a discard. In both cases it writes one line to every log file whose flag is true.
    /// </summary>
    private static void mDocument_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      lock (mDocumentLogList)
      switch (e.PropertyName)
      {
        case "FullName":
          // A copy of the keys is enumerated because the loop writes flags back into the
          // dictionary.
          foreach (string file in new List<string>(mDocumentLogList.Keys))
          {
            if (mDocumentLogList [file])
            {
              String message = String.Format (App.Properties.Resources.strDocumentSaved, mDocument.FullName);
              LogMessageTo (file, message, App.Properties.Resources.strMessageType);
              // The file owes no saved line until WriteToFile writes another entry and sets the
              // flag again.
              mDocumentLogList [file] = false;
            }
          }
          break;

        case "Created":
          if (! mDocument.Created)
          {
            foreach (string file in mDocumentLogList.Keys)
            {
              if (mDocumentLogList [file])
              {
                String message = String.Format (App.Properties.Resources.strDocumentDiscarded, mDocument.FullName);
                LogMessageTo (file, message, App.Properties.Resources.strMessageType);
              }
            }

            // Clearing makes each file's next write start with a fresh document-opened line.
            mDocumentLogList.Clear ();
          }
          break;
      }
    }

    /// <summary>
    /// mItem is created once and reused; AddItemToListView adds this same item to both the list
    /// view and the source's Items.
    /// </summary>
    public HistoryEntry()
    {
      mItem = new ListViewItem();
    }
    #endregion //Private Methods
    #region Public Methods


    public Boolean Online
    {
      get {
        return mOnline;
      }
      set {
        lock(this )
        {
          mOnline = value;
        }
      }
    }

    static public IHistoryLogSource CurrentHistoryLogSource
    {
      get{return mCurrentHistoryLogSource;}
      private set{mCurrentHistoryLogSource = value;}
    }

    public IHistoryLogSource HistoryLogSource
    {
      get {
        return mHistoryLogSource;
      }
      // The value must not be null, since its DataProvider is read at once. Online becomes true
      // only when that provider exists and reports eConnectionStatus.Online.
      set {
        lock (this)
        {
          mHistoryLogSource = value;
          if (mHistoryLogSource.DataProvider == null || mHistoryLogSource.DataProvider.ConnectionStatus != eConnectionStatus.Online)
          {
            Online = false;
          }
          else
          {
            Online = true;
          }
        }
      }
    }

    public DateTime Time{
      get{
        return mTime;
      }
      set{
        lock(this )
        {
          mTime = value;
        }
      }
    }
    /// <summary>
    /// Writes the log line of this entry.
    /// </summary>
    protected abstract void WriteLogLine();
    /// <summary>
    /// Writes the log line to the device instance associated log file.
    /// </summary>
    /// <param name="logMessage">The information string to be written to log file</param>
    /// <param name="messageType">An additional parameter describing the nature of the message content</param>
    /// <param name="onlineState">The online state label written with the message.</param>
    protected void WriteToFile (string logMessage, String messageType = "", String onlineState = "")
    {
      // With history logging off, nothing is written and the document-log map is left untouched.
      if (!IsLoggingEnabled)
      {
        return;
      }

      // One file per source, named after it: a source named ECU1 writes to ECU1.txt in the
      // configured log folder.
      String fileName = Path.Combine (App.Properties.Settings.Current.LogFolder, HistoryLogSource.Name + ".txt");
      try
      {
        // Directory needs to be there, otherwise stream writer creation will fail
        if (!Directory.Exists (App.Properties.Settings.Current.LogFolder))
        {
          Directory.CreateDirectory (App.Properties.Settings.Current.LogFolder);
        }

        lock (mDocumentLogList)
        {
        // This is a new instrument startup
        if (mDocument != null && ! mDocumentLogList.ContainsKey (fileName))
        {
          String message = String.Format (App.Properties.Resources.strDocumentOpened, mDocument.FullName);
          LogMessageTo (fileName, message, App.Properties.Resources.strMessageType);
          mDocumentLogList.Add (fileName, true); // Initial value for saved state is "must be saved"                    
        }

        // Set to "must be saved"
        mDocumentLogList [fileName] = true;
        }

        // Write log message to log file
        LogMessageTo (fileName, logMessage, messageType, onlineState);
      }
      catch (Exception ex)
      {
        // The failure goes to the common log and is shown as a message entry built directly rather
        // than through Create. That way it raises no OnLogging event and attempts no file write
        // that could fail again.
        String message = String.Format (App.Properties.Resources.strHistoryLogFileError, fileName, ex.Message);
        Common.LogEntry.Create (Common.LogEntry.eLogKind.Error, 1, HistoryLogSource.Name, message);
        new MessageHistoryEntry ()
        {
          HistoryLogSource = mHistoryLogSource,
          Message = message,
          Time = DateTime.Now,
        }.AddItemToListView ();
      }
    }


    /// <summary>
    /// mHistoryListview field shall be always synchronised to UI-Thread. 
    /// </summary>
    protected void AddItemToListView(System.Object state = null)
    {
      lock(this )
      {
        // Off the UI thread, the call re-posts itself through mSyncContext and returns. On the UI
        // thread, it picks the online or offline image by key and tags the item with this entry.
        // The item is shown only when its source is the current one, but it is always appended to
        // the source's Items.
        if (mHistoryListView.InvokeRequired)
        {
          if (!mModified)
          {
            mModified = true;
            mSyncContext.Post(AddItemToListView, null);
          }
          return;
        }
        mModified = false;
        mItem.ImageIndex = mHistoryListView.SmallImageList.Images.IndexOfKey(
                                           Online ? "online" : "offline");
        mItem.Tag = this;

        // Only add item do history list view if current device matches
        if (HistoryLogSource == HistoryEntry.CurrentHistoryLogSource)
        {
          mHistoryListView.Items.Add (mItem);
          mHistoryListView.EnsureVisible (mItem.Index);
          mItem.Selected = true;
          mHistoryListView.Refresh ();
        }

        // Always add item to history device instance log. This is required to have 
        // the log lines present if a device is selected at a later point in time.
        HistoryLogSource.Items.Add (mItem);
      }
    }
    /// <summary>
    /// Does nothing when the device is already current. Otherwise it empties the list view and
    /// refills it from that device's stored items, or leaves it empty for null. It touches the list
    /// view directly, so it has to run on the UI thread.
    /// </summary>
    static public void OnCurrentDeviceChanged(DeviceInstance currentDeviceInstance)
    {
      if (HistoryEntry.CurrentHistoryLogSource == currentDeviceInstance)
      {
        return;
      }
        
      HistoryEntry.CurrentHistoryLogSource = currentDeviceInstance;
      mHistoryListView.Items.Clear();
      if (currentDeviceInstance != null)
      {
        foreach (ListViewItem item in currentDeviceInstance.Items)
        {
          mHistoryListView.Items.Add(item);
        }
      }
    }
    abstract public void DrawItem(ListView hvwMessages, DrawListViewSubItemEventArgs e);

    public static bool IsLoggingEnabled {
      get{
        return MATProject.HistoryLogEnabled;
      }set{
        MATProject.HistoryLogEnabled = value;
      }
    }
    /// <summary>
    /// Returns null when no handler is attached, and callers treat null the same as not cancelled.
    /// The delegate is copied to a local before the call, so a concurrent unsubscribe cannot null
    /// it between check and invoke.
    /// </summary>
    protected virtual System.ComponentModel.CancelEventArgs RaiseOnLoggingEvent ()
    {
      if (mOnLogging == null)
      {
        return null;
      }

      OnLoggingHandler temp = mOnLogging;
      if (temp != null)
      {
        System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs ();
        temp (this, e);
        return e;
      }
      return null;
    }
    #endregion //Public Methods

    #region Private Fields
    private bool mOnline;
    private static IHistoryLogSource mCurrentHistoryLogSource;
    private IHistoryLogSource mHistoryLogSource;
    private DateTime mTime;
    #endregion //Private Fields
  }
  /// <summary>
  /// An entry carrying a free-text message, drawn in three columns: status image, time and message.
  /// </summary>
  public class MessageHistoryEntry: HistoryEntry
  {
    private String mMessage;
    public MessageHistoryEntry(){}
    /// <summary>
    /// Returns null for a null source and otherwise returns the entry, even when an OnLogging
    /// handler cancelled it. A cancelled entry is neither listed nor written to file.
    /// </summary>
    public static HistoryEntry Create(IHistoryLogSource historyLogSource, String message)
    {
      if (historyLogSource == null)
      {
        return null;
      }
      //Create the new entry
      MessageHistoryEntry entry = new MessageHistoryEntry();
      entry.HistoryLogSource = historyLogSource;
      entry.Message = message;
      entry.Time = DateTime.Now;

      // Allow to cancel history logging to persitance storage
      System.ComponentModel.CancelEventArgs cancelArguments = entry.RaiseOnLoggingEvent();
      if (cancelArguments == null || ! cancelArguments.Cancel)
      {
        // Add entr to device instance logging if required
        entry.AddItemToListView();
        entry.WriteLogLine ();
      }
      return entry;
    }
    protected override void WriteLogLine ()
    {
      WriteToFile (Message, App.Properties.Resources.strMessageType, Online?"Online":"Offline");
    }

    public String Message
    {
      get {
        return mMessage;
      }
      set {
        lock(this )
        {
          mMessage = value;
        }
      }
    }

    /// <summary>
    /// Draws each column in turn, moving a rectangle right by each column's width. Column 0 centers
    /// the image: for a 40-pixel column starting at 0 and a 16-pixel image, x is (0 + 40 - 16) / 2
    /// = 12. Column 2 is widened to the item's right edge, and further columns are skipped without
    /// drawing or advancing.
    /// </summary>
    public override void DrawItem(ListView hvwMessages, DrawListViewSubItemEventArgs e)
    {
      StringFormat strFormat = new StringFormat(StringFormat.GenericDefault);
      strFormat.LineAlignment = StringAlignment.Center;
      strFormat.FormatFlags = StringFormatFlags.NoWrap;

      // The system highlight brush is shared and must not be disposed, so only a SolidBrush
      // created here is disposed at the end.
      Brush br = hvwMessages.Focused && e.Item.Selected ?
                SystemBrushes.HighlightText
                :
                new SolidBrush(e.Item.ForeColor);

      Rectangle rcWalk = e.Bounds;
      String cellText = "";

      foreach (ColumnHeader column in hvwMessages.Columns)
      {
        rcWalk.Width = column.Width;
        switch (column.Index)
        {
          case 0:
            if (e.Item.ImageIndex != -1)
            {
              Point ptImage = new Point((rcWalk.Left + rcWalk.Right - e.Item.ImageList.ImageSize.Width) / 2,
                                        (e.Bounds.Top + e.Bounds.Bottom - e.Item.ImageList.ImageSize.Height) / 2);
              e.Item.ImageList.Draw(e.Graphics, ptImage, e.Item.ImageIndex);
            }
            break;
          case 1:
            cellText = this.Time.ToShortTimeString();
            break;
          case 2:
            rcWalk.Width = e.Bounds.Width - (rcWalk.X - e.Bounds.X);
            cellText = this.Message;
            break;
          default:
            continue;
        }
        e.Graphics.DrawString(cellText, e.Item.Font, br, rcWalk, strFormat);
        rcWalk.X = rcWalk.Right;
      }
      strFormat.Dispose();
      if (br != SystemBrushes.HighlightText)
      {
        br.Dispose();
      }
    }
  }
}
