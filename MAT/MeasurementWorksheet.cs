/*
 * Worksheet that wraps one RecordingSetup, saved as an XML reference. Text, IsDefault and ReadOnly
 * read from that setup and write back to it, and the setup must be set before they are used.
 * Renaming also renames the parent MeasurementWorkbook, and Delete passes on to the setup when one
 * is present.
 */
#region Using directives

using System.Xml.Serialization;
using System.ComponentModel;

using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework;
using MAT.Document;

#endregion

namespace MAT
{
    /// <summary>
    /// A worksheet which contains a measurement setup
    /// </summary>
    public class MeasurementWorksheet : DocumentItem, IWorksheet
    {
        RecordingSetup mMeasurementSetup;

        public MeasurementWorksheet()
        {
        }

        public MeasurementWorksheet( RecordingSetup measurementSetup )
        {
            MeasurementSetup = measurementSetup;
        }

        [XmlReference]
        public RecordingSetup MeasurementSetup
        {
            get { return mMeasurementSetup; }
            set
            {
                // Assigning the same setup raises no events; otherwise a change-pending notice
                // carries the old setup and a changed notice carries the new one.
                if( mMeasurementSetup != value )
                {
                    this.OnPropertyChanging( "MeasurementSetup", mMeasurementSetup );
                    mMeasurementSetup = value;
                    OnPropertyChanged( "MeasurementSetup", mMeasurementSetup );
                }
            }
        }

        [XmlIgnore]
        public string Text
        {
            get { return MeasurementSetup.Text; }
            set
            {
                // The parent workbook's name is set to the same text, so the workbook keeps the
                // setup's name.
                MeasurementSetup.Text = value;
                (Parent as MeasurementWorkbook).Text = value;
            }
        }

        public bool IsDefault
        {
            get { return MeasurementSetup.IsDefault; }
        }

        [XmlIgnore]
        public bool ReadOnly
        {
            get { return MeasurementSetup.ReadOnly; }
            set
            {
                // Raises a "ReadOnly" change on this worksheet after the setup is updated.
                MeasurementSetup.ReadOnly = value;
                OnPropertyChanged("ReadOnly", value);
            }
        }

        public void Delete()
        {
            if( MeasurementSetup != null )
                MeasurementSetup.Delete();
        }
    }
}
