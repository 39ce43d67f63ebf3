/*
 * Shows the elements of an IDataElements collection in an owner-drawn two-column list (name,
 * description) and narrows it to rows whose name or description contains the filter text. Every
 * element gets one ListViewItem, kept in mAllDataElements even while hidden; a background thread
 * compares each item with the filter and queues items to add or remove, and UpdateFilteredListView
 * applies the queues on the UI thread through the SynchronizationContext captured at start. Any
 * code that changes mAllDataElements, mFilter or the list calls StopFilter first and StartFilter
 * after. Rows can be dragged out as an "IDataElement[]" and user-defined labels can be added or
 * removed through the firmware's UserDefinedLabels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using Common;
using Common.Controls;

using MAT.Document;

using MAT.Data;

namespace MAT.GuiLayer
{
    public partial class DataElementList : DockableUserControl
    {
        /// <summary>
        /// Static cache from element type to image-list key, shared by all instances; a null value
        /// records a type with no image found.
        /// </summary>
        private static Dictionary<Type, string> mImageKeys = new Dictionary<Type, string>();

        public static readonly Guid GUID = new Guid("082ca124-9406-4d53-83bd-23116d61b294");


        private SelectionColors mColors = null;
        /// <summary>
        /// Holds an item for every element, whether or not the filter shows it; an item is shown
        /// exactly when its ListView is not null.
        /// </summary>
        private Dictionary<IDataElement, ListViewItem> mAllDataElements = new Dictionary<IDataElement, ListViewItem>();
        private IDataElements mDataElements = null;
        private MAT.Document.Firmware mFirmware = null;

        /// <summary>
        /// Read by the filter thread, so it is only changed between StopFilter and StartFilter.
        /// </summary>
        private string mFilter = string.Empty;
        private Thread mFilterThread = null;
        /// <summary>
        /// Polled by FilterFunc between items; setting it makes the current run leave its loops
        /// early.
        /// </summary>
        private bool mTerminateFilterThread = false;

        /// <summary>
        /// Square of the system drag size around the left-button press point; Rectangle.Empty means
        /// no drag is pending.
        /// </summary>
        private Rectangle mStartDragZone = Rectangle.Empty;
        /// <summary>
        /// Data object of the running drag, read by mListView_GiveFeedback.
        /// </summary>
        private DataObject dataObject;
        /// <summary>
        /// True while a mouse button was down at the last hover update, so the hovered row draws
        /// pressed.
        /// </summary>
        bool mMouseDown = false;

        /// <summary>
        /// Both queues are filled by the filter thread and drained on the UI thread; each is locked
        /// on itself.
        /// </summary>
        private Queue<ListViewItem> mItemsToAdd = new Queue<ListViewItem>();
        private Queue<ListViewItem> mItemsToRemove = new Queue<ListViewItem>();

        /// <summary>
        /// Row under the mouse, or -1 for none.
        /// </summary>
        int mMouseOverIndex = -1;

	    /// <summary>
	    /// Filled with the user-defined labels behind the selected rows and handed to the main view
	    /// when the control gets focus.
	    /// </summary>
	    private SmartList<object> mSelectionContainer = new SmartList<object>();

	    public DataElementList()
        {
            InitializeComponent();
            InitializeComponent2();
        }

	    /// <summary>
	    /// Follows the plug-in's current data elements from then on; the parameterless constructor
	    /// leaves DataElements to be set by the caller.
	    /// </summary>
	    public DataElementList(MainWindowPlugin plugIn)
	    {
	        InitializeComponent();
	        InitializeComponent2();
	        plugIn.PropertyChanged += new PropertyChangedEventHandler(MainWindowPlugIn_PropertyChanged);
	    }

	    private void InitializeComponent2()
        {
            // Mono sizes a text box of a tool bar to no width
            mFilterText.TextBox.MinimumSize = new Size(150, 0);
            // Mouse-over drawing is on from the start; the mouse handlers check MouseOverEffect
            // before tracking the hovered row.
            mColors = new SelectionColors(this, SelectionColors.eEffects.GradientEffect |  SelectionColors.eEffects.MouseOverEffect);

            // Same value the designer code sets and that the static GUID field exposes.
            this.Guid = GUID;

            this.colName.Name = "colName";
            colDescription.Name = "colDescription";

            // The cache is static but the image list belongs to this instance, so keys cached by
            // an earlier control are dropped and the two interface images are registered again in
            // this list. GetImageKeyFor's last fallback matches element types against these
            // interface keys.
            if (!DesignMode)
            {
                mImageKeys.Clear();
                mImageKeys.Add(typeof(IDataChannel), typeof(IDataChannel).FullName);
                mSmallImageList.Images.Add(typeof(IDataChannel).FullName, global::App.Properties.Resources.IDataChannel);

                mImageKeys.Add(typeof(IDataElement), typeof(IDataElement).FullName);
                mSmallImageList.Images.Add(typeof(IDataElement).FullName, global::App.Properties.Resources.IDataElement);
            }
            // The add and remove label buttons show only when MATProject.Megaline is true.
            AddLabelButton.Visible = MATProject.Megaline;
            RemoveLabelButton.Visible = MATProject.Megaline;
        }

        public IDataElements DataElements
        {
            get 
            {
                return mDataElements;
            }
            set
            {
                // Setting the same collection again does nothing and avoids a full rebuild of the
                // list.
                if (mDataElements == value)
                {
                    return;
                }
                // Handlers on the old collection and the old firmware's labels are removed before
                // switching, so the old sources no longer call into this control.
                if (mDataElements != null)
                {
                    mDataElements.ItemAdded -= new EventHandler<SmartListEventArgs>(DataElementList_Changed);
                    mDataElements.ItemRemoved -= new EventHandler<SmartListEventArgs>(DataElementList_Changed);
                }
                if (mFirmware != null)
                {
                    mFirmware.UserDefinedLabels.ItemPropertyChanged -= new EventHandler<ItemPropertyChangedEventArgs>(UserDefinedLabels_ItemPropertyChanged);
                }
                mDataElements = value;
                mFirmware = null;
                if (mDataElements != null)
                {
                    // When Firmware is not a MAT.Document.Firmware this stays null, and the label
                    // add, remove and selection handlers then do nothing or return early.
                    mFirmware = mDataElements.Firmware as MAT.Document.Firmware;
                    mDataElements.ItemAdded += new EventHandler<SmartListEventArgs>(DataElementList_Changed);
                    mDataElements.ItemRemoved += new EventHandler<SmartListEventArgs>(DataElementList_Changed);
                }
                if (mFirmware != null)
                {
                    mFirmware.UserDefinedLabels.ItemPropertyChanged += new EventHandler<ItemPropertyChangedEventArgs>(UserDefinedLabels_ItemPropertyChanged);
                }

                OnDataElementsChanged();
            }
        }

        void MainWindowPlugIn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentDataElements":
                    // Reads the new value from MATPlugin.PlugIn rather than from the sender.
                    DataElements = MATPlugin.PlugIn.CurrentDataElements;
                    break;
            }
        }

        void DataElementList_Changed(object sender, SmartListEventArgs e)
        {
            IDataElement dataElement = e.Item as IDataElement;

            // The filter thread enumerates mAllDataElements, and a Dictionary changed during
            // enumeration throws, so the run is stopped before the add or remove below.
            StopFilter();
            switch (e.Action)
            {
                case SmartListAction.Add:
                {
                    // Two empty texts create the sub-item that InitListViewItem writes the
                    // description into.
                    string[] names = new string[] { string.Empty, string.Empty };

                    ListViewItem item = new ListViewItem(names);
                    InitListViewItem(item, dataElement);
                    // A visible new item goes straight into the list; the restarted filter run
                    // then skips it because its ListView is already set.
                    if (IsDataElementVisible(dataElement))
                    {
                        mListView.Items.Add(item);
                    }

                    break;
                }

                case SmartListAction.Remove:
                {
                    ListViewItem item;
                    // The item is removed from both the list and the map, so the restarted run
                    // never sees it.
                    if (mAllDataElements.TryGetValue(dataElement, out item))
                    {
                        mListView.Items.Remove(item);
                        mAllDataElements.Remove(dataElement);
                    }

                    break;
                }
            }
            // the stopped filter run goes on
            StartFilter();
        }

        /// <summary>
        /// The effects that should be applied to this control.
        /// </summary>
        public SelectionColors.eEffects Effects
        {
            get
            {
                return mColors.Effects;
            }
            set
            {
                mColors.Effects = value;
            }
        }

        /// <summary>
        /// Get the image key string for the specified type.
        /// </summary>
        /// <param name="elementType">The type of the object for which the image key is needed.</param>
        private string GetImageKeyFor(Type elementType)
        {
            // Lookup order: the cache, then the type and its base classes (image list key or an
            // embedded "SmallImages" resource named after the type), then any registered key whose
            // type is assignable from the element type.
            string imageKey;

            //Attempt to get the existing key from the dictionary we built earlier. (A lot faster IMO)
            if (mImageKeys.TryGetValue(elementType, out imageKey))
                return imageKey;

            Type type = elementType;

            //Building imagelist any items were added to the dictionary with our key.
            while (imageKey == null && type != null)
            {
                if (mSmallImageList.Images.ContainsKey(type.FullName))
                {
                    imageKey = type.FullName;
                }
                else
                {
                    Image img = null;

                    foreach (string name in type.Assembly.GetManifestResourceNames())
                    {
                        if (name.EndsWith("SmallImages.resources"))
                        {
                            // Drops the ".resources" extension to get the resource base name, e.g.
                            // "X.SmallImages.resources" becomes "X.SmallImages".
                            string resourceName = name.Substring(0, name.LastIndexOf('.'));
                            ResourceManager manager = new ResourceManager(resourceName, type.Assembly);

                            try
                            {
                                // A missing or unreadable entry is treated like no image, and the
                                // next resource or base type is tried.
                                img = manager.GetObject(type.Name) as Image;
                            }
                            catch
                            {
                            }
                            if (img != null)
                            {
                                mSmallImageList.Images.Add(type.FullName, img);
                                imageKey = type.FullName;
                                break;
                            }
                        }
                    }
                }
                type = type.BaseType;
            }

            // Keys are tried in image-list order and the first type that the element type can be
            // assigned to wins.
            Type storedType;
            //Search for an item with this type was added using our key.
            if (imageKey == null)
            {
                //Now search our assemblies for the key
                foreach (string key in mSmallImageList.Images.Keys)
                {
                    //Look for something that matches names.
                    storedType = Type.GetType(key);
                    //Look for using keys
                    if (storedType == null)
                    {
                        foreach (KeyValuePair<Type, string> kvp in mImageKeys)
                            if (kvp.Value == key)
                            {
                                storedType = kvp.Key;
                                break;
                            }
                    }
                    //NOW search assemblies
                    if (storedType == null) // last ditch attempt.
                    {
                        foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            storedType = asm.GetType(key);
                            if (storedType != null)
                                break;
                        }
                    }

                    // Example: a class implementing IDataChannel, with no image of its own,
                    // reaches the IDataChannel key through the cache's reverse lookup and gets
                    // that image.
                    if (storedType != null && storedType.IsAssignableFrom(elementType))
                    {
                        imageKey = storedType.FullName;
                        break;
                    }
                }
            }
            // A type whose own FullName became the key is not cached, since the image list check
            // in the walk finds it again; all other results, null included, are cached.
            if (imageKey != elementType.FullName)
                mImageKeys.Add(elementType, imageKey);
            return imageKey;
        }

        private void StartFilter()
        {
            // A new thread is created for every run; the caller must have stopped the previous
            // one.
            mFilterThread = new Thread(new ParameterizedThreadStart(FilterFunc));

            mTerminateFilterThread = false;
            // Captured on the calling UI thread so the worker can post list updates back to it.
            mFilterThread.Start(SynchronizationContext.Current);
        }

        private void StopFilter()
        {
            if (mFilterThread != null)
            {
                mTerminateFilterThread = true;
                // Blocks until the worker has left its loops, which keeps later changes to the map
                // and filter off the running thread.
                mFilterThread.Join();
                mFilterThread = null;
            }

            // Items left from the stopped run are discarded; an update already posted then finds
            // empty queues.
            mItemsToAdd.Clear();
            mItemsToRemove.Clear();
        }

        private bool IsDataElementVisible(IDataElement dataElement)
        {
            // An empty filter shows everything; otherwise it is a case-insensitive substring match
            // on name or description.
            if (string.IsNullOrEmpty(mFilter))
            {
                return true;
            }

            if (dataElement.Name.IndexOf(mFilter, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (dataElement.Description.IndexOf(mFilter, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs two passes over all items: first it queues shown items that no longer match for
        /// removal, then hidden items that now match for adding.
        /// </summary>
        private void FilterFunc(object syncContext)
        {
            SynchronizationContext context = syncContext as SynchronizationContext;

            foreach (ListViewItem listItem in mAllDataElements.Values)
            {
                if (mTerminateFilterThread)
                {
                    break;
                }

                if (listItem.ListView == null)
                {
                    continue;
                }

                IDataElement dataElement = listItem.Tag as IDataElement;
                
                if (IsDataElementVisible(dataElement))
                {
                    continue;
                }

                lock (mItemsToRemove)
                {
                    mItemsToRemove.Enqueue(listItem);

                    // Only post if there was nothing on the queue.
                    if (mItemsToRemove.Count == 1)
                    {
                        context.Post(UpdateFilteredListView, null);
                    }
                }
            }

            foreach (ListViewItem listItem in mAllDataElements.Values)
            {
                if (mTerminateFilterThread)
                {
                    break;
                }

                IDataElement dataElement = listItem.Tag as IDataElement;

                if (!IsDataElementVisible(dataElement))
                {
                    continue;
                }

                if (listItem.ListView != null)
                {
                    continue;
                }

                lock (mItemsToAdd)
                {
                    mItemsToAdd.Enqueue(listItem);
                    // Only post if there was nothing on the queue.
                    if (mItemsToAdd.Count == 1)
                    {
                        context.Post(UpdateFilteredListView, null);
                    }
                }
            }
        }

        private void UpdateFilteredListView(object state)
        {
            // Runs on the UI thread; BeginUpdate and EndUpdate turn a batch into a single repaint.
            mListView.BeginUpdate();

            while (true)
            {
                ListViewItem listItem;
                lock (mItemsToRemove)
                {
                    if (mItemsToRemove.Count == 0)
                    {
                        break;
                    }

                    listItem = mItemsToRemove.Dequeue();
                }

                mListView.Items.Remove(listItem);
            }

            while (true)
            {
                ListViewItem listItem;

                lock (mItemsToAdd)
                {
                    if (mItemsToAdd.Count == 0)
                    {
                        break;
                    }

                    listItem = mItemsToAdd.Dequeue();
                }

                mListView.Items.Add(listItem);
            }

            mListView.EndUpdate();
        }

        /// <summary>
        /// Rebuilds the map from the collection; the list view itself is filled by the filter run's
        /// posted updates, since every new item starts hidden.
        /// </summary>
        protected void OnDataElementsChanged()
        {
            StopFilter();

            mAllDataElements.Clear();
            mListView.Items.Clear();

            if (mDataElements != null)
            {
                string[] names = new string[] { string.Empty, string.Empty };

                foreach (IDataElement de in mDataElements)
                {
                    InitListViewItem(new ListViewItem(names), de);
                }
            }
            StartFilter();

            if (mListView.Items.Count > 0)
            {
                mListView.Items[0].Selected = true;
                mListView.Items[0].Focused = true;
            }
        }

        void UserDefinedLabels_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs e)
        {
            MAT.Document.UserDefinedLabel label = e.Instance as MAT.Document.UserDefinedLabel;
            ListViewItem listViewItem;
            switch (e.PropertyName)
            {
                // Finds the element whose label is the changed one and shows its new name.
                case "Name":
                    foreach (IDataElement dataElement in mDataElements)
                    {
                        if (dataElement.UserDefinedLabel == label)
                        {
                            listViewItem = mAllDataElements[dataElement];
                            listViewItem.Text = label.Name;
                            break;
                        }
                    }
                    break;
                case "Description":
                    // Looks the element up through the collection's name indexer with the label's
                    // current name.
                    IDataElement theDataElement = mDataElements[label.Name];
                    listViewItem = mAllDataElements[theDataElement];
                    listViewItem.SubItems[1].Text = theDataElement.Description;
                    break;
            }
        }

        /// <summary>
        /// The item must already have a second sub-item. Tag holds the element for the filter, drag
        /// and label code; adding an element twice throws from Dictionary.Add.
        /// </summary>
        protected void InitListViewItem(ListViewItem listViewItem, IDataElement dataElement)
	    {
	        listViewItem.Tag = dataElement;
	        listViewItem.ImageKey = GetImageKeyFor(dataElement.GetType());

            listViewItem.Text = dataElement.Name;
            listViewItem.SubItems[1].Text = dataElement.Description;
	        mAllDataElements.Add(dataElement, listViewItem);
        }

        #region SelectEffect

        void MouseOverIndex(int newIndex, bool mouseDown)
        {
            // Nothing is redrawn when neither the hovered row nor the pressed state changed.
            if ((mMouseOverIndex == newIndex) && (mMouseDown == mouseDown))
            {
                return;
            }

            int oldIndex = mMouseOverIndex;
            mMouseOverIndex = newIndex;
            mMouseDown = mouseDown;

            // The old index is checked against the count because filtering may have removed rows
            // since it was stored.
            if ((oldIndex > -1) && (oldIndex < mListView.Items.Count))
            {
                mListView.RedrawItems(oldIndex, oldIndex, false);
            }

            if (mMouseOverIndex != -1)
            {
                mListView.RedrawItems(mMouseOverIndex, mMouseOverIndex, false);
            }
        }

        void mListView_ColumnWidthChanging(object sender, ColumnWidthChangingEventArgs e)
        {
        }

        private void DrawFilteredText(Graphics graphics, string text, Rectangle bounds, Brush textBrush, Brush filterBrush, StringFormat stringFormat, int InflateX, int InflateY)
        {
            // Negative values shrink the bounds; -6, 0 narrows each side by six pixels.
            bounds.Inflate(InflateX, InflateY);

            int filterStart, filterEnd;
            if (string.IsNullOrEmpty(mFilter))
            {
                filterStart = -1;
                filterEnd = -1;
            }
            else
            {
                // Only the first match is highlighted. Example: "EngineSpeed" with filter "speed"
                // gives start 6 and end 11, so the ranges are (0,6), (6,5) and (11,0).
                filterStart = text.IndexOf(mFilter, 0, StringComparison.OrdinalIgnoreCase);
                filterEnd = filterStart + mFilter.Length;
            }

            if (filterStart == -1)
            {
                // Text without a match moves down two pixels; text with a match moves down one,
                // which lines up with the measured pieces.
                bounds.Y += 2;
                bounds.Height -= 2;
                graphics.DrawString(text, mListView.Font, textBrush, bounds, stringFormat);
                return;
            }

            bounds.Y += 1;
            bounds.Height -= 1;

            // Measure the string in single formatted segments.
            stringFormat.SetMeasurableCharacterRanges(new CharacterRange[] 
            {
                new CharacterRange(0, filterStart),
                new CharacterRange(filterStart, filterEnd - filterStart),
                new CharacterRange(filterEnd, text.Length - filterEnd) 
            });
            // Each of the three pieces is drawn into its own measured region, so the red middle
            // part sits where it would in the whole string.
            Region[] regions = graphics.MeasureCharacterRanges(text, mListView.Font, bounds, stringFormat);
            
            graphics.DrawString(text.Substring(0, filterStart), mListView.Font, textBrush, regions[0].GetBounds(graphics), stringFormat);
            graphics.DrawString(text.Substring(filterStart, mFilter.Length), mListView.Font, filterBrush, regions[1].GetBounds(graphics), stringFormat);
            graphics.DrawString(text.Substring(filterEnd), mListView.Font, textBrush, regions[2].GetBounds(graphics), stringFormat);
        }

        void mListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            e.DrawDefault = false;

            StringFormat stringFormat = StringFormat.GenericTypographic;
            // NoWrap keeps each cell on one line; MeasureTrailingSpaces keeps a space at the end
            // of a piece, as in "Engine " before "speed", from being measured away.
            stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;

            Rectangle bounds = e.Bounds;
            SelectionColors.eState state = 0;

            // Hover becomes the pressed state while a button is down.
            if (e.ItemIndex == mMouseOverIndex)
            {
                state |= mMouseDown ? SelectionColors.eState.MouseDown : SelectionColors.eState.MouseOver;
            }

            if (e.Item.Selected) state |= SelectionColors.eState.Selected;

            if (e.Item.Focused) state |= SelectionColors.eState.Focused;

            if (mListView.Focused) state |= SelectionColors.eState.HasFocus;


            mColors.DrawBackground(e.Graphics, e.Bounds, state);
            Brush textBrush = mColors.GetTextBrush(state);
            Brush filterBrush = Brushes.Red;

            // Walks display positions and finds the column shown at each, so cells follow the
            // on-screen column order even after columns are reordered.
            for (int displayIndex = 0; displayIndex < e.Item.SubItems.Count; displayIndex++)
            {
                ColumnHeader destCol = null;
                foreach (ColumnHeader destColTemp in mListView.Columns)
                {
                    if (destColTemp.DisplayIndex == displayIndex)
                    {
                        destCol = destColTemp;
                    }
                }
                if (destCol == null)
                    break;

                ListViewItem.ListViewSubItem subItem = e.Item.SubItems[destCol.Index];
                bounds.Width = destCol.Width;

                switch (destCol.Index)
                {
                    case 0:

                        // The image index is resolved from the item's image key on every draw.
                        if (!string.IsNullOrEmpty(e.Item.ImageKey)) e.Item.ImageIndex = e.Item.ImageList.Images.IndexOfKey(e.Item.ImageKey);
                        
                        if ((e.Item.ImageList != null) && (e.Item.ImageIndex != -1))
                        {
                            Rectangle imageBounds = bounds;
                            e.Item.ImageList.Draw(e.Graphics, imageBounds.X, imageBounds.Y, e.Item.ImageIndex);

                            // The text starts right of the icon, narrowed by the icon's width.
                            imageBounds.X += e.Item.ImageList.ImageSize.Width;
                            imageBounds.Width -= e.Item.ImageList.ImageSize.Width;

                            DrawFilteredText(e.Graphics, subItem.Text, imageBounds, textBrush, filterBrush, stringFormat, -6, 0);
                        }
                        else
                        {
                            DrawFilteredText(e.Graphics, subItem.Text, bounds, textBrush, filterBrush, stringFormat, -6, 0);
                        }

                        break;

                    case 1:
                        DrawFilteredText(e.Graphics, subItem.Text, bounds, textBrush, filterBrush, stringFormat, -6, 0);
                        break;
                }
                // The next cell starts where this column ends, also for columns without a drawing
                // case.
                bounds.X = bounds.X + destCol.Width;
            }

            mColors.DrawFrame(e.Graphics, e.Bounds, state);
        }

        void mListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        void mListView_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && mStartDragZone.IsEmpty)
            {
                // A zero-size rectangle at the press point inflated by half the drag size on each
                // side, e.g. a 4x4 drag size gives a 4x4 square centred on the point.
                mStartDragZone.Location = e.Location;
                mStartDragZone.Inflate(SystemInformation.DragSize.Width / 2, SystemInformation.DragSize.Height / 2);
            }

            if (mColors.MouseOverEffect)
            {
                ListViewItem item = mListView.GetItemAt(e.X, e.Y);

                MouseOverIndex(item == null ? -1 : item.Index, (e.Button == MouseButtons.None) ? false : true);
            }
        }

        void mListView_MouseMove(object sender, MouseEventArgs e)
        {
            if (mColors.MouseOverEffect)
            {
                ListViewItem item = mListView.GetItemAt(e.X, e.Y);

                MouseOverIndex(item == null ? -1 : item.Index, (e.Button == MouseButtons.None) ? false : true);
            }

            // Dragging starts once the left button moves out of the zone; clearing the zone makes
            // one press start at most one drag.
            if ((e.Button == MouseButtons.Left) && !mStartDragZone.IsEmpty && !mStartDragZone.Contains(e.Location))
            {
                mStartDragZone = Rectangle.Empty;

                int i = 0;
                IDataElement[] data = new IDataElement[mListView.SelectedItems.Count];
                foreach (ListViewItem item in mListView.SelectedItems)
                {
                    data[i++] = item.Tag as IDataElement;
                }

                // The selected elements travel under the format name "IDataElement[]" and may only
                // be copied.
                dataObject = new DataObject("IDataElement[]", data);
                mListView.DoDragDrop(dataObject, DragDropEffects.Copy);
            }
        }

        void mListView_MouseLeave(object sender, EventArgs e)
        {
            if (mColors.MouseOverEffect && (mMouseOverIndex != -1))
            {
                MouseOverIndex(-1, false);
            }
        }

        void mListView_MouseUp(object sender, MouseEventArgs e)
        {
            if (mColors.MouseOverEffect)
            {
                // Keeps the hovered row but drops the pressed look.
                MouseOverIndex(mMouseOverIndex, false);
            }
        }

        void mListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Keyboard use removes the hover highlight so it does not stay on a row the keys have
            // moved away from.
            if (mColors.MouseOverEffect)
            {
                MouseOverIndex(-1, false);
            }
        }

        void mListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // If the drag's data object holds a Cursor under "Cursor", it replaces the default
            // drag cursors.
            Cursor cursor = dataObject.GetData("Cursor") as Cursor;

            if (cursor != null)
            {
                Cursor.Current = cursor;
                e.UseDefaultCursors = false;
                return;
            }

            e.UseDefaultCursors = true;
            return;
        }
        #endregion

        #region " Filter" 

        private void mFilterText_TextChanged(object sender, EventArgs e)
        {
            // The filter changes only while no run is active; Refresh repaints rows that stay
            // shown so their red highlight follows the new text.
            StopFilter();
            mFilter = mFilterText.Text;
            StartFilter();
            mListView.Refresh();
        }

        #endregion

        #region "Selection"

        public SmartList<object> SelectionContainer
        {
            get { return mSelectionContainer; }
            set
            {
                if (mSelectionContainer != value)
                {
                    mSelectionContainer = value;
                }
            }
        }

        protected override void OnEnter(EventArgs e)
	    {
	        // Entering the control makes the main view use this control's selection list.
	        MATPlugin.PlugIn.MainView.SelectionContainer = SelectionContainer;

	        base.OnEnter(e);
	    }

	    #endregion

        #region " User Defined Labels "

        /// <summary>
        /// Tries the template with 1, 2, … until no element has that name, e.g. "measurement #2"
        /// when "measurement #1" exists.
        /// </summary>
        private void AddUserDefinedLabel(UserDefinedLabel userLabel, string nameTemplate)
        {
            string labelName;
            int i = 1;
            while (true)
            {
                labelName = string.Format(nameTemplate, i);
                if (mDataElements[labelName] == null)
                {
                    break;
                }
                i++;
            }
            userLabel.Name = labelName;
            mFirmware.UserDefinedLabels.Add(userLabel);
            // If the filter hides the new label's row, its item is taken from the map and added to
            // the list so it can be selected.
            ListViewItem listItem = mListView.FindItemWithText(userLabel.Name);
            if (listItem == null)
            {
                listItem = mAllDataElements[mDataElements[userLabel.Name]];
                mListView.Items.Add(listItem);
            }
            if (listItem != null)
            {
                mListView.SelectedItems.Clear();
                listItem.Focused = true;
                listItem.Selected = true;
            }
        }

        private void mnuAddMeasurementValue_Click(object sender, EventArgs e)
        {
            AddUserDefinedLabel(new UserDefinedMeasurement(), "measurement #{0}");
        }

        private void mnuAddCharaceristicValue_Click(object sender, EventArgs e)
        {
            AddUserDefinedLabel(new UserDefinedCharacteristicScalar(), "CHARACTERISTIC #{0}");
        }

        private UserDefinedLabel GetUserDefinedLabel(IDataElement dataElement)
        {
            // A label is matched to an element by name.
            return mFirmware.UserDefinedLabels.Find(delegate(UserDefinedLabel o) { return o.Name == dataElement.Name; });
        }

        private void RemoveLabelButton_Click(object sender, EventArgs e)
        {
            if (mFirmware == null)
                return;

            ListViewItem[] items = new ListViewItem[mListView.SelectedItems.Count];

            // The selection is copied first because removing labels can change the list while it
            // is being walked.
            mListView.SelectedItems.CopyTo(items, 0);

            foreach (ListViewItem item in items)
            {
                UserDefinedLabel userDefinedLabel = GetUserDefinedLabel(item.Tag as IDataElement);

                if (userDefinedLabel != null)
                {
                    mFirmware.UserDefinedLabels.Remove(userDefinedLabel);
                }
            }
        }

        private void mListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (mFirmware == null)
                return;

            // The remove button stays enabled only when every selected row is a user-defined
            // label, and also when nothing is selected.
            bool enabled = true;

            // The container is rebuilt from the whole selection on every change.
            SelectionContainer.Clear();
            foreach (ListViewItem item in mListView.SelectedItems)
            {
                UserDefinedLabel userDefinedLabel = GetUserDefinedLabel(item.Tag as IDataElement);

                if (userDefinedLabel == null)
                {
                    enabled = false;
                }
                else
                {
                    SelectionContainer.Add(userDefinedLabel);
                }
            }

            RemoveLabelButton.Enabled = enabled;
        }

        #endregion

        #region " Context Menu Handlers "

        private void mnuSearchLocations_Click(object sender, EventArgs e)
        {
            if (mListView.SelectedItems.Count == 0)
            {
                // With no selection the search runs with an empty string; otherwise it uses the
                // first selected row's name.
                MATPlugin.PlugIn.MainView.SearchFor(string.Empty);
            }
            else
            {
                MATPlugin.PlugIn.MainView.SearchFor(mListView.SelectedItems[0].Text);
            }
        }

        #endregion

        #region " IDispose "

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The selection colors object is disposed here along with the designer components.
            if (mColors != null)
            {
                mColors.Dispose();
                mColors = null;
            }

            base.Dispose(disposing);
        }

        #endregion 
    }
}
