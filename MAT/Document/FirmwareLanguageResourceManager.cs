/*
 * Serves localized strings for one firmware from XML resource files kept inside that firmware's
 * archive, one file per UI language. Every GetString, GetObject and SetString first compares the
 * cached culture with the current UI language. On a change it calls Load, which saves pending
 * edits through Save and then reads the archive entry for the new language. Changes made by
 * SetString stay in memory until Save runs, either from a culture switch or from Dispose. Save
 * then writes the whole collection back into the archive and empties the cache so the next access
 * reloads.
 */
using System;
using System.Collections.Generic;
using Common.Framework.Localisation;
using Common.Framework.ImportExport;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Globalization;

namespace MAT.Document
{
    [ExportToFile(typeof(FirmwareLanguageResourceManager), "LanguageFile", FileExtension)]
    public class FirmwareLanguageResourceManager : IResourceManager
    {
        public const string FileExtension = ".matlan";

        private string mAlias;
        public string Alias
        {
            get { return mAlias; }
        }

        private FirmwareInformation mFirmwareInformation;
        public FirmwareInformation FirmwareInformation { get { return mFirmwareInformation; } }

        /// <summary>
        /// Two-letter language name of the entries currently held, empty for the invariant culture,
        /// and null when nothing is loaded, so the next Get or Set call compares unequal and
        /// triggers Load.
        /// </summary>
        private string mCulture;
        private bool mModified;

        /// <summary>
        /// Keyed by Entry.Key, so the indexer throws KeyNotFoundException for unknown names and
        /// adding a second entry with an existing key throws.
        /// </summary>
        public class Entries : KeyedCollection<string, Entry>
        {
            protected override string GetKeyForItem(Entry item)
            {
                return item.Key;
            }
        }

        public class Entry
        {
            private string mKey;
            private string mValue;

            public Entry()
            {
            }
            public Entry(string key, string value)
            {
                Key = key;
                Value = value;
            }

            [XmlAttribute]
            public string Key
            {
                get { return mKey; }
                set
                {
                    if (mKey != value)
                    {
                        mKey = value;
                    }
                }
            }
            [XmlText]
            public string Value
            {
                get { return mValue; }
                set
                {
                    if (mValue != value)
                    {
                        mValue = value;
                    }
                }
            }
        }

        private Entries mResourceContainer = new Entries();

        public FirmwareLanguageResourceManager(FirmwareInformation firmwareInformation)
        {
            mFirmwareInformation = firmwareInformation;
            // Backslash-separated device class and firmware name with dots turned into
            // underscores; for an archive Repo\Engine\FW1.2.mata2l this gives Engine\FW1_2.
            mAlias = string.Format(@"{0}\{1}", mFirmwareInformation.DeviceClass, mFirmwareInformation.Name).Replace('.', '_');
        }
        #region IResourceManager Members
        public void Dispose()
        {
            Save();
        }
        #endregion

        public void Save()
        {
            // Save only if modified
            if (!mModified)
                return;
            MemoryStream stream = new MemoryStream();
            SaveToStream(stream);
            // Entry name is Resources.<culture>.matlan, or Resources.matlan when the culture is
            // empty, matching the name Load opens.
            mFirmwareInformation.AddStream(string.Format("Resources{0}{1}{2}", mCulture == "" ? "" : ".", mCulture, FileExtension), stream);
            stream.Dispose();
            // Clearing the entries and resetting mCulture to null forces the next Get or Set call
            // to reload from the archive, which now holds the saved data.
            mResourceContainer.Clear();
            mModified = false;
            mCulture = null;
        }

        private string CurrentCultureName
        {
            // The invariant culture has an empty Name and maps to an empty string; any other
            // culture reduces to its two-letter language, so de-DE and de-AT share the entries of
            // de.
            get { return string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? string.Empty : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        /**<summary>Ensure language specific overlay</summary>*/
        private void Load()
        {
            // Save any prior changes?
            Save();
            // Save above has already written edits of the previous culture before the container is
            // cleared; when the archive has no entry for the new culture the container stays empty
            // and every lookup returns an empty string.
            mResourceContainer.Clear();
            mCulture = CurrentCultureName;
            Stream stream = mFirmwareInformation.OpenStream(string.Format("Resources{0}{1}{2}", mCulture == "" ? "" : ".", mCulture, FileExtension));
            if (stream != null)
            {
                LoadFromStream(stream);
                stream.Dispose();
            }
        }

        /// <summary>
        /// Load xml serialized resource stream.
        /// </summary>
        /// <param name="inStream">Input stream</param>
        protected void LoadFromStream(Stream inStream)
        {
            XmlSerializer serializer = new XmlSerializer(mResourceContainer.GetType());
            mResourceContainer.Clear();
            // DTD processing is ignored and no resolver is set, so external references in the file
            // are not fetched while deserializing.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(inStream, settings))
            {
                // Deserializing creates a new Entries instance that replaces the cleared one
                // instead of filling it.
                mResourceContainer = (Entries)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Save xml serialized resource stream.
        /// </summary>
        /// <param name="outStream">Output stream</param>
        protected void SaveToStream(Stream outStream)
        {
            XmlSerializer serializer = new XmlSerializer(mResourceContainer.GetType());
            serializer.Serialize(outStream, mResourceContainer);
        }

        protected void SaveToFile(string fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            SaveToStream(fileStream);
            fileStream.Close();
        }

        #region IResourceManager Members

        public string GetString(string resourceName)
        {
            // compare cultures
            if (mCulture != CurrentCultureName)
            {
                Load();
            }
            try
            {
                // Missing keys throw from the KeyedCollection indexer and are caught below, so an
                // unknown name yields an empty string rather than an exception.
                return mResourceContainer[resourceName].Value;
            }
            catch (KeyNotFoundException)
            {
            }
            return string.Empty;
        }

        public object GetObject(string resourceName)
        {
            // compare cultures
            if (mCulture != CurrentCultureName)
            {
                Load();
            }
            return null;
        }

        public void SetString(string key, string value)
        {
            // compare cultures
            if (mCulture != CurrentCultureName)
            {
                Load();
            }
            try
            {
                Entry entry = mResourceContainer[key];
                // Only a changed value marks the manager as modified, so repeated writes of the
                // same text cause no archive update on Save.
                if (entry.Value != value)
                {
                    entry.Value = value;
                    mModified = true;
                }
            }
            catch (KeyNotFoundException)
            {
                // Not in list, add it
                mResourceContainer.Add(new Entry(key, value));
                mModified = true;
            }
        }
        #endregion
    }
}
