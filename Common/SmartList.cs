/*
 * Provides a typed list for Windows Forms data binding on top of CollectionBase. Every change made
 * through List passes through the OnInsertComplete, OnRemoveComplete, OnSetComplete and OnClear
 * hooks, which raise ItemAdded, ItemRemoved and ListChanged in a fixed order. Move, Sort and
 * BinarySearch work on InnerList, so they bypass those hooks. Item PropertyChanged events are
 * subscribed to only while ItemPropertyChanged has a handler, and the insert and remove hooks keep
 * that subscription in step with the contents. The IBindingList members declare change
 * notification and new-item creation, and reject every sort and search request.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

namespace Common
{
    ////	Class SmartList<T>
    ////		Allows any type of object (T), not just object
    ////		Allows that type of object (T) to itself notify that its properties have changed if it implements INotifyPropertyChanged
    ////		Has built-in events
    [DebuggerNonUserCode()]
    public class SmartList<T> : CollectionBase, IBindingList, IList<T>, ISmartList
    {
        #region " Variables / Constructors "

        /// <summary>
        /// Set to false only while OnInsertComplete removes an item whose addition was cancelled,
        /// so that removal raises no ItemDeleted after an ItemAdded that was never raised.
        /// </summary>
        private bool bRemoveListChangedEnabled = true;

        public SmartList()
        {
        }

        public SmartList(int capacity) : base(capacity)
        {
        }

        #endregion

        #region " Methods "

        public T this[int index]
        {
            get { return (T)List[index]; }
            // Going through List runs OnSetComplete, which reports the replacement as a delete
            // followed by an add.
            set { List[index] = value; }
        }

        public int Add(T value)
        {
            return List.Add(value);
        }

        public void AddRange(IList<T> list)
        {
            for (int i = 0; i <= list.Count - 1; i++)
            {
                this.Add(list[i]);
            }
        }

        public T AddNew()
        {
            return (T)((IBindingList)this).AddNew();
        }

        public void Remove(T value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// The destination comes first. For [a,b,c], Move(0, 2) removes c to get [a,b], then
        /// inserts it at 0 to get [c,a,b]. InnerList is used so that one ItemMoved is raised, not a
        /// removal and an insertion.
        /// </summary>
        public void Move(int destIndex, int sourceIndex)
        {
            if (destIndex == sourceIndex)
                return;

            T item = this[sourceIndex];
            InnerList.RemoveAt(sourceIndex);
            InnerList.Insert(destIndex, item);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemMoved, destIndex, sourceIndex));
        }

        public void DisposeAll()
        {
            // The item handlers are disposed before Clear, so OnClear and OnRemoveComplete see
            // items that are already disposed.
            ForEach(delegate(T o)
            {
                if (o is IDisposable)
                {
                    (o as IDisposable).Dispose();
                }
            });
            Clear();
        }

        public void ForEach(Action<T> Action)
        {
            // The ArrayList enumerator throws InvalidOperationException if Action adds or removes
            // items during the loop.
            foreach (T o in this)
            {
                Action.Invoke(o);
            }
        }

        /// <summary>
        /// Returns default(T) when nothing matches, which can't be told apart from a matching null
        /// item.
        /// </summary>
        public T Find(Predicate<T> predicate)
        {
            foreach (T o in this)
            {
                if (predicate.Invoke(o))
                {
                    return o;
                }
            }
            return default(T);
        }

        public T Find(string propertyName, object value)
        {
            // The property is looked up once per call, not once per item. A null value matches
            // items whose property is null.
            PropertyInfo p = typeof(T).GetProperty(propertyName);

            return Find(delegate(T t)
            {
                object v = p.GetValue(t, null);

                return value == null ? v == null : value.Equals(v);
            });
        }

        public T Find(string propertyName, string value, bool ignoreCase)
        {
            PropertyInfo p = typeof(T).GetProperty(propertyName);

            return Find(delegate(T o)
            {
                // string.Compare treats two nulls as equal, so a null value matches items whose
                // property is null.
                return string.Compare((string)p.GetValue(o, null), value, ignoreCase) == 0;
            });
        }

        public SmartList<T> FindAll(Predicate<T> predicate)
        {
            // The result is a new list with no subscribers, so adding to it raises nothing that
            // the caller sees.
            SmartList<T> result = new SmartList<T>();
            foreach (T o in this)
            {
                if (predicate.Invoke(o))
                {
                    result.Add(o);
                }
            }
            return result;
        }

        [DebuggerStepperBoundary()]
        public SmartList<T> FindAll(string propertyName, object value)
        {
            PropertyInfo p = typeof(T).GetProperty(propertyName);

            return FindAll(delegate(T o)
            {
                object v = p.GetValue(o, null);

                return v == null ? value == null : v.Equals(value);
            });
        }

        [DebuggerStepperBoundary()]
        public SmartList<T> FindAll(string propertyName, string value, bool ignoreCase)
        {
            PropertyInfo p = typeof(T).GetProperty(propertyName);

            return FindAll(delegate(T o)
            {
                return string.Compare((string)p.GetValue(o, null), value, ignoreCase) == 0;
            });
        }

        /// <summary>
        /// The result is only meaningful if the list is already sorted by the same ordering. A
        /// negative result is the bitwise complement of the insertion point.
        /// </summary>
        public int BinarySearch(object arg)
        {
            return InnerList.BinarySearch(arg);
        }

        public int BinarySearch(object arg, IComparer comparer)
        {
            return InnerList.BinarySearch(arg, comparer);
        }

        public void Sort()
        {
            // Sorts by the items' IComparable implementation and raises no ListChanged, so bound
            // controls are not told about the new order.
            InnerList.Sort();
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly()
        {
            // The wrapper reads from this list, so later changes show through it.
            return new System.Collections.ObjectModel.ReadOnlyCollection<T>(this);
        }

        public T[] ToArray()
        {
            T[] a = new T[List.Count];
            List.CopyTo(a, 0);
            return a;
        }

        #endregion

        #region " IList<T> Implementation "

        public int IndexOf(T item)
        {
            return List.IndexOf(item);
        }

        public bool Contains(T item)
        {
            return (List.IndexOf(item) >= 0);
        }

        /// <summary>
        /// Rejects index == Count, so with 3 items Insert(3, x) returns false and adds nothing. Use
        /// Add or InsertAfter to append.
        /// </summary>
        public bool Insert(int index, T item)
        {
            if (index < 0 || index >= List.Count)
            {
                return false;
            }
            List.Insert(index, item);
            return true;
        }

        /// <summary>
        /// Does nothing if indexObject is not in the list. When it is the last item, i reaches
        /// Count and the new item is appended with Add.
        /// </summary>
        public void InsertAfter(T indexObject, T item)
        {
            int i = List.IndexOf(indexObject);
            if (i > -1)
            {
                i = i + 1;
                if (i == List.Count)
                {
                    List.Add(item);
                    return;
                }
                List.Insert(i, item);
            }
        }

        public void InsertBefore(T indexObject, T item)
        {
            int i = List.IndexOf(indexObject);
            if (i > -1)
            {
                List.Insert(i, item);
            }
        }

        /// <summary>
        /// Works on any IList, not just this class. It throws if an element is not a T.
        /// </summary>
        public static T[] ToArray(IList list)
        {
            T[] v = new T[list.Count];
            list.CopyTo(v, 0);
            return v;
        }

        #endregion

        #region " Events "

        public event ListChangedEventHandler ListChanged;

        public event EventHandler<SmartListEventArgs> ItemAdded;

        public event EventHandler<SmartListEventArgs> ItemRemoved;

        //Declare the event
        private event EventHandler<ItemPropertyChangedEventArgs> mItemPropertyChanged;
        /// <summary>
        /// The first handler to be added hooks PropertyChanged on every current item, and removing
        /// the last handler unhooks them all. This keeps items from holding this list through their
        /// events while nobody is listening.
        /// </summary>
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged
        {
            add
            {
                if (mItemPropertyChanged == null)
                {
                    ForEach(AddEventHandler);
                }
                mItemPropertyChanged += value;
            }
            remove
            {
                mItemPropertyChanged -= value;
                if (mItemPropertyChanged == null)
                {
                    ForEach(RemoveEventHandler);
                }
            }
        }

        private void AddEventHandler(T item)
        {
            INotifyPropertyChanged npc = item as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void RemoveEventHandler(T item)
        {
            INotifyPropertyChanged npc = item as INotifyPropertyChanged;
            if (npc != null)
            {
                npc.PropertyChanged -= Item_PropertyChanged;
            }
        }

        /// <summary>
        /// Reuses the item's own ItemPropertyChangedEventArgs if it raised one. Otherwise it reads
        /// the current value by reflection, or passes null if the name matches no public property
        /// of the sender's runtime type.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (mItemPropertyChanged != null)
            {
                ItemPropertyChangedEventArgs args = e as ItemPropertyChangedEventArgs;
                if (args == null)
                {
                    PropertyInfo p = sender.GetType().GetProperty(e.PropertyName);
                    args = new ItemPropertyChangedEventArgs(sender, e.PropertyName, p == null ? null : p.GetValue(sender, null));
                }
                mItemPropertyChanged(this, args);
            }
        }
        #endregion

        #region " Protected Methods "

        protected virtual void OnListChanged(ListChangedEventArgs ev)
        {
            if (ListChanged != null)
            {
                ListChanged(this, ev);
            }
        }

        /// <summary>
        /// With ItemRemoved subscribers, the items are removed one at a time from the end, so each
        /// one gets ItemRemoved, ItemDeleted and handler cleanup with indexes that don't shift.
        /// Without subscribers, the base clear drops them all at once.
        /// </summary>
        protected override void OnClear()
        {
            if (ItemRemoved != null)
            {
                while (List.Count > 0)
                {
                    RemoveAt(List.Count - 1);
                }
            }
            else if (mItemPropertyChanged != null)
            {
                ForEach(RemoveEventHandler);
            }
            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            // Always follows a clear, so bound controls reload even after the per-item deletions
            // above.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        /// <summary>
        /// ItemAdded subscribers may set Canceled. In that case the item is removed again,
        /// ItemRemoved is still raised for it, and neither ItemAdded nor ItemDeleted reaches
        /// ListChanged.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            SmartListEventArgs args = new SmartListEventArgs(SmartListAction.ItemAdded, index, value);

            if (ItemAdded != null)
            {
                ItemAdded(this, args);
            }

            if (args.Canceled)
            {
                bRemoveListChangedEnabled = false;
                Remove((T)value);
                bRemoveListChangedEnabled = true;
                return;
            }

            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));

            if (mItemPropertyChanged != null)
            {
                // Subscribing after the cancel check means a cancelled item is never hooked.
                AddEventHandler((T)value);
            }
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (mItemPropertyChanged != null)
            {
                // Unhooks the departing item so it no longer forwards changes through this list.
                RemoveEventHandler((T)value);
            }
            if (ItemRemoved != null)
            {
                ItemRemoved(this, new SmartListEventArgs(SmartListAction.ItemRemoved, index, value));
            }
            if (bRemoveListChangedEnabled)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
            }
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            // Compares references, so assigning the same instance back raises nothing. A different
            // instance that is equal in value still raises both events.
            if (oldValue != newValue)
            {
                if (mItemPropertyChanged != null)
                {
                    RemoveEventHandler((T)oldValue);
                    AddEventHandler((T)newValue);
                }
                if (ItemRemoved != null)
                {
                    ItemRemoved(this, new SmartListEventArgs(SmartListAction.ItemRemoved, index, oldValue));
                }

                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));

                if (ItemAdded != null)
                {
                    ItemAdded(this, new SmartListEventArgs(SmartListAction.ItemAdded, index, newValue));
                }

                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, index));
            }
        }

        #endregion

        #region " IBindingList Implementation "

        bool IBindingList.AllowEdit
        {
            get { return true; }
        }

        bool IBindingList.AllowNew
        {
            get { return true; }
        }

        bool IBindingList.AllowRemove
        {
            get { return true; }
        }

        bool IBindingList.SupportsChangeNotification
        {
            get { return true; }
        }

        bool IBindingList.SupportsSearching
        {
            get { return false; }
        }

        bool IBindingList.SupportsSorting
        {
            get { return false; }
        }

        object IBindingList.AddNew()
        {
            // T must have a public parameterless constructor. The new item goes through List, so
            // an ItemAdded handler can cancel it, and the item is still returned.
            object item = typeof(T).GetConstructor(Type.EmptyTypes).Invoke(null);
            List.Add(item);
            return item;
        }

        bool IBindingList.IsSorted
        {
            // Sorting and searching are declared unsupported, so binding infrastructure is not
            // expected to call these members.
            get { throw new NotSupportedException(); }
        }

        ListSortDirection IBindingList.SortDirection
        {
            get { throw new NotSupportedException(); }
        }

        PropertyDescriptor IBindingList.SortProperty
        {
            get { throw new NotSupportedException(); }
        }

        void IBindingList.AddIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            throw new NotSupportedException();
        }

        int IBindingList.Find(PropertyDescriptor property, object key)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveIndex(PropertyDescriptor property)
        {
            throw new NotSupportedException();
        }

        void IBindingList.RemoveSort()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region " IList<T> Implementation "

        int IList<T>.IndexOf(T item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// Unlike the public Insert, this has no range check. index == Count appends, and other
        /// out-of-range values throw ArgumentOutOfRangeException.
        /// </summary>
        void IList<T>.Insert(int index, T item)
        {
            List.Insert(index, item);
        }

        void IList<T>.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        T IList<T>.this[int index]
        {
            get { return this[index]; }
            set { this[index] = value; }
        }

        #endregion

        #region " ICollection<T> Implementation "

        void ICollection<T>.Add(T item)
        {
            this.List.Add(item);
        }

        void ICollection<T>.Clear()
        {
            List.Clear();
        }

        bool ICollection<T>.Contains(T item)
        {
            return List.Contains(item);
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            List.CopyTo(array, arrayIndex);
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<T>.Remove(T item)
        {
            // The Contains check lets the method report whether anything was removed. Only the
            // first equal occurrence is removed.
            if (List.Contains(item))
            {
                List.Remove(item);
                return true;
            }
            return false;
        }

        #endregion

        #region " IEnumerable<T> Implementation "

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Wraps the non-generic InnerList enumerator and casts each element to T when it is
            // read.
            return new Enumerator(this.GetEnumerator());
        }

        internal class Enumerator : IEnumerator<T>
        {
            IEnumerator mEnumerator;

            internal Enumerator(IEnumerator Enumerator)
            {
                mEnumerator = Enumerator;
            }

            public T Current
            {
                // Throws InvalidCastException if the current element is not a T.
                get { return (T)mEnumerator.Current; }
            }

            public void Dispose()
            {
                if (mEnumerator is IDisposable)
                {
                    (mEnumerator as IDisposable).Dispose();
                }
            }
            object IEnumerator.Current
            {
                get { return mEnumerator.Current; }
            }

            public bool MoveNext()
            {
                return mEnumerator.MoveNext();
            }

            public void Reset()
            {
                mEnumerator.Reset();
            }
        }
        #endregion
    }
}
