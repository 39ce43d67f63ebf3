/*
 * Represents a named folder in a document tree that holds recording setups and nested subfolders
 * in two SmartLists. Both lists are registered with the DocumentItem base. Their add, remove and
 * property-change notifications are re-raised through this folder's own four events, so a listener
 * can watch one folder instead of each list. Deleting a folder empties its setup list, detaches it
 * from a parent folder and then unhooks the list handlers. Paste accepts only recording setups,
 * and EnumRecordingSetups flattens the whole subtree into one list.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Framework.Document;
using System.ComponentModel;
using System.Xml.Serialization;
using MAT;
using Common.Framework.ImportExport;

namespace MAT.Document
{
    public class RecordingSetupFolder : DocumentItem
    {
        #region Fields

        #endregion

        #region events

        public event EventHandler<SmartListEventArgs> FolderListChanged;
        public event EventHandler<SmartListEventArgs> ItemListChanged;
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;
        public event EventHandler<ItemPropertyChangedEventArgs> FolderPropertyChanged;
        #endregion



        #region members
        private SmartList<RecordingSetupFolder> mFolders = new SmartList<RecordingSetupFolder>();
        private SmartList<RecordingSetup> mItems = new SmartList<RecordingSetup>();
        #endregion

        #region cTor

        /// <summary>
        /// Leaves Text null. The Text setter rejects empty names, so a folder that is named later
        /// must get a non-empty string.
        /// </summary>
        public RecordingSetupFolder()
        {
            RegisterEvents();
        }

        public RecordingSetupFolder(string text)
        {
            Text = text;
            RegisterEvents();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Folders cannot be copied, though recording setups can still be pasted into them through
        /// CanPaste and Paste.
        /// </summary>
        public override bool CanCopy
        {
            get
            {
                return false;
            }
        }

        protected override void OnDelete()
        {
            base.OnDelete();
            // ToArray takes a snapshot, so removing from Items does not change the collection
            // being enumerated. Each removal still raises ItemListChanged, because the handlers
            // stay attached until UnregisterEvents runs last.
            foreach (var recordingSetup in Items.ToArray())
                Items.Remove(recordingSetup);
            // Only a RecordingSetupFolder parent is detached from. Subfolders in this folder's own
            // Folders list are left in place.
            if (Parent is RecordingSetupFolder && (Parent as RecordingSetupFolder).Folders.Contains(this))
            {
                (Parent as RecordingSetupFolder).Folders.Remove(this);
            }
            UnregisterEvents();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Called from both constructors. UnregisterEvents detaches the same set of handlers during
        /// deletion.
        /// </summary>
        private void RegisterEvents()
        {
            base.RegisterList(mFolders);
            base.RegisterList(mItems);
            mFolders.ItemAdded += Folders_ItemChanged;
            mFolders.ItemRemoved += Folders_ItemChanged;

            mFolders.ItemPropertyChanged += Folders_ItemPropertyChanged;
            mItems.ItemAdded += Items_ItemChanged;
            mItems.ItemRemoved += Items_ItemChanged;

            mItems.ItemPropertyChanged += Items_ItemPropertyChanged;
        }

        /// <summary>
        /// Each forwarding handler re-raises the list event with the list's sender and arguments
        /// unchanged. It does nothing when no one has subscribed.
        /// </summary>
        void Folders_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            if (FolderPropertyChanged != null)
            {
                FolderPropertyChanged(sender, e);
            }
        }

        void Items_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
             if (ItemPropertyChanged != null)
             {
                 ItemPropertyChanged(sender, e);
             }
        }

        void Items_ItemChanged(object sender, SmartListEventArgs e)
        {
            if (ItemListChanged != null)
            {
                ItemListChanged(sender, e);
            }
        }

        void Folders_ItemChanged(object sender, SmartListEventArgs e)
        {
            if (FolderListChanged != null)
            {
                FolderListChanged(sender, e);
            }
        }

        private void UnregisterEvents()
        {
            mFolders.ItemAdded -= Folders_ItemChanged;
            mFolders.ItemRemoved -= Folders_ItemChanged;

            mFolders.ItemPropertyChanged -= Folders_ItemPropertyChanged;
            mItems.ItemAdded -= Items_ItemChanged;
            mItems.ItemRemoved -= Items_ItemChanged;

            mItems.ItemPropertyChanged -= Items_ItemPropertyChanged;

          
            base.UnregisterList(mFolders);
            base.UnregisterList(mItems);
        }
        #endregion

        #region Properties


        private string mText = null;
        
        [XmlAttribute]
        [Category("Allgemein")]
        [Common.RuntimeProperty()]

        public string Text
        {
            get { return mText; }
            set
            {
                // Null and empty names both throw ArgumentNullException, so once a folder has a
                // name it can never be cleared.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException();
                }
                // Change notification fires only on a real change, so assigning the same name
                // twice raises nothing.
                if (mText != value)
                {
                    mText = value;
                   OnPropertyChanged("Text", value);
                }
            }
        }

        public SmartList<RecordingSetupFolder> Folders
        {
            get { return mFolders; }
        }

        [ImportFromFile(typeof(RecordingSetup))]
        public SmartList<RecordingSetup> Items
        {
            get { return mItems; }

        }

        #endregion

        /// <summary>
        /// Appends rather than clears. This folder's own setups come first, then each subfolder's
        /// in depth-first order. For a folder holding A and B with one subfolder holding C, an
        /// empty list ends up as A, B, C.
        /// </summary>
        public void EnumRecordingSetups(List<RecordingSetup> recordingSetups)
        {
            recordingSetups.AddRange(Items);
            foreach (RecordingSetupFolder folder in Folders)
            {
                folder.EnumRecordingSetups(recordingSetups);
            }
        }

        public override bool CanPaste(Type pasteType)
        {
            // IsAssignableFrom also admits types derived from RecordingSetup.
            if (typeof(RecordingSetup).IsAssignableFrom(pasteType))
            {
                return true;
            }
            return false;
        }

        public override bool Paste(object pasteChild)
        {
            if (pasteChild is RecordingSetup)
            {
                RecordingSetup recSetup = pasteChild as RecordingSetup;
                // A setup already in Items is refused and Paste returns false, so pasting the same
                // instance twice leaves one entry. Any other object type also returns false.
                if ((recSetup != null) && (!Items.Contains(recSetup)))
                {
                    Items.Add(recSetup);
                    return true;
                }
            }
            return false;
        }


    }
}
