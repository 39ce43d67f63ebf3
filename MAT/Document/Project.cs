/*
 * The root section of a project document, owning the device classes, the device instances and the
 * recording setup folder. The two lists are registered with the document base on construction and
 * unregistered on disposal. Lookups by name ignore case, while firmware matching by name is exact.
 * A project can never be deleted and accepts pasting of exactly three item types.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Xml.Serialization;
using Common.Framework.ImportExport;
using Common;
using Common.Framework.Document;

namespace MAT.Document
{
  public class Project : DocumentBase, Common.Framework.Document.IDocumentSection
  {
    #region Private Fields

    private Common.SmartList<DeviceClass> mDeviceClasses = new Common.SmartList<DeviceClass> ();
    private RecordingSetupFolder mRecordingSetupFolder = new RecordingSetupFolder ();
    private Common.SmartList<DeviceInstance> mDeviceInstances = new Common.SmartList<DeviceInstance> ();

    #endregion //Private Fields


    #region Public Properties

    [RuntimeProperty (RuntimePropertyKind.IdentityReadOnly)]
    public Common.SmartList<DeviceClass> DeviceClasses
    {
      get
      {
        return mDeviceClasses;
      }
    }

    public RecordingSetupFolder RecordingSetupFolder 
    {
      get { return mRecordingSetupFolder; }
      set 
      {
        // Raises a change only when a different folder is assigned; unlike label setters, no undo
        // frame is opened here.
        if (mRecordingSetupFolder != value)
        {
          mRecordingSetupFolder = value;
          OnPropertyChanged("RecordingSetupFolder", value);
        }
      }
    }

    [RuntimeProperty(RuntimePropertyKind.IdentityReadOnly)]
    public Common.SmartList<DeviceInstance> DeviceInstances
    {
      get
      {
        return mDeviceInstances;
      }
    }


    #endregion //Public Properties
    #region Dependend properties


    [XmlIgnore]
    public IMATPlugIn PlugIn
    {
      get
      {
        // Resolved from the main view on each read rather than stored, so it is excluded from XML.
        return (IMATPlugIn) Document.MainView.GetPlugIn (typeof (IMATPlugIn));
      }
    }

    #endregion Dependend properties


    #region C'Dtor

    public Project ()
    {
      // Registering lets the base track both lists; Dispose unregisters the same two before the
      // base dispose.
      base.RegisterList(mDeviceClasses);
      base.RegisterList(mDeviceInstances);
    }

    protected override void  Dispose(bool bDisposing)
    {
      base.UnregisterList(mDeviceClasses);
      base.UnregisterList(mDeviceInstances);

      base.Dispose(bDisposing);
    }


    #endregion //C'Dtor

    #region Public Methods


    public DeviceInstance GetDeviceInstance (string name)
    {
      return mDeviceInstances.Find (o => string.Compare (o.Name, name, true) == 0);
    }

    public DeviceClass GetDeviceClass (string name)
    {
      return mDeviceClasses.Find (o => string.Compare (o.Name, name, true) == 0);
    }
    /// <summary>
    /// Finds the firmware for a data setup by an exact, case-sensitive match of both device class
    /// name and firmware name. It returns the first match, or null when nothing matches or when the
    /// project or setup is null.
    /// </summary>
    public static Firmware GetAssignableFirmware(Project project, DataSetup datasetup)
    {
       if (project == null)
         return null;
       if (datasetup == null)
         return null;

      foreach (DeviceClass deviceClass in project.DeviceClasses)
      {
        if (datasetup.DeviceClassName != deviceClass.Name)
          continue;

        foreach (Firmware firmware in deviceClass.FirmwareList)
        {
          if (datasetup.FirmwareName != firmware.Name)
            continue;

          return firmware;
        }
      }
      return null;
    }
    #endregion //Public Methods
    #region Overriden inherited items methods

    public override Boolean CanCopy
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Always cancels, so the project can never be deleted.
    /// </summary>
    protected override void OnCanDelete(Common.CancelEventArgs e)
    {
      e.Cancel = true;
    }

    public override Boolean CanPaste(Type pasteType)
    {
      // Types are compared exactly, so subclasses of these three are refused.
      if (pasteType == typeof (DeviceClass))
        return true;
      if (pasteType == typeof (DeviceInstance))
        return true;
      if (pasteType == typeof (RecordingSetupFolder))
        return true;
      return false;
    }
    /// <summary>
    /// The recording setup folder is not a registered list, so it is searched explicitly after the
    /// base search.
    /// </summary>
    protected override void SearchFor(Common.Framework.Document.ISearch results)
    {
      base.SearchFor (results);
      results.SearchFor(mRecordingSetupFolder);
    }

    #endregion //Overriden inherited items methods
  }
}
