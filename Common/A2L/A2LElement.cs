/*
 * Base class for A2L nodes. It keeps the node's class attribute, a lazily created child list and a
 * parent link, and offers typed queries over the children. AddChild attaches a child and marks the
 * list unsorted. FindElement sorts on demand, binary-searches by type name and element name, and
 * falls back up the parent chain, so a lookup resolves in the nearest enclosing scope. Ordering
 * comes from the explicit IComparable implementation, which compares against another element or a
 * private search key.
 */
namespace Common.A2L
{
    using System;
    using System.Collections.Generic;
    using System.Collections;

    public abstract class A2LElement : IComparable
    {
        #region AttributeInfos
        internal A2LAttribute mA2LAttribute;
		public A2LElement()
        {
            // Reads the A2LAttribute from the runtime class of the derived object.
            this.mA2LAttribute = TypeHelper.GetAttribute<A2LAttribute>(this);		
        }
		
		/// <summary>
		/// Returns the attribute's override type when one is set, otherwise the runtime type.
		/// Sorting and lookup compare by this type's name.
		/// </summary>
		public Type A2LType
		{
			get
            {
                return mA2LAttribute.A2LOverrideType ?? GetType();
			}
		}
        #endregion
		#region Children
        private A2LElement mParent;
        private SmartList<A2LElement> mChildren = null;
        private bool mChildrenSorted;		
		public SmartList<A2LElement> Children
		{
			get
			{
				lock(this)
				{
					return mChildren;
				}
			}
		}
		public A2LElement Parent
		{
			get{return mParent;}
		}
        /// <summary>
        /// Because this is an iterator, the lock is taken when enumeration starts and held until it
        /// finishes or the enumerator is disposed.
        /// </summary>
        public IEnumerable ForEach<T>() where T : A2LElement
        {
            lock (this)
            {
                if (Children != null)
                {
                    foreach (A2LElement element in Children)
                    {
                        if (element is T)
                        {
                            yield return element;
                        }
                    }
                }
            }
        }
        public void ForEach<T>(Action<T> action) where T : A2LElement
        {
            lock (this)
            {
                if (Children == null)
                {
                    return;
                }
                T t;
                foreach (A2LElement element in Children)
                {
                    t = element as T;
                    if (t != null)
                    {
                        action(t);
                    }
                }
            }
        }
        public T Find<T>() where T : A2LElement
        {
            return Find<T>(delegate(T t) { return true; });
        }
        public T[] FindAll<T>() where T : A2LElement
        {
            List<T> list = new List<T>(16);
            ForEach<T>(delegate(T t)
            {
                list.Add(t);
            });
            return list.ToArray();
        }

        /// <summary>
        /// Returns the first matching child in list order, or null when there is no match or no
        /// children exist.
        /// </summary>
        public T Find<T>(Predicate<T> predicate) where T : A2LElement
        {
            lock (this)
            {
                if (Children != null)
                {
                    T t;
                    foreach (A2LElement element in Children)
                    {
                        t = element as T;
                        if (t != null)
                        {
                            if (predicate(t))
                            {
                                return t;
                            }
                        }                        
                    }
                }
            }
            return null;
        }

        #endregion
		#region EventHandlers
		internal void AddChild(A2LElement child)
		{			
			lock(this)
			{
				if (mChildren == null)
				{
					mChildren = new SmartList<A2LElement>();
				    // Each Add raises ItemAdded, and this handler clears mChildrenSorted, which
				    // forces a re-sort before the next binary search.
				    mChildren.ItemAdded += this.mChildren_ItemAdded;
				}
				
				mChildren.Add(child);

				child.mParent = this;
			}
		}
		private void mChildren_ItemAdded(object sender, SmartListEventArgs e)
		{
			mChildrenSorted = false;
		}
		/// <summary>
		/// Example: a lookup for A2LCharacteristic "abc" sorts the children if needed and matches a
		/// child named "ABC", since names compare ignoring case. Otherwise each ancestor repeats
		/// the search. The lock is released before recursing, so only one element is locked at a
		/// time.
		/// </summary>
		public virtual object FindElement(Type type, string name)
		{
			lock(this)
			{
				if (mChildren != null)
				{
					if (!mChildrenSorted)
					{
						mChildren.Sort();
						mChildrenSorted = true;
					}
					SearchParams searchParams = new SearchParams();
					searchParams.Type = type;
					searchParams.Name = name;
					
					int index = mChildren.BinarySearch(searchParams);
					if (index >= 0)
					{
						return mChildren[index];
					}
				}
			}
			if (mParent != null)
			{
				return mParent.FindElement(type, name);
			}
			return null;
		}
		#endregion

        private Dictionary<string, object> mEntries;
        protected internal void SetAttribute(string keyWord, object value)
        {
            if (mEntries == null) mEntries = new Dictionary<string, object>();
            // Dictionary.Add throws ArgumentException if the same keyword is set twice.
            mEntries.Add(keyWord, value);
        }

        /// <summary>
        /// Orders first by type name, case-sensitively, then by Name ignoring case when this
        /// element implements IA2LNamedElement. Unnamed elements of the same type compare equal.
        /// obj must be a SearchParams or an A2LElement.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            SearchParams other = obj as SearchParams;
            Type objType;
            if (other != null)
            {
                objType = other.Type;
            }
            else
            {
                objType = (obj as A2LElement).A2LType;
            }
            Type thisType = this.A2LType;

            int cmp = string.Compare(thisType.Name, objType.Name);
            if (cmp != 0)
            {
                return cmp;
            }

            IA2LNamedElement thisElement = this as IA2LNamedElement;
            if (thisElement == null)
            {
                return 0;
            }
            if (other != null)
            {
                return string.Compare(thisElement.Name, other.Name, true);
            }
            // Reached only when the type names match, so the other element is expected to be named
            // as well.
            return string.Compare(thisElement.Name, (obj as IA2LNamedElement).Name, true);
        }

        private class SearchParams
        {
            public Type Type;
            public string Name;
        }
    }
}
