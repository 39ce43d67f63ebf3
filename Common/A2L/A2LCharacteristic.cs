/*
 * Models a CHARACTERISTIC element. Nine positional arguments fill the properties tagged 0 to 8,
 * NUMBER and READ_ONLY are bound by keyword, and the record layout and conversion method are
 * late-bound references to other elements. MemoryLayout is not read from input: it is computed by
 * searching the enclosing module's memory layouts for one that accepts this characteristic's
 * address, and the result is cached.
 */
namespace Common.A2L
{
    using System;

    /// <summary>
    /// The count 9 sizes the parameter table, matching indices 0 to 8 below.
    /// </summary>
    [A2LAttribute("CHARACTERISTIC", 9)]
	public class A2LCharacteristic : A2LElement, IA2LNamedElement
	{
        #region Properties
        string mName;
        [A2LParameter(0)]
        public string Name
        {
            get { return this.mName; }
            set { this.mName = value; }
        }

        string mDescription;
        [A2LParameter(1)]
        public string Description
        {
            get { return this.mDescription; }
            set { this.mDescription = value; }
        }

        eA2LCharacteristicKind mType;
        [A2LParameter(2)]
        public eA2LCharacteristicKind Type
        {
            get { return this.mType; }
            set { this.mType = value; }
        }

        int mAddress;
        [A2LParameter(3)]
        public int Address
        {
            get { return this.mAddress; }
            set { this.mAddress = value; }
        }

        A2LRecordLayout mRecordLayout;
        [A2LParameter(4, IsLateBinding = true)]
        public A2LRecordLayout RecordLayout
        {
            get { return this.mRecordLayout; }
            set { this.mRecordLayout = value; }
        }

        double mMaxDiff;
        [A2LParameter(5)]
        public double MaxDiff
        {
            get { return this.mMaxDiff; }
            set { this.mMaxDiff = value; }
        }

        A2LCompuMethod mCompuMethod;
        [A2LParameter(6, IsLateBinding = true)]
        public A2LCompuMethod CompuMethod
        {
            get { return this.mCompuMethod; }
            set { this.mCompuMethod = value; }
        }

        double mLowerLimit;
        [A2LParameter(7)]
        public double LowerLimit
        {
            get { return this.mLowerLimit; }
            set { this.mLowerLimit = value; }
        }

        double mUpperLimit;
        [A2LParameter(8)]
        public double UpperLimit
        {
            get { return this.mUpperLimit; }
            set { this.mUpperLimit = value; }
        }

        int mNumber;
        [A2LKeyword("NUMBER")]
        public int Number
        {
            get { return this.mNumber; }
            set { this.mNumber = value; }
        }

        #region IsReadOnly

        bool mReadOnly;
        [A2LKeyword("READ_ONLY", IsFlag = true)]
        public bool IsReadOnly
        {
            get { return this.mReadOnly; }
            set { this.mReadOnly = value; }
        }

        #endregion

        #region MemoryLayout
        /// <summary>
        /// Cache for the MemoryLayout getter; it stays null until a search succeeds.
        /// </summary>
        A2LMemoryLayout mMemoryLayout;

		/// <summary>
		/// Gets the memory layout that holds the address
		/// </summary>
		public A2LMemoryLayout MemoryLayout
		{
			get
			{
                // A null cache triggers the search, so if no layout matches the address, every
                // later get searches again. Once set, the cached layout is kept even if Address
                // changes afterwards.
                if (mMemoryLayout == null)
                {
                    // Expects Parent to be an A2LModule; with any other parent, or none, the
                    // as-cast yields null and the dereference throws NullReferenceException. Each
                    // layout is asked through IsValidAddress whether it covers mAddress.
                    mMemoryLayout = (this.Parent as A2LModule).ModPar.MemoryLayouts.Find(
                        delegate(A2LMemoryLayout memLayout)
                        {
                            return memLayout.IsValidAddress(mAddress);
                        });
                }
                return mMemoryLayout;
			}
		}
		#endregion

        #endregion
    }
}
