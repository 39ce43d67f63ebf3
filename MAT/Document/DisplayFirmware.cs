/*
 * Firmware variant that owns a list of displays and keeps display-specific A2L characteristics
 * separate from ordinary data setup. When the A2LFile property changes, it clears the cached
 * display block and looks up each display label name in the new file. Any characteristics it finds
 * are detached from the module tree into a private list, and the same names are stripped from
 * every full data setup. Callers read those characteristics back through GetDisplayA2LLabel and
 * DisplayA2LLabels. Displays also take part in search and paste.
 */
using System.Xml.Serialization;
using System;
using Common.A2L;
using System.Collections.Generic;
using Common;

namespace MAT.Document
{
    public class DisplayFirmware : Firmware
    {
        public DisplayFirmware()
        {
            // Dispose unregisters the list under the same mode, and its Disposed check prevents
            // unregistering twice.
            RegisterList(mDisplays, Common.Framework.Document.eSmartListRegisterMode.TrackModifications);
        }
        protected override void Dispose(bool bDisposing)
        {
            if (!Disposed)
                UnregisterList(mDisplays, Common.Framework.Document.eSmartListRegisterMode.TrackModifications);
            base.Dispose(bDisposing);
        }

        protected override void OnPropertyChanged(string name, object value)
        {
            switch (name)
            {
                case "A2LFile":
                    // The cache is cleared first so IfDataDisplay resolves against the new file
                    // during the removal that follows.
                    mIfDataDisplay = null;
                    RemoveDisplayLabelsFromA2LFile(value as A2LFile);
                    break;
            }
            base.OnPropertyChanged(name, value);
        }

        A2LMegaModuleIfDataDisplay mIfDataDisplay;
        List<A2LCharacteristic> mDisplayA2LLabels = new List<A2LCharacteristic>();

        protected override void SearchFor(Common.Framework.Document.ISearch results)
        {
            base.SearchFor(results);
            results.SearchFor(mDisplays);
        }

        [XmlIgnore]
        internal override string[] InternalDataSetupLabels
        {
            get
            {
                // Without a display block the base labels are returned. Otherwise these ten
                // display label names replace the base labels instead of being appended to them.
                if (IfDataDisplay == null)
                    return base.InternalDataSetupLabels;
                string[] labels = new string[]
                {
                        IfDataDisplay.LabelVersionInfo,                        
                        IfDataDisplay.LabelDaqTab,
                        IfDataDisplay.LabelGduTab,
                        IfDataDisplay.LabelDaqQuantisation,
                        IfDataDisplay.LabelGduQuantisation,
                        IfDataDisplay.LabelPageJumpTable,
                        IfDataDisplay.LabelMessageJumpTable,
                        IfDataDisplay.LabelPages,
                        IfDataDisplay.LabelMessages,
                        IfDataDisplay.LabelElements,
                };
                return labels;
            }
        }

        void RemoveDisplayLabelsFromA2LFile(A2LFile a2LFile)
        {
            if (IfDataDisplay == null)
                return;
            string[] labels = InternalDataSetupLabels;

            // Characteristics taken from a previous file are dropped; only those found in the new
            // file are kept.
            mDisplayA2LLabels.Clear();
            mDisplayA2LLabels.Capacity = labels.Length;

            foreach (string labelName in labels)
            {
                A2LCharacteristic a2lLabel = a2LFile.Project.Module.Find<A2LCharacteristic>(o => { return o.Name == labelName; });
                if (a2lLabel != null)
                {
                    mDisplayA2LLabels.Add(a2lLabel);
                    a2lLabel.Parent.Children.Remove(a2lLabel);
                }
                // Runs for every label name even when no characteristic was found. Any default
                // setup that held the item also logs an information entry asking for an update.
                foreach(FullDataSetup setup in FullSetups)
                {
                    IDataSetupItem item = setup.Find(labelName);
                    if (item != null)
                    {
                        setup.Items.Remove(item);
                        if (setup.IsDefault)
                            LogEntry.Create(LogEntry.eLogKind.Information, 0, "Default Data Setup", string.Format("'{0}' of '{1}' / '{2}' contains a display label: '{3}' ! - Please update the default data setup.", setup.Name, DeviceClassName, Name, labelName));
                    }
                }
            }
        }

        [XmlIgnore]
        internal A2LMegaModuleIfDataDisplay IfDataDisplay
        {
            get
            {
                // Resolved lazily and cached. A NullReferenceException during the lookup, for
                // example with no module, leaves the cache null, so the next access tries again.
                if ((mIfDataDisplay == null) && (A2LFile.Project != null))
                {
                    try { mIfDataDisplay = A2LFile.Project.Module.Find<A2LMegaModuleIfDataDisplay>(); }
                    catch (NullReferenceException) { }
                }
                return mIfDataDisplay;
            }
        }

        internal A2LCharacteristic GetDisplayA2LLabel(string name)
        {
            // Returns null when no characteristic of that name was taken from the current file.
            return mDisplayA2LLabels.Find(o => o.Name == name);
        }

        internal IEnumerable<A2LCharacteristic> DisplayA2LLabels
        { get { return mDisplayA2LLabels; } }

        SmartList<Display> mDisplays = new SmartList<Display>();
        [XmlArray]
        [Common.Framework.ImportExport.ImportFromFile(typeof(MAT.Document.Display))]
        public SmartList<Display> Displays
        {
            get { return mDisplays; }
        }

        public override bool CanPaste(Type pasteType)
        {
            // Accepts Display and any subclass of it; Paste then appends the object to Displays.
            if (typeof(MAT.Document.Display).IsAssignableFrom(pasteType))
                return true;
            return base.CanPaste(pasteType);
        }

        public override bool Paste(object pasteObject)
        {
            if (pasteObject is MAT.Document.Display)
            {
                Displays.Add(pasteObject as MAT.Document.Display);
                return true;
            }
            return base.Paste(pasteObject);
        }
    }
}
