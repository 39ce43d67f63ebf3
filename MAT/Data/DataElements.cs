/*
 * DataChannelLocker gives the generic SmartRef reference holder a DataChannel name for its Object.
 * DataElementsBase is a list of data elements that finds entries by name through a binary search.
 * Inserts and ChangeKey only mark the list unsorted; the next IndexOf sorts InnerList by name
 * first. Firmware comes from the subclass, and DataElements reads it from its data provider's
 * device instance.
 */
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.A2L;
using MAT.Document;
using System;

namespace MAT.Data
{
    public sealed class DataChannelLocker : SmartRef<IDataChannel>
    {
        /// <summary>
        /// Creates an instance without a locked channel
        /// </summary>
        public DataChannelLocker()
        {
        }

        /// <summary>
        /// Creates an instance, which locks the <B>dataElement</B>.
        /// </summary>
        /// <param name="dataElement"></param>
        public DataChannelLocker(IDataChannel dataElement)
        {
            Object = dataElement;
        }

        // The locked IDataChannel instance
        public IDataChannel DataChannel
        {
            get
            {
                return Object;
            }
            set
            {
                Object = value;
            }
        }

    }

    public abstract class DataElementsBase : SmartList<IDataElement>, IDataElements
    {
        private static NameComparer sNameComparer = new NameComparer();
        private static ObjectComparer sObjectComparer = new ObjectComparer();

        public DataElementsBase()
        {
        }

        #region IDataElements Members

        /// <summary>
        /// Set by every insert and by ChangeKey, and cleared only by the sort in IndexOf.
        /// </summary>
        private bool mNotSorted = false;

        object IDataElements.Firmware
        {
            get { return Firmware; }
        }

        public abstract MAT.Document.Firmware Firmware { get; }



        /** IMPLEMENTATION AREA - BEGIN ***/

        public virtual int IndexOf(string key)
        {
            if (mNotSorted == true)
            {
                this.InnerList.Sort(sObjectComparer);
                mNotSorted = false;
            }
            // A negative result means no element has that name. NameComparer expects the element
            // as its first argument and the key string as its second.
            return this.BinarySearch(key, sNameComparer);
        }

        public IDataElement this[string key]
        {
            get
            {
                int index = this.IndexOf(key);

                if (index >= 0)
                {
                    return this[index];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The element itself is not used. Any rename just forces a full re-sort on the next
        /// lookup.
        /// </summary>
        public void ChangeKey(IDataElement element)
        {
            mNotSorted = true;
        }

        public IDataChannel FindChannel(string LabelName)
        {
            return this[LabelName] as IDataChannel;
        }

        /// <summary>
        /// A linear scan that returns the first channel of that kind, or null.
        /// </summary>
        public IDataChannel FindChannel(eSpecialChannelKind SpecialLabel)
        {
            foreach (IDataElement e in this)
            {
                IDataChannel ch = e as IDataChannel;

                if ((ch != null) && (ch.SpecialChannelKind == SpecialLabel))
                {
                    return ch;
                }
            }
            return null;
        }

        /** IMPLEMENTATION AREA - END ***/

        protected override void OnInsertComplete(int index, object value)
        {
            // Many inserts in a row cost only one sort, done at the next lookup.
            mNotSorted = true;
            base.OnInsertComplete(index, value);
        }

        /// <summary>
        /// Return <B>IDataElement</B> at first interface element
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        IDataElement IDataElements.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        IDataElement[] IDataElements.ToArray()
        {
            return ToArray();
        }

        private class NameComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                IDataElement element = x as IDataElement;
                string key = y as string;

                // Both comparers use the same string.Compare ordering, which the binary search
                // needs in order to agree with the sort.
                return string.Compare(element.Name, key);
            }
        }

        private class ObjectComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                IDataElement element1 = x as IDataElement;
                IDataElement element2 = y as IDataElement;

                return string.Compare(element1.Name, element2.Name);
            }
        }
        
        #endregion
    }

    public class DataElements : DataElementsBase
    {
        private MATDataProvider mDataProvider;

        public DataElements(MATDataProvider dataProvider)
        {
            mDataProvider = dataProvider;
        }

        public override MAT.Document.Firmware Firmware
        {
            // Requires the provider to have a device instance.
            get { return mDataProvider.DeviceInstance.Firmware; }
        }
    }
}
