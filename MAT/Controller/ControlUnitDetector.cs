using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using MAT.Comm;
using MAT.Data;
using MAT.Document;
using App.Properties;
using System.Windows.Forms;

namespace MAT.Controller
{
  internal static class ControlUnitDetector
  {
    static int mIgnoreDataProviderChanges = 0;
    static int mIdentifying = 0;
    static Timer mTestTimer;

    static MainWindowPlugin PlugIn { get { return MATPlugin.PlugIn; } }

    public static bool Enabled { get; set; }

    public static void Initialize()
    {
      MATManager.DeviceConnections.ItemAdded += new EventHandler<SmartListEventArgs>(DeviceConnections_ItemAdded);
      MATManager.DeviceConnections.ItemRemoved += new EventHandler<SmartListEventArgs>(DeviceConnections_ItemRemoved);

      PlugIn.DataProviderDomainChanged += new EventHandler(PlugIn_DataProviderDomainChanged);
      PlugIn.CurrentDataProviderChanged += new EventHandler(PlugIn_CurrentDataProviderChanged);

      mTestTimer = new Timer();
      mTestTimer.Interval = 2000;
      mTestTimer.Tick += new EventHandler(mTestTimer_Tick);
      mTestTimer.Start();

      Enabled = true;
    }

    private static void mTestTimer_Tick(object sender, EventArgs e)
    {
      MATDataProvider matDataProvider = null;
      eConnectionStatus status = eConnectionStatus.Offline; 

      // a dialog shown while a device is identified (e.g. setup items added) runs the timer too
      if (!Enabled || mIdentifying != 0) return;

      // Document closed?
      if (PlugIn.DocumentSection == null) return;
      var document = PlugIn.DocumentSection.Document;
      if (document == null || document.Creating || !document.Created) return;

      if (PlugIn.CurrentDataProvider != null && PlugIn.CurrentDataProvider.IDataProvider != null) 
      {
        matDataProvider = PlugIn.CurrentDataProvider.IDataProvider as MATDataProvider;
        if (matDataProvider != null)
          status = matDataProvider.ConnectionStatus;
      }

      mTestTimer.Stop();

      if ((status & (eConnectionStatus.Connected | eConnectionStatus.Available)) != 0)
      {
        ValidateConnection(matDataProvider);
      }
      else if (status == eConnectionStatus.Offline)
      {
        ValidateConnection(matDataProvider);
        IdentifyDevices(true);
      }

      mTestTimer.Start();
    }

    private static void ValidateConnection(MATDataProvider matDataProvider)
    {
      if (matDataProvider == null) return;
      IConnection connection = matDataProvider.Connection;
      if (connection == null || connection.LastResponseTime.AddMilliseconds(500) > DateTime.Now) return;
      if (!connection.Test())
      {
        matDataProvider.Connection = null;
        LogEntry.Create(LogEntry.eLogKind.Error, LogEntry.ePriority.Info, matDataProvider.Name, Resources.strConnectionLost);
      }
    }


    private static void PlugIn_DataProviderDomainChanged(object sender, EventArgs e)
    {
      if (PlugIn.CurrentDomain == null || mIgnoreDataProviderChanges != 0)
        return;

      IdentifyDevices(true);
    }

    private static void PlugIn_CurrentDataProviderChanged(object sender, EventArgs e)
    {
      if (mIgnoreDataProviderChanges != 0)
        return;

      var matDataProvider = PlugIn.CurrentDataProvider == null ? null : PlugIn.CurrentDataProvider.IDataProvider as MATDataProvider;

      if (matDataProvider != null && matDataProvider.Connection == null)
      {
        DetectControlUnit(matDataProvider.DeviceInstance);
      }
    }

    private static void IdentifyDevices(bool disableLoggingIfNoDevice)
    {
      IOnlineDataProvider dataProvider = null;

      if (MATPlugin.PlugIn.CurrentDataProvider != null)
      {
        dataProvider = MATPlugin.PlugIn.CurrentDataProvider.IDataProvider as IOnlineDataProvider;
      }

      // if the data provider is in use by a workset, do not identify any further devices
      if (dataProvider != null && (dataProvider.ConnectionStatus & (eConnectionStatus.Available)) != 0)
        return;

      // enumerate active connections
      IConnection[] connections = MATManager.DeviceConnections.ToArray();
      foreach (IConnection connection in connections)
      {
        // check if connection is in use, check if already identified
        if (connection.A2LModule != null) continue;

        IdentifyDevice(connection, disableLoggingIfNoDevice);
      }
    }

