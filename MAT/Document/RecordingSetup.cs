/*
 * Holds a named list of recording entries, each pairing a measurement label with a sampling
 * interval, plus the file and WDS targets used to build recording URLs. The entry list is
 * registered with the document base in the constructor and unregistered on Dispose. Text,
 * FileFolder and WdsTemplate setters hand their change to the plugin through CallAsync, and
 * FileTemplate through CallSync, so assignment runs the change inside a plugin delegate rather
 * than directly. Paste turns dropped data elements into entries with an interval of 10 and accepts
 * existing entries when they are moved in.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Xml.Serialization;
using Common;
using MAT.Comm;
using MAT.Data;
using Common.Framework.Document;
using Common.Framework.ImportExport;

namespace MAT.Document
{
    /**<summary>Collection of Measurements for a Recording</summary>*/
    [Guid("D02C44AD-0C9E-4F64-A8DB-0426103495F8")]
    [ComVisible(true), Common.Framework.ImportExport.ExportToFile(typeof(RecordingSetup), "MAT.FileType_MeasurementConfig", "*.matrs")]
    [ComDefaultInterface(typeof(MAT.COM.IRecordingSetup))]
    [ClassInterface(ClassInterfaceType.None)]
    public class RecordingSetup : DocumentItem, IRecordingSetup, MAT.COM.IRecordingSetup
    {
        public RecordingSetup()
        {
            // The list is registered here and unregistered in Dispose; Dispose skips that step
            // when the item is already disposed, so the unregister runs once.
            RegisterList(RecordingEntries);
        }
        protected override void Dispose(bool bDisposing)
        {
            if (!Disposed)
            {
                UnregisterList(RecordingEntries);
                mMeasurementEntries = null;
            }
            base.Dispose(bDisposing);
        }

        #region Properties

        private SmartList<IRecordingEntry> mMeasurementEntries = new SmartList<IRecordingEntry>();
        public SmartList<IRecordingEntry> RecordingEntries { get { return mMeasurementEntries; } }

        private bool mIsDefault = false;
        private String mText = string.Empty;
        private String mFileFolder = string.Empty;
        private String mFileTemplate = string.Empty;
        private String mWdsTemplate = string.Empty;

        /// <summary>
        /// Marked XmlIgnore, so it is not saved with the setup and starts false after loading.
        /// </summary>
        [XmlIgnore]
        public bool IsDefault { get { return mIsDefault; } set { mIsDefault = value; } }
        public Project Project { get { return Parent as Project; } }

        private bool mReadOnly = false;

        public bool ReadOnly
        {
            get { return mReadOnly; }
            set
            {
                if (mReadOnly != value)
                {
                    mReadOnly = value;
                    OnPropertyChanged("ReadOnly", value);
                }
            }
        }

        [XmlAttribute, RuntimeProperty(), CategoryAttribute("Allgemein")]
        public String Text
        {
            get { return mText; }
            set
            {
                // The setter returns after queuing SetText, so reading Text right after assignment
                // can still return the old value.
                MATProject.MATPlugin.CallAsync(delegate(object o)
                {
                    SetText(value);
                });
            }
        }

        private void SetText(string value)
        {
            if (mText != value)
            {
                // The command stack frame records the old text so the change can be undone, and
                // OnPropertyChanged fires inside that frame.
                using (CreateCommandStackFrame("Text", mText, String.Format("Change sheet name to '{0}'", mText)))
                {
                    mText = value;
                    OnPropertyChanged("Text", value);
                }
            }
        }
        [DefaultValue("")]
        [XmlElement("Folder")]
        public String FileFolder
        {
            get { return mFileFolder; }
            set
            {
                MATProject.MATPlugin.CallAsync(delegate(object o)
                {
                    if (mFileFolder != value)
                    {
                        mFileFolder = value;
                        OnPropertyChanged("FileFolder", value);
                    }
                });
            }
        }
        [DefaultValue("")]
        public String FileTemplate
        {
            get { return mFileTemplate; }
            set
            {
                // Uses CallSync with an extra argument where the other text setters use CallAsync.
                MATProject.MATPlugin.CallSync(delegate(object o)
                {
                    if (mFileTemplate != value)
                    {
                        mFileTemplate = value;
                        OnPropertyChanged("FileTemplate", value);
                    }
                }, 0);
            }
        }

        [DefaultValue("")]
        public String WdsTemplate
        {
            get { return mWdsTemplate; }
            set
            {
                MATProject.MATPlugin.CallAsync(delegate(object o)
                {
                    if (mWdsTemplate != value)
                    {
                        mWdsTemplate = value;
                        OnPropertyChanged("WdsTemplate", value);
                    }
                });
            }
        }
        public string BuildUrl(eConnectionTarget connectionTarget)
        {
            switch (connectionTarget)
            {
                case eConnectionTarget.File:
                    return string.Format("file://{0}", System.IO.Path.Combine(FileFolder, FileTemplate));
                case eConnectionTarget.WDS:
                    return string.Format("wds://{0}", WdsTemplate);
            }
            return null;
        }
        #endregion

        protected override void OnCanDelete(Common.CancelEventArgs e)
        {
            // Check with project
            if (Project != null)
            {
                // Deletion follows the owning project's answer, passing the quiet flag through; a
                // setup without a project is never blocked here.
                e.Cancel = !Project.CanDelete(e.Quiet);
            }
            else
            {
                e.Cancel = false;
            }
        }

        public override bool CanPaste(Type pasteType)
        {
            // A locked setup rejects every paste, whatever the type.
            return (typeof(IDataElement).IsAssignableFrom(pasteType) || typeof(RecordingEntry).IsAssignableFrom(pasteType)) && !IsLocked;
        }

        public override bool Paste(object pasteChild)
        {
            // Is this a measurement?
            if (pasteChild is IDataElement)
            {
                // A data element is added only when no entry carries the same label name; when one
                // does, the element falls through to the checks below and finally to base.Paste.
                if (RecordingEntries.Find(delegate(IRecordingEntry entry) { return entry.LabelName == (pasteChild as IDataElement).Name; }) == null)
                {
                    // New entries start with an interval of 10.
                    RecordingEntry entry = new RecordingEntry(pasteChild as IDataElement, 10);
                    RecordingEntries.Add(entry);
                    return true;
                }
            }
            // Is this a RecordingEntry, eg. when moving
            if (pasteChild is RecordingEntry)
            {
                // Moved entries are added as they are, without the duplicate-name check used for
                // data elements.
                RecordingEntries.Add(pasteChild as IRecordingEntry);
                return true;
            }
            return base.Paste(pasteChild);
        }

        protected override void OnDelete()
        {
            RecordingSetupFolder folder = (Parent as RecordingSetupFolder);
            // The setup is taken out of its parent folder's item list before the base delete runs.
            if (folder.Items.Contains(this))
            {
                folder.Items.Remove(this);
            }
            base.OnDelete();
        }
    }
}
