/*
 * Keeps a worksheet's list of selected items and mirrors it onto the items. Adding an item to
 * SelectedItems sets its Selected flag and raises SelectionChanged with true; removing one clears
 * the flag and raises the event with false. SelectedItem reads the first entry and, when set,
 * replaces the whole selection with that single item. The list handlers are attached in the
 * constructor and detached in Dispose.
 */
using System;
using System.Xml.Serialization;

using Common;
using Common.Framework.Document;

namespace MAT
{
    public class WorksheetBase
        : DocumentItem
    {
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public WorksheetBase()
        {
            mSelectedItems.ItemAdded += mSelectedItems_ItemAdded;
            mSelectedItems.ItemRemoved += mSelectedItems_ItemRemoved;
        }

        protected override void Dispose(bool bDisposing)
        {
            // The handlers are detached before the base dispose, so later changes to the list no
            // longer touch items or raise events.
            mSelectedItems.ItemAdded -= mSelectedItems_ItemAdded;
            mSelectedItems.ItemRemoved -= mSelectedItems_ItemRemoved;
            base.Dispose(bDisposing);
        }

        public class SelectionChangedEventArgs
            : EventArgs
        {
            public readonly IDocumentItem Item;
            public readonly Boolean Selected;

            internal SelectionChangedEventArgs(IDocumentItem item, Boolean selected)
            {
                Item = item;
                Selected = selected;
            }
        }

        void mSelectedItems_ItemRemoved(object sender, SmartListEventArgs e)
        {
            IDocumentItem Item = e.Item as IDocumentItem;
            Item.Selected = false;

            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(Item, false));
            }
        }

        void mSelectedItems_ItemAdded(object sender, SmartListEventArgs e)
        {
            // Cannot be selected, when its child is selected
            if (Selected && mSelectedItems.Contains(this))
            {
                // Removing the worksheet runs the removed handler first, which clears the
                // worksheet's flag and raises SelectionChanged with false before the added item is
                // reported.
                mSelectedItems.Remove(this);
            }

            IDocumentItem Item = e.Item as IDocumentItem;
            // The item's flag is set before SelectionChanged is raised, so handlers already see it
            // as selected.
            Item.Selected = true;

            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(Item, true));
            }
        }

        SmartList<IDocumentItem> mSelectedItems = new SmartList<IDocumentItem>();

        [XmlIgnore]
        public SmartList<IDocumentItem> SelectedItems
        {
            get
            {
                return mSelectedItems;
            }
        }

        [XmlIgnore]
        public IDocumentItem SelectedItem
        {
            get
            {
                return (mSelectedItems.Count > 0) ? mSelectedItems[0] : null;
            }
            set
            {
                // Setting the item that is already the only selection does nothing, so no events
                // are raised.
                if ((mSelectedItems.Count == 1) && (mSelectedItems[0] == value))
                {
                    return;
                }

                // Any other value replaces the whole selection, and null leaves it empty.
                mSelectedItems.Clear();
                if (value != null)
                {
                    mSelectedItems.Add(value);
                }
            }
        }
    }
}
