/*
 * Binds a tree node to one document item of type T and keeps the subscription to that item's
 * change events balanced. Assigning Item unsubscribes from the old item and subscribes to the new
 * one, then replays a "Name" change so the label and sort order follow, and then rebuilds the
 * children through RefreshNode; assigning null disposes the children instead. Initialize sets Item
 * before calling OnInitialize, so overrides already see the item and its children.
 */
using System;

using System.ComponentModel;
using System.Windows.Forms;
using Common;
using Common.Framework.Document;

namespace MAT.GuiLayer
{
    public class TreeNodeGeneric<T> : TreeNodeBaseClass where T : IDocumentItem
    {
        public static TreeNodeGeneric<T> Initialize(TreeNodeGeneric<T> node, T item)
        {
            node.Item = item;
            node.OnInitialize();
            return node;
        }

        protected T mItem;


        public override void Dispose()
        {
            // Events are removed only when an item is set, since RegisterEvents only runs in that
            // case.
            if (mItem != null)
            {
                UnregisterEvents();
            }
            base.Dispose();
        }

        public override object DataObject
        {
            get { return mItem; }
        }
        #region public functions
        public T Item
        {
            get
            {
                return mItem;
            }
            set
            {
                if (mItem != null)
                {
                    UnregisterEvents();
                }
                mItem = value;
                if (mItem != null)
                {
                    RegisterEvents();
                    PropertyChangedHandler(mItem, new PropertyChangedEventArgs("Name"));
                    RefreshNode();
                }
                else
                {
                    ClearNodes(Nodes);
                }
            }
        }

        #region Events

        protected virtual void RegisterEvents()
        {
            mItem.PropertyChanging += new EventHandler<ItemPropertyChangedEventArgs>(PropertyChangingHandler);
            (mItem as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
        }

        protected virtual void UnregisterEvents()
        {
            (mItem as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(PropertyChangedHandler);
            mItem.PropertyChanging -= new EventHandler<ItemPropertyChangedEventArgs>(PropertyChangingHandler);
        }

        #endregion

        #endregion

        /// <summary>
        /// Overrides call this first, so the old children are disposed and cleared before new ones
        /// are added.
        /// </summary>
        protected virtual void RefreshNode()
        {
            ClearNodes(Nodes);
        }
    }
}
