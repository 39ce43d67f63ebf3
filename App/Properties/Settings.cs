/*
 * Holds the user-scoped settings that ApplicationSettingsBase loads from and saves to the user's
 * settings file. Each property reads and writes the base indexer under a key equal to its own
 * name, and casts the stored object back to the property's type. One synchronized instance is
 * returned by both Default and Current. Two folder settings pass through FolderOr, so callers get
 * a path under the local application data while the stored value is still empty. Changes are
 * written back only when the base class's Save runs.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.IO;

namespace App.Properties
{
    /// <summary>
    /// The user's settings of the program, kept between runs in the user's settings file.
    /// Default and Current are the same instance.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that its values can be read and written from several
        /// threads; as a static initializer it runs once, when the class is first used.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Current returns this same object, so a change made through either property is seen
        /// through the other.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        public static Settings Current
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The folder of the device classes and their .mata2l firmware files
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FirmwareRepository
        {
            // With the empty default this yields LocalApplicationData\MAT\Firmware; the getter
            // never writes that path back, so the stored value stays empty until it is set.
            get { return FolderOr((string)this["FirmwareRepository"], "Firmware"); }
            // Assigning null or an empty string brings back the fallback folder on the next read.
            set { this["FirmwareRepository"] = value; }
        }

        /// <summary>
        /// The folder of the history log files
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LogFolder
        {
            // Same fallback as FirmwareRepository, with the History subfolder.
            get { return FolderOr((string)this["LogFolder"], "History"); }
            set { this["LogFolder"] = value; }
        }

        /// <summary>
        /// Off unless the user turns it on.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool HistoryLogEnabled
        {
            get { return (bool)this["HistoryLogEnabled"]; }
            set { this["HistoryLogEnabled"] = value; }
        }

        /// <summary>
        /// The Size converter parses "200, 60" as width 200 and height 60.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("200, 60")]
        public Size Label_Size
        {
            get { return (Size)this["Label_Size"]; }
            set { this["Label_Size"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("20")]
        public int Label_CaptionHeight
        {
            get { return (int)this["Label_CaptionHeight"]; }
            set { this["Label_CaptionHeight"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("40")]
        public int Label_UnitWidth
        {
            get { return (int)this["Label_UnitWidth"]; }
            set { this["Label_UnitWidth"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("20")]
        public int Table_CaptionHeight
        {
            get { return (int)this["Table_CaptionHeight"]; }
            set { this["Table_CaptionHeight"] = value; }
        }

        /// <summary>
        /// Widths of the history window's columns
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><string>24</string><string>130</string><string>160</string><string>100</string><string>100</string></ArrayOfString>")]
        public StringCollection TableColumnSizes
        {
            // The default XML deserializes to five strings, 24, 130, 160, 100 and 100; they stay
            // strings, so each must be parsed before it is used as a width.
            get { return (StringCollection)this["TableColumnSizes"]; }
            set { this["TableColumnSizes"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point PartialSetupCreateDialog_Location
        {
            // This setting and the other dialog location and size settings below default to 0, 0,
            // the value read back before anything has been stored.
            get { return (Point)this["PartialSetupCreateDialog_Location"]; }
            set { this["PartialSetupCreateDialog_Location"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size PartialSetupCreateDialog_Size
        {
            get { return (Size)this["PartialSetupCreateDialog_Size"]; }
            set { this["PartialSetupCreateDialog_Size"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point DataSetupCompareDialog_Location
        {
            get { return (Point)this["DataSetupCompareDialog_Location"]; }
            set { this["DataSetupCompareDialog_Location"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size DataSetupCompareDialog_Size
        {
            get { return (Size)this["DataSetupCompareDialog_Size"]; }
            set { this["DataSetupCompareDialog_Size"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point DeviceClassCreateDialog_Location
        {
            get { return (Point)this["DeviceClassCreateDialog_Location"]; }
            set { this["DeviceClassCreateDialog_Location"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size DeviceClassCreateDialog_Size
        {
            get { return (Size)this["DeviceClassCreateDialog_Size"]; }
            set { this["DeviceClassCreateDialog_Size"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ImportA2LFileDialog_FirmwareFolder
        {
            // Unlike FirmwareRepository this has no fallback, so while it is unset it reads as the
            // empty string.
            get { return (string)this["ImportA2LFileDialog_FirmwareFolder"]; }
            set { this["ImportA2LFileDialog_FirmwareFolder"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecordingFilenameMRU
        {
            // This list and the other string collections without a DefaultSettingValue declare no
            // starting content.
            get { return (StringCollection)this["RecordingFilenameMRU"]; }
            set { this["RecordingFilenameMRU"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecordingServerMRU
        {
            get { return (StringCollection)this["RecordingServerMRU"]; }
            set { this["RecordingServerMRU"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecordingVehicleMRU
        {
            get { return (StringCollection)this["RecordingVehicleMRU"]; }
            set { this["RecordingVehicleMRU"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecordingFolderMRU
        {
            get { return (StringCollection)this["RecordingFolderMRU"]; }
            set { this["RecordingFolderMRU"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("Normal")]
        public Common.RuntimePropertyKind PropertyGridFilter
        {
            // The string "Normal" is converted to the RuntimePropertyKind member of that name.
            get { return (Common.RuntimePropertyKind)this["PropertyGridFilter"]; }
            set { this["PropertyGridFilter"] = value; }
        }

        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Xml)]
        public DockingLayouts DockingLayouts
        {
            // Serialized as XML, so DockingLayouts must be a type that the XML serializer can
            // write and read.
            get { return (DockingLayouts)this["DockingLayouts"]; }
            set { this["DockingLayouts"] = value; }
        }

        [UserScopedSetting, SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public Common.Collections.StringDictionary FileSearchFolders
        {
            // Serialized in binary form, so the dictionary type must be serializable by the binary
            // formatter.
            get { return (Common.Collections.StringDictionary)this["FileSearchFolders"]; }
            set { this["FileSearchFolders"] = value; }
        }

        [UserScopedSetting]
        public StringCollection DocumentMru
        {
            get { return (StringCollection)this["DocumentMru"]; }
            set { this["DocumentMru"] = value; }
        }

        [UserScopedSetting]
        public StringCollection FavDocuments
        {
            get { return (StringCollection)this["FavDocuments"]; }
            set { this["FavDocuments"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("500, 300")]
        public Size FavDocumentsDlgSize
        {
            get { return (Size)this["FavDocumentsDlgSize"]; }
            set { this["FavDocumentsDlgSize"] = value; }
        }

        // Delays of the CCP commands in ms; a value below 0 uses the delay of the A2L file.

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int DelayCcpPROGRAMM1
        {
            // With the rule above, -1 falls back to the A2L file's delay, while 0 is not below 0
            // and so sets a delay of zero.
            get { return (int)this["DelayCcpPROGRAMM1"]; }
            set { this["DelayCcpPROGRAMM1"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int DelayCcpPROGRAMM2
        {
            get { return (int)this["DelayCcpPROGRAMM2"]; }
            set { this["DelayCcpPROGRAMM2"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int DelayCcpCLEAR
        {
            get { return (int)this["DelayCcpCLEAR"]; }
            set { this["DelayCcpCLEAR"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int DelayCcpMOVE
        {
            get { return (int)this["DelayCcpMOVE"]; }
            set { this["DelayCcpMOVE"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int DelayCcpCONNECT
        {
            get { return (int)this["DelayCcpCONNECT"]; }
            set { this["DelayCcpCONNECT"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("-1")]
        public int DelayCcpOther
        {
            // Same rule as the other CCP delays: a negative value keeps the A2L file's delay.
            get { return (int)this["DelayCcpOther"]; }
            set { this["DelayCcpOther"] = value; }
        }

        /// <summary>
        /// A folder that is not set lies in the user's application data
        /// </summary>
        static string FolderOr(string folder, string name)
        {
            // IsNullOrEmpty lets a value of only spaces through, so such a value is returned
            // unchanged as the folder.
            if (!string.IsNullOrEmpty(folder))
                return folder;
            // The nested Combine calls build LocalApplicationData, then MAT, then the given name;
            // the folder is only named here, not created.
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MAT"), name);
        }
    }
}