    private static void DetectControlUnit(DeviceInstance controlUnit)
    {
      // enumerate active connections
      foreach (IConnection connection in (MATManager.DeviceConnections))
      {
        // check if connection is in use, check if already identified
        if (connection.A2LModule != null)
          continue;

        IdentifyDevice(connection, controlUnit);
      }
    }


    static Dictionary<IConnection, string> mDevicesOnConnection = new Dictionary<IConnection, string>();



    static void DeviceConnections_ItemAdded(object sender, SmartListEventArgs e)
    {
      if (PlugIn.DocumentSection == null) return;
      var document = PlugIn.DocumentSection.Document;
      if (document == null || document.Creating || !document.Created) return;
      IdentifyDevice(e.Item as IConnection, false);
    }

    static void DeviceConnections_ItemRemoved(object sender, SmartListEventArgs e)
    {
      mDevicesOnConnection.Remove(e.Item as IConnection);
    }

    static void EnumFirmware(List<Firmware> firmwareList)
    {
      // enum firmware for device instances
      if (PlugIn.Project == null)
        return;

      foreach (DeviceInstance deviceInstance in PlugIn.Project.DeviceInstances)
      {
        // skip devices that are not yet done, or whose firmware left the project (e.g. its adding undone)
        if (!deviceInstance.Created || !deviceInstance.Firmware.Created) continue;

        // skip firmware that has already been found
        if (firmwareList.Contains(deviceInstance.Firmware)) continue;

        // firmware does not exist yet in list
        if (deviceInstance.DataProvider != null)
        {
          // device instance is assigned to a signal source, so lets give it a chance to identify that
          firmwareList.Add(deviceInstance.Firmware);
        }
        else
        {
          // device instance is not assigned, so let's not bother the user about it
          firmwareList.Insert(0, deviceInstance.Firmware);
        }
      }
      
      foreach (DeviceClass deviceClass in PlugIn.Project.DeviceClasses)
      {
        // skip incomplete device classes
        if (!deviceClass.Created) continue;

        // add former firmware that's not a device instance yet
        foreach (Firmware firmware in deviceClass.FirmwareList)
        {
          // skip incomplete firmware
          if (!firmware.Created) continue;

          // skip firmware that has already been found
          if (firmwareList.Contains(firmware)) continue;

          firmwareList.Add(firmware);
        }
      }
    }

    static void IdentifyDevice(IConnection connection, DeviceInstance deviceInstance)
    {
      var firmwareList = new List<Firmware>();
      firmwareList.Add(deviceInstance.Firmware);
      mIdentifying++;
      IdentifyDevice(connection, firmwareList, deviceInstance, true);
      mIdentifying--;
    }

    static void IdentifyDevice(IConnection connection, bool disableLoggingIfNoDevice)
    {
      var firmwareList = new List<Firmware>(32);
      EnumFirmware(firmwareList);
      mIdentifying++;
      IdentifyDevice(connection, firmwareList, null, disableLoggingIfNoDevice);
      mIdentifying--;
    }

