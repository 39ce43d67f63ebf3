/*
 * The base class for every node in a document tree. It holds a parent link, finds its document by
 * walking up through parents, and runs a create/destroy lifecycle that builds visualizers and then
 * cascades to child items. Child items come from two places: smart lists registered with
 * RegisterList, and public, writable, serialised properties of item type. Events from the
 * registered lists parent, create, destroy and record each added or removed item. Undo frames are
 * made only while the item resolves to a document and is not loading XML. Clipboard, delete, XML
 * and property-grid support pass through import/export helpers, the document's handlers and
 * TypeDescriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Common.Framework.CommandStack;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;
using Common.Framework.Serialisation;

namespace Common.Framework.Document
{
    /// <summary>
    /// The base of every item in a document. An item knows its parent, and through it its
    /// document; the lists it registers parent their items, create and destroy them with it and
    /// record their additions and removals for undo. Create builds the item's visualizer (the
    /// class marked [Visualizer(typeof(item type))]) and then those of its children.
    /// </summary>
    public abstract class DocumentItem : IDocumentItem, IClipboardCommands, IXmlSerializable, ICloneable, IDisposable, ICustomTypeDescriptor
    {
        #region Data

        /// <summary>
        /// Visualizer types by the item type they show
        /// </summary>
        static Dictionary<Type, List<Type>> mVisualizerTypes;

        /// <summary>
        /// Flags for the item. ReadXml sets the Loading flag for the length of a read, and both
        /// CreateCommandStackFrame overloads return null while it is set.
        /// </summary>
        public DocumentItemState mState;

        IDocumentItem mParent;
        Document mDocument;
        bool mSelected;
        /// <summary>
        /// Each registered list with its mode. The keys supply ListItems, SearchFor and OnDelete,
        /// and OnAddItem and OnRemoveItem test the mode for NoParent.
        /// </summary>
        Dictionary<ISmartList, eSmartListRegisterMode> mLists = new Dictionary<ISmartList, eSmartListRegisterMode>();
        /// <summary>
        /// The last item whose addition OnAddItem refused. List_ItemRemoved ignores one removal of
        /// that exact object and then clears the field.
        /// </summary>
        object mCanceledItem;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ItemPropertyChangedEventArgs> PropertyChanging;
        public event EventHandler DisposeVisualizer;
        public event EventHandler DoSelect;
        public event EventHandler<ParentChangeEventArgs> ParentChanged;
        public event EventHandler<PasteEventArgs> BeforePaste;
        public event EventHandler<Common.CancelEventArgs> BeforeDelete;

        #endregion

        #region State

        [XmlIgnore, Browsable(false)]
        public bool Created { get; private set; }

        [XmlIgnore, Browsable(false)]
        public bool Creating { get; private set; }

        [XmlIgnore, Browsable(false)]
        public bool Destroying { get; private set; }

        [XmlIgnore, Browsable(false)]
        public bool Disposed { get; private set; }

        /// <summary>
        /// The document of the item's top-level section
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public Document Document
        {
            // A document set directly on this item comes first. Otherwise the parent is asked,
            // which recurses up the chain; the result is null when no ancestor has a document set.
            get { return mDocument ?? (mParent == null ? null : mParent.Document); }
            internal set { mDocument = value; }
        }

        /// <summary>
        /// Setting the parent moves the item: it is destroyed when it loses its parent and created
        /// when its new parent is
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public IDocumentItem Parent
        {
            get { return mParent; }
            set
            {
                // Assigning the current parent again does nothing, so neither ParentChanged nor
                // the lifecycle runs.
                if (mParent == value)
                    return;
                IDocumentItem oldParent = mParent;
                // Destroy runs only when the item is detached, and before mParent is cleared, so
                // the teardown happens while the old parent is still reachable. A move from one
                // parent straight to another does not destroy the item.
                if (value == null)
                    Destroy();
                mParent = value;
                OnParentChanged(new ParentChangeEventArgs(oldParent, value));
                // An item attached to a parent that is not yet created stays uncreated until that
                // parent's OnCreate reaches it. Moving a created item from created A to created B
                // keeps its visualizers, because Create returns early when Created is already
                // true.
                if (value != null && value.Created)
                    Create();
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual IDocumentItem VisualParent
        {
            get { return Parent; }
        }

        [XmlIgnore, Browsable(false)]
        public bool Selected
        {
            get { return mSelected; }
            set
            {
                // Setting the value it already has calls OnSelectedChanged no second time.
                if (mSelected == value)
                    return;
                mSelected = value;
                OnSelectedChanged();
            }
        }

        [XmlIgnore, Browsable(false)]
        public virtual bool IsLocked
        {
            // Locking is inherited from any ancestor; an item with no parent is unlocked unless a
            // subclass overrides this.
            get { return mParent != null && mParent.IsLocked; }
        }

        IClipboardCommands IClipboardCommands.Parent
        {
            get { return mParent as IClipboardCommands; }
        }

        /// <summary>
        /// The nearest ancestor of that type, or null
        /// </summary>
        public IDocumentItem GetParent(Type type)
        {
            // The search starts at the parent, so the item itself never matches, even when it is
            // of the requested type.
            for (IDocumentItem item = mParent; item != null; item = item.Parent)
                if (type.IsInstanceOfType(item))
                    return item;
            return null;
        }

        #endregion

        #region Lifecycle

        public void Create()
        {
            // Guards against repeat calls and against re-entry during OnCreate. Created becomes
            // true only if OnCreate finishes; if it throws, Creating is still cleared and no
            // "Created" notification is raised.
            if (Created || Creating)
                return;
            Creating = true;
            try
            {
                OnCreate();
                Created = true;
            }
            finally
            {
                Creating = false;
            }
            // Raised after both flags are settled, so handlers see Created true and Creating
            // false.
            OnPropertyChanged("Created", true);
        }

        /// <summary>
        /// Builds the visualizer, then creates the items of the registered lists and of the
        /// properties
        /// </summary>
        protected virtual void OnCreate()
        {
            foreach (Type visualizerType in VisualizerTypes(GetType()))
                VisualizerAttribute.CreateVisualizer(visualizerType, this);
            // Both sequences are built before any child is created. PropertyItems can also make
            // this item the parent of orphaned property values as it collects them.
            foreach (IDocumentItem item in ListItems().Concat(PropertyItems()))
                item.Create();
        }

        public void Destroy()
        {
            // An item that was never created, or is already being destroyed, is left alone.
            if (!Created || Destroying)
                return;
            Destroying = true;
            try
            {
                OnDestroy();
            }
            finally
            {
                Destroying = false;
                // Unlike Create, Created is cleared even if OnDestroy throws.
                Created = false;
            }
            OnPropertyChanged("Created", false);
        }

        /// <summary>
        /// Destroys the items of the registered lists, then the visualizer
        /// </summary>
        protected virtual void OnDestroy()
        {
            // Children are destroyed before DisposeVisualizer fires, so their teardown runs while
            // this item's visualizer handlers are still attached.
            foreach (IDocumentItem item in ListItems().Concat(PropertyItems()))
                item.Destroy();
            if (DisposeVisualizer != null)
                DisposeVisualizer(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // Dispose runs its work once; later calls return at once. Disposing destroys the item
            // but leaves its parent link and list registrations in place.
            if (Disposed)
                return;
            Destroy();
            Disposed = true;
        }

        /// <summary>
        /// A copy made through the item's XML
        /// </summary>
        public virtual object Clone()
        {
            // The item is exported into a memory buffer, and a new object is read from a second
            // stream over a copy of those bytes. The copy therefore carries only what the exporter
            // writes.
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            Exporter.ToStream(this, stream);
            return Importer.FromStream(null, new System.IO.MemoryStream(stream.ToArray()));
        }

        public virtual void Select()
        {
            // Raises the request alone; the Selected flag is not changed here.
            if (DoSelect != null)
                DoSelect(this, EventArgs.Empty);
        }

        protected virtual void OnSelectedChanged()
        {
        }

        protected virtual void OnParentChanged(ParentChangeEventArgs e)
        {
            if (ParentChanged != null)
                ParentChanged(this, e);
        }

        void IDocumentItem.SearchFor(ISearch results)
        {
            SearchFor(results);
        }

        /// <summary>
        /// Searches the items of the registered lists
        /// </summary>
        protected virtual void SearchFor(ISearch results)
        {
            // Hands the search every registered list; items held only through properties are not
            // passed on here.
            foreach (ISmartList list in mLists.Keys)
                results.SearchFor(list);
        }

        /// <summary>
        /// The type map is built on the first call by scanning all types that carry
        /// VisualizerAttribute, grouped by the item type they name. It is kept for the life of the
        /// process.
        /// </summary>
        static IEnumerable<Type> VisualizerTypes(Type itemType)
        {
            if (mVisualizerTypes == null)
            {
                Dictionary<Type, List<Type>> visualizerTypes = new Dictionary<Type, List<Type>>();
                foreach (TypeHelper.Pair<VisualizerAttribute> pair in TypeHelper.ForEachType<VisualizerAttribute>(false))
                {
                    if (!visualizerTypes.ContainsKey(pair.Attribute.ClassType))
                        visualizerTypes[pair.Attribute.ClassType] = new List<Type>();
                    visualizerTypes[pair.Attribute.ClassType].Add(pair.Type);
                }
                // Published only after it is complete, so a lookup never sees a half-filled map.
                mVisualizerTypes = visualizerTypes;
            }
            // The visualizers of the nearest type that has any
            for (Type type = itemType; type != null; type = type.BaseType)
                if (mVisualizerTypes.ContainsKey(type))
                    return mVisualizerTypes[type];
            // With no match anywhere up to object, no visualizer is built.
            return new Type[0];
        }

        #endregion

        #region Lists

        protected void RegisterList(ISmartList list)
        {
            // The default mode does not include NoParent, so items added to such a list are always
            // reparented to this item.
            RegisterList(list, eSmartListRegisterMode.CommandStack | eSmartListRegisterMode.DocumentCommands);
        }

        protected void RegisterList(ISmartList list, eSmartListRegisterMode mode)
        {
            // Registering the same list again replaces its mode.
            mLists[list] = mode;
            list.ItemAdded += List_ItemAdded;
            list.ItemRemoved += List_ItemRemoved;
        }

        protected void UnregisterList(ISmartList list)
        {
            UnregisterList(list, eSmartListRegisterMode.CommandStack | eSmartListRegisterMode.DocumentCommands);
        }

        protected void UnregisterList(ISmartList list, eSmartListRegisterMode mode)
        {
            mLists.Remove(list);
            list.ItemAdded -= List_ItemAdded;
            list.ItemRemoved -= List_ItemRemoved;
        }

        IEnumerable<IDocumentItem> ListItems()
        {
            // A snapshot is taken with ToArray, so list contents can change during Create or
            // Destroy without breaking the loop. Entries that are not IDocumentItem are skipped.
            return mLists.Keys.SelectMany(list => list.Cast<object>()).OfType<IDocumentItem>().ToArray();
        }

        /// <summary>
        /// The items this item owns through its serialised properties; one without a parent is
        /// given this item as parent
        /// </summary>
        IEnumerable<IDocumentItem> PropertyItems()
        {
            List<IDocumentItem> items = new List<IDocumentItem>();
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Only public instance properties of item type that can be written, take no index,
                // and carry neither XmlIgnore nor XmlReference count as owned.
                if (!typeof(IDocumentItem).IsAssignableFrom(property.PropertyType) || !property.CanWrite || property.GetIndexParameters().Length > 0 ||
                    property.IsDefined(typeof(XmlIgnoreAttribute), true) || property.IsDefined(typeof(XmlReferenceAttribute), true))
                    continue;
                DocumentItem item = property.GetValue(this, null) as DocumentItem;
                // An orphaned value is claimed by this item. A value already parented elsewhere is
                // skipped, so this item neither creates nor destroys it. Only DocumentItem
                // instances are collected.
                if (item != null && item.mParent == null)
                    item.mParent = this;
                if (item != null && item.mParent == this)
                    items.Add(item);
            }
            return items;
        }

        void List_ItemAdded(object sender, SmartListEventArgs e)
        {
            if (!OnAddItem((ISmartList)sender, e))
            {
                // The item is remembered so the removal that undoes this refused addition is not
                // recorded as a change.
                mCanceledItem = e.Item;
                e.Canceled = true;
            }
        }

        void List_ItemRemoved(object sender, SmartListEventArgs e)
        {
            // The removal of an addition that was cancelled is no change
            if (mCanceledItem == e.Item)
            {
                // Cleared so only one removal is skipped; the match is by reference.
                mCanceledItem = null;
                return;
            }
            OnRemoveItem((ISmartList)sender, e);
        }

        /// <summary>
        /// Parents, creates and records an item added to a registered list. Return false to
        /// cancel the addition.
        /// </summary>
        protected virtual bool OnAddItem(ISmartList list, SmartListEventArgs e)
        {
            IDocumentItem item = e.Item as IDocumentItem;
            if (item != null)
            {
                // Items of a NoParent list keep a parent they have already
                if ((mLists[list] & eSmartListRegisterMode.NoParent) == 0 || item.Parent == null)
                    item.Parent = this;
                // When this item is not created yet, the child is created later through OnCreate.
                if (Created)
                    item.Create();
            }
            // The frame is opened and disposed at once, so the list change becomes a single undo
            // step. A null frame, which occurs with no document or while loading, is allowed by
            // using and records nothing.
            using (CreateCommandStackFrame(new CommandListChanged(list, e.Item, e.Index, true))) { }
            return true;
        }

        /// <summary>
        /// Destroys, unparents and records an item removed from a registered list
        /// </summary>
        protected virtual void OnRemoveItem(ISmartList list, SmartListEventArgs e)
        {
            IDocumentItem item = e.Item as IDocumentItem;
            if (item != null)
            {
                // Destroyed in every case. The parent is cleared only for lists without NoParent,
                // and only if it still points here, so an item already moved elsewhere keeps its
                // new parent.
                item.Destroy();
                if ((mLists[list] & eSmartListRegisterMode.NoParent) == 0 && item.Parent == this)
                    item.Parent = null;
            }
            using (CreateCommandStackFrame(new CommandListChanged(list, e.Item, e.Index, false))) { }
        }

        /// <summary>
        /// Undoes the addition or removal of one list item; doing so records the opposite change
        /// </summary>
        sealed class CommandListChanged : UndoCommandBase
        {
            ISmartList mList;
            object mItem;
            int mIndex;
            bool mAdded;

            public CommandListChanged(ISmartList list, object item, int index, bool added)
                : base(null)
            {
                mList = list;
                mItem = item;
                mIndex = index;
                mAdded = added;
            }

            public override void Execute(bool bLastExecute)
            {
                // Reverses the recorded change through the list itself, so the list's events fire
                // again.
                if (mAdded)
                    mList.Remove(mItem);
                else
                    mList.Insert(Math.Min(mIndex, mList.Count), mItem);
                base.Execute(bLastExecute);
            }
        }

        #endregion

        #region Undo and notification

        /// <summary>
        /// A frame that records the old value of a property for undo; null while the item is
        /// loading or not in a document, or while the stack is disabled
        /// </summary>
        protected CommandFrame CreateCommandStackFrame(string propertyName, object oldValue, string description = null)
        {
            // The document is resolved once. While the Loading flag is set, no frame is made, so
            // values assigned during an XML read are not undoable.
            Document document = Document;
            if (document == null || (mState & DocumentItemState.Loading) != 0)
                return null;
            return document.CommandStack.CreateFrame(true, this, propertyName, oldValue, description);
        }

        CommandFrame CreateCommandStackFrame(IUndoCommand command)
        {
            Document document = Document;
            if (document == null || (mState & DocumentItemState.Loading) != 0)
                return null;
            return document.CommandStack.CreateFrame(command);
        }

        protected virtual void OnPropertyChanged(string name, object value)
        {
            OnPropertyChanged(new ItemPropertyChangedEventArgs(this, name, value));
        }

        protected void OnPropertyChanged(ItemPropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        /// <summary>
        /// Tells the PropertyChanging handlers; true lets the change go on
        /// </summary>
        protected bool OnPropertyChanging(string name, object value)
        {
            if (PropertyChanging != null)
                PropertyChanging(this, new ItemPropertyChangedEventArgs(this, name, value));
            return true;
        }

        #endregion

        #region Clipboard

        /// <summary>
        /// Exportable items can be copied
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public virtual bool CanCopy
        {
            get { return ImportExportHelper.CanExport(this); }
        }

        /// <summary>
        /// True when a property marked [ImportFromFile] takes that type
        /// </summary>
        public virtual bool CanPaste(Type pasteType)
        {
            // Pasting is possible only if at least one import property accepts the pasted type.
            return ImportExportHelper.GetImportProperties(GetType(), pasteType).Length > 0;
        }

        public virtual bool Paste(object pasteChild)
        {
            return ImportExportHelper.InsertImportedObject(this, pasteChild);
        }

        public void Copy(ClipboardData data)
        {
            // An item that cannot be exported adds nothing, and no error is raised.
            if (CanCopy)
                data.Add(this);
        }

        public void OnBeforePaste(PasteEventArgs eventArgs)
        {
            if (BeforePaste != null)
                BeforePaste(this, eventArgs);
        }

        /// <summary>
        /// Asks the item, then the document's handlers, whether it may be deleted
        /// </summary>
        public bool CanDelete(bool quietDelete)
        {
            Common.CancelEventArgs e = new Common.CancelEventArgs(this, quietDelete);
            OnCanDelete(e);
            // The item's own veto is checked first; the document is asked only if the item did not
            // cancel. With no document, the item's answer stands alone.
            return !e.Cancel && (Document == null || Document.OnCanDelete(e));
        }

        protected virtual void OnCanDelete(Common.CancelEventArgs e)
        {
        }

        public void Delete()
        {
            if (!CanDelete(false))
                return;
            // A fresh event args object is used, so a cancel set while CanDelete ran does not
            // carry into this step. BeforeDelete handlers run before the document's handlers, and
            // OnDelete runs only if neither cancels.
            Common.CancelEventArgs e = new Common.CancelEventArgs(this, false);
            if (BeforeDelete != null)
                BeforeDelete(this, e);
            if (e.Cancel || (Document != null && !Document.OnBeforeDelete(e)))
                return;
            OnDelete();
        }

        /// <summary>
        /// Removes the item from its parent's registered lists
        /// </summary>
        protected virtual void OnDelete()
        {
            // The removal goes through the parent's list events, so OnRemoveItem destroys the
            // item, unparents it and records the undo step. The keys are copied first in case the
            // parent's list set changes during removal. An item held only through a property is
            // not removed.
            DocumentItem parent = mParent as DocumentItem;
            if (parent != null)
                foreach (ISmartList list in parent.mLists.Keys.ToArray())
                    if (list.Contains(this))
                        list.Remove(this);
        }

        #endregion

        #region XML

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Set for the whole read and cleared in finally, so a failed read leaves no Loading
            // flag behind.
            mState |= DocumentItemState.Loading;
            try
            {
                OnXmlRead(reader);
            }
            finally
            {
                mState &= ~DocumentItemState.Loading;
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            AppXmlWriter.WriteXml(writer, this);
        }

        protected virtual void OnXmlRead(XmlReader reader)
        {
            AppXmlReader.ReadXml(reader, this);
        }

        /// <summary>
        /// The reader hands each item the object it is read into
        /// </summary>
        protected void SetParent(object parent)
        {
            // The field is set directly, bypassing the Parent setter, so no Destroy, Create or
            // ParentChanged happens while reading. A parent that is not an IDocumentItem is
            // ignored.
            if (parent is IDocumentItem)
                mParent = (IDocumentItem)parent;
        }

        #endregion

        #region ICustomTypeDescriptor

        /// <summary>
        /// The properties the filter lets through, with the localised names of the item's
        /// [LocalizedObject] table
        /// </summary>
        protected virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Passing true skips this object's own ICustomTypeDescriptor, so the call does not
            // recurse back into this method.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);
            LocalizedObjectAttribute localized = (LocalizedObjectAttribute)Attribute.GetCustomAttribute(GetType(), typeof(LocalizedObjectAttribute), true);
            if (localized != null)
            {
                PropertyDescriptorCollection localizedProperties = localized.GetProperties();
                // Each descriptor is swapped for the localised one of the same name when the table
                // has it. For example, a property missing from the table keeps its default
                // descriptor.
                properties = new PropertyDescriptorCollection(properties.Cast<PropertyDescriptor>()
                    .Select(p => localizedProperties.Find(p.Name, false) ?? p).ToArray());
            }
            // The filter sees the descriptors after localisation, so subclasses work with the
            // localised descriptors.
            return FilterProperties(properties);
        }

        protected virtual PropertyDescriptorCollection FilterProperties(PropertyDescriptorCollection properties)
        {
            return properties;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return GetProperties(attributes);
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // A null attribute array applies no attribute filter.
            return GetProperties(null);
        }

        /// <summary>
        /// Each of these returns the default TypeDescriptor answer, passing true so that none of
        /// them comes back through this interface.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        /// <summary>
        /// Property values are read from and written to this item itself.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        #endregion
    }
}
