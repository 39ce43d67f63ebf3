using System;
using System.Collections.Generic;

using Common;                   // SmartList
using Common.Framework.Document;

using MAT.Comm;
using MAT.Comm.PlugNPlay;
using MAT.Comm.USB;
using MAT.Comm.LevelX;
using MAT.Comm.Peak;
using MAT.Data;
using MAT.Document;


namespace MAT
{
   public static class MATManager
   {
      /// <summary>
      /// A Windows Forms timer raises Tick on the UI thread, so handlers hooked to Timer100ms run
      /// there.
      /// </summary>
      static System.Windows.Forms.Timer mUpdateTimer = new System.Windows.Forms.Timer();

      public static System.Windows.Forms.Timer Timer100ms
      {
         get { return mUpdateTimer; }
      }

      /// <summary>
      /// Runs on first use of any member; static field initialisers run before this body, so
      /// mDeviceConnections already exists although it is declared further down.
      /// </summary>
      static MATManager()
      {
         using (DiagnosticLog log = new DiagnosticLog("MATManager.MATManager"))
         {
            PlugNPlayApi.Initialize();

            USBDeviceScan.Startup(mDeviceConnections);
            LevelXDriver.Startup(mDeviceConnections);
            PeakDevice.Startup(mDeviceConnections);

            mUpdateTimer.Interval = 100;
            mUpdateTimer.Start();
         }
      }

      public static void Dispose()
      {
         using (DiagnosticLog log = new DiagnosticLog("MATManager.Dispose"))
         {
            PeakDevice.Shutdown();
            LevelXDriver.Shutdown();
            USBDeviceScan.Shutdown();
            PlugNPlayApi.Dispose();

            // Connections are disposed only after every driver that adds to the list has shut
            // down.
            mDeviceConnections.DisposeAll();

            mUpdateTimer.Stop();

            // Unsubscribing before Dispose keeps DataProvider_Disposed from removing items from
            // the list while foreach walks it, which would throw.
            foreach (IDataProvider dp in mDataProviders)
            {
               dp.Disposed -= new EventHandler(DataProvider_Disposed);
               dp.Dispose();
            }
            mDataProviders.Clear();
         }
      }

      static EventHandler mDataProviderOpened;

      /// <summary>
      /// Explicit add and remove combine handlers into the static mDataProviderOpened delegate.
      /// </summary>
      public static event EventHandler DataProviderOpened
      {
         add { mDataProviderOpened = (EventHandler)Delegate.Combine(mDataProviderOpened, value); }
         remove { mDataProviderOpened = (EventHandler)Delegate.Remove(mDataProviderOpened, value); }
      }

      static List<IDataProvider> mDataProviders = new List<IDataProvider>();

      /// <summary>
      /// Linear search by exact, case-sensitive Url; returns null when no open provider matches.
      /// </summary>
      public static IDataProvider FindDataProvider(string url)
      {
         foreach (IDataProvider dp in mDataProviders)
            if (dp.Url == url)
               return dp;
         return null;
      }

      /// <summary>
      /// find or create a data provider
      /// </summary>
      /// <param name="url">the url of the data source</param>
      /// <param name="document">The document (project)</param>
      /// <returns>The data provider</returns>
      public static IDataProvider GetDataProvider(string url, Common.Framework.Document.Document document)
      {
         IDataProvider dataProvider = null;
         string deviceInstanceName = String.Empty;
         try
         {
            if ((url != null) && url.StartsWith("device://", true, null))
            {
               deviceInstanceName = url.Substring(9);
               Project p = (Project)document.GetDerivedSection(typeof(Project));
               DeviceInstance deviceInstance = p.GetDeviceInstance(deviceInstanceName);
               // The object cast compares A2LModule by reference, bypassing any overloaded ==; a
               // missing instance or module also returns null.
               if ((deviceInstance != null) && ((object)deviceInstance.A2LModule != null))
               {
						MATDataProvider dp = new MATDataProvider();
						dataProvider = dp;
						dp.Open(deviceInstance);
						OnDataProviderOpened(dp);
					}
            }
         }
         catch
         {
            // Any failure is logged with the instance name, and a provider created before the
            // failure is disposed so null is returned.
            LogEntry.Create(LogEntry.eLogKind.Error, 30, App.Properties.Resources.strDataSource,
                  String.Format(App.Properties.Resources.strDataSourceOpenFailed, deviceInstanceName)
                  ); // ERRORLOG_030_MSG_DATA_SOURCE_OPEN
            if (dataProvider != null)
            {
               dataProvider.Dispose();
               dataProvider = null;
            }
         }
         return dataProvider;
      }

      /// <summary>
      /// Registers the provider, hooks its Disposed event, then raises DataProviderOpened with the
      /// provider as sender.
      /// </summary>
      public static void OnDataProviderOpened(IDataProvider dataProvider)
      {
         mDataProviders.Add(dataProvider);
         dataProvider.Disposed += new EventHandler(DataProvider_Disposed);
         if (mDataProviderOpened != null)
            mDataProviderOpened(dataProvider, EventArgs.Empty);
      }

      /// <summary>
      /// Removes a provider that disposed itself and unhooks this handler so it cannot run twice.
      /// </summary>
      private static void DataProvider_Disposed(object sender, EventArgs e)
      {
         IDataProvider dp = sender as IDataProvider;
         mDataProviders.Remove(dp);
         dp.Disposed -= new EventHandler(DataProvider_Disposed);
      }

      static SmartList<IConnection> mDeviceConnections = new SmartList<IConnection>();

      public static SmartList<IConnection> DeviceConnections
      {
         get { return mDeviceConnections; }
      }
   }

}