    static void IdentifyDevice(IConnection connection, List<Firmware> firmwareList, DeviceInstance thisDeviceInstance, bool disableLoggingIfNoDevice)
    {
      MATDataProvider matDataProvider = new MATDataProvider();
      List<Firmware> possibleFirmware = new List<Firmware>();
      List<string> deviceDesc = new List<string>();

      Firmware firmware;
      string serialNo;
      if (matDataProvider.Test(connection, firmwareList, out firmware, possibleFirmware, deviceDesc, out serialNo))
      {
        int matchPrio = 0;
        DeviceInstance match = null;
        foreach (DeviceInstance deviceInstance in PlugIn.Project.DeviceInstances)
        {
          bool useSerialNo = !string.IsNullOrEmpty(deviceInstance.SerialNo);
          bool skipThisDeviceInstance = useSerialNo && deviceInstance.SerialNo != serialNo;
          
          if (deviceInstance.Firmware == firmware)
          {
            if (!skipThisDeviceInstance)
            {
              if (useSerialNo && matchPrio < 10) { match = deviceInstance; matchPrio = 10; }
              if (!useSerialNo && matchPrio < 8) { match = deviceInstance; matchPrio = 8; }
            }
          }
          if (possibleFirmware.Contains(deviceInstance.Firmware))
          {
            if (!skipThisDeviceInstance)
            {
              if (useSerialNo && matchPrio < 9) { match = deviceInstance; matchPrio = 9; }
            }
            if (!useSerialNo && matchPrio < 6) { match = deviceInstance; matchPrio = 6; }
          }
        }

        if (thisDeviceInstance != null && match != thisDeviceInstance)
        {
          match = null;
          possibleFirmware.Clear();
        }

        // the making of the device and its attach to the workbook are the program's own, not undo steps
        PlugIn.DocumentSection.Document.CommandStack.Enabled = false;
        if (match == null && possibleFirmware.Count > 0)
        {
          string deviceName = string.Format("{0} #{1}", possibleFirmware[0].DeviceClass.Name, serialNo);
          match = possibleFirmware[0].CreateDeviceInstance(deviceName, possibleFirmware[0].DefaultDataSetup);
        }

        if (match != null) // device found
        {
          bool somethingReallyNew = false;
          if (match.DataProvider == null)
          {
            // ensure that we also connect the attached data provider
            mIgnoreDataProviderChanges++;
            DeviceInstanceCommands.SetActive(match, true);
            somethingReallyNew = true;
            mIgnoreDataProviderChanges--;
          }
          var assignedDataProvider = match.DataProvider as MATDataProvider;
          if (assignedDataProvider != null && assignedDataProvider.Connection != connection)
          {
            assignedDataProvider.Connection = connection;
            somethingReallyNew = true;
          }
          if (somethingReallyNew)
          {
            LogEntry.Create(LogEntry.eLogKind.Event, LogEntry.ePriority.Normal, match.Name, Resources.msgControlUnitAttached);
            LogEntry.Create(LogEntry.eLogKind.Info, LogEntry.ePriority.Debug, match.Name, string.Format("  {1} Firmware: {0}", match.FirmwareIdent, HistoryEntry.CenterDot));
            LogEntry.Create(LogEntry.eLogKind.Info, LogEntry.ePriority.Debug, match.Name, string.Format("  {1} Serial: {0}", string.IsNullOrEmpty(match.SerialNo) ? "n/a" : match.SerialNo, HistoryEntry.CenterDot));
          }
        }
        PlugIn.DocumentSection.Document.CommandStack.Enabled = true;
        return; // ok
      }
      else if (!disableLoggingIfNoDevice || deviceDesc.Count > 0) // no valid device found
      {
        // create a "fingerprint" from detected s19-header strings 
        string header = string.Join("\t", deviceDesc.ToArray());
        string lastHeader;
        if (!mDevicesOnConnection.TryGetValue(connection, out lastHeader)) lastHeader = string.Empty;
        // check if the fingerprint is new for this connection
        if (lastHeader != header)
        {
          // Remember the new fingerprint for the next attempt to identify a device
          mDevicesOnConnection[connection] = header;
          // Only log if there is a difference to previous header (prevent log spamming)
          LogEntry.Create(LogEntry.eLogKind.Error, LogEntry.ePriority.Debug, connection.Name, Resources.strDeviceNotIdentified1);
          if (deviceDesc.Count > 0)
          {
            LogEntry.Create(LogEntry.eLogKind.Info, LogEntry.ePriority.Debug, connection.Name, Resources.strDeviceNotIdentified2);
            foreach (string comment in deviceDesc)
            {
              LogEntry.Create(LogEntry.eLogKind.Info, LogEntry.ePriority.Debug, connection.Name, string.Format("  {0} {1}", HistoryEntry.CenterDot, comment));
            }
          }
        }
      }
      else // no valid device found, but it's in a polling loop
      {
        mDevicesOnConnection[connection] = string.Empty;
      }
    }
  }
}
