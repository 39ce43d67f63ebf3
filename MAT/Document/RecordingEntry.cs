using System;
using System.Xml.Serialization;
using Common.Framework.Document;
using Common;
using MAT.Data;
using MAT.Comm;

namespace MAT.Document
{
    /**<summary>Entry of a recording setup for one measurement</summary>*/
    public class RecordingEntry : DocumentItem, IRecordingEntry
    {
        public RecordingEntry()
        {
        }
        public RecordingEntry(IDataElement label, int interval)
        {
            LabelName = label.Name;
            LabelType = label.GetType();
            Interval = interval;
        }

        public IRecordingSetup Parent { get { return base.Parent as IRecordingSetup; } }

        public override void Select()
        {
            // Signal parent on select too
            if (Parent != null)
            {
                Parent.Select();
            }
            base.Select();
        }

        private System.Type mLabelType;
        private eRecordingLabelType mLabelEntryType;
        private string mLabelTypeName;

        private void RefreshLabelType()
        {
            // Create a LabelType when name is set and type not 
            if (!string.IsNullOrEmpty(mLabelTypeName))
            {
                mLabelType = TypeHelper.GetType(mLabelTypeName);
            }
        }

        private void RefreshLabelEntryType()
        {
            // Refresh LabelEntryType if this is available
            if (mLabelType == null)
                return;

            // Set measurement type for Characteristics as well cause a measurement list may contain characteristics
            if (typeof(IDataCharacteristic).IsAssignableFrom(mLabelType))
                mLabelEntryType = eRecordingLabelType.Characteristic;
            if (typeof(IMeasurementElement).IsAssignableFrom(mLabelType))
                mLabelEntryType = eRecordingLabelType.Measurement;
        }

        #region Properties

        private int mInterval;
        private String mLabelName = string.Empty;

        /**<summary>Name of the label/measurement</summary>*/
        public string LabelName
        {
            get { return mLabelName; }
            set
            {
                if (mLabelName != value)
                {
                    mLabelName = value;
                }
            }
        }

        /**<summary>Type of the variable Characteristic/Measurement </summary>*/
        [XmlIgnore]
        public System.Type LabelType
        {
            get
            {
                // Fetch the type when used the first time
                if (mLabelType == null && !string.IsNullOrEmpty(mLabelTypeName))
                {
                    RefreshLabelType();
                    RefreshLabelEntryType();
                }
                return mLabelType;
            }
            set
            {
                if (mLabelType != value)
                {
                    mLabelType = value;
                    mLabelTypeName = LabelType.Name;
                    RefreshLabelEntryType();
                }
            }
        }

        /**<summary>Type of the variable Characteristic/Measurement </summary>*/
        [XmlIgnore]
        public eRecordingLabelType LabelEntryType { get { return mLabelEntryType; } }

        /**<summary>Name of Type of the variable Characteristic/Measurement </summary>*/
        [XmlElement("LabelTypeName")]
        private string XmlLabelTypeName
        {
            get { return mLabelTypeName == "MATMeasurementDouble" ? "MATMeasurementScalar" : mLabelTypeName; }
            set { LabelTypeName = value == "MATMeasurementScalar" ? "MATMeasurementDouble" : value; }
        }

        /**<summary>Name of Type of the variable Characteristic/Measurement </summary>*/
        [XmlIgnore]
        public string LabelTypeName
        {
            get { return mLabelTypeName; }
            set
            {
                if (mLabelTypeName != value)
                {
                    mLabelTypeName = value;
                    RefreshLabelType();
                    RefreshLabelEntryType();
                }
            }
        }

        /**<summary>Recording Interval of the Measurement</summary>*/
        public int Interval
        {
            get { return mInterval; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException(string.Format("Value {0} is invalid as Interval", value));
                }
                if (mInterval != value)
                {
                    using (CreateCommandStackFrame("Interval", mInterval, MATProject.StringResource + ":Interval_Changed"))
                    {
                        mInterval = value;
                        OnPropertyChanged("Interval", mInterval);
                    }
                }
            }
        }
        #endregion
    }
}
