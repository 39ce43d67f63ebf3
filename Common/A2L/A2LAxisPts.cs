/*
 * Describes an AXIS_PTS element for the reflection-driven A2L reader. The class attribute names
 * the element keyword and declares ten positional arguments. Each A2LParameter index from 0 to 9
 * tells A2LClassInfo which property fills which argument slot. Three of the slots are late-binding
 * and typed as other A2L elements rather than plain values, and DEPOSIT is bound by keyword
 * instead of by position.
 */
#region Using
#endregion

namespace Common.A2L
{
    /// <summary>
    /// The count 10 sizes A2LClassInfo's parameter table, so it must stay larger than the highest
    /// ParameterIndex used below (9).
    /// </summary>
    [A2LAttribute("AXIS_PTS", 10)]
    public class A2LAxisPts : A2LElement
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

        int mAddress;
        [A2LParameter(2)]
        public int Address
        {
            get { return this.mAddress; }
            set { this.mAddress = value; }
        }
        A2LMeasurement mInputQuantity;
        /// <summary>
        /// Besides late binding, this slot records NO_INPUT_QUANTITY as the null string in its
        /// KeyWordInfo.
        /// </summary>
        [A2LParameter(3, IsLateBinding = true, NullString="NO_INPUT_QUANTITY")]
        public A2LMeasurement InputQuantity
        {
            get { return this.mInputQuantity; }
            set { this.mInputQuantity = value; }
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

        int mMaxAxisPoints;
        [A2LParameter(7)]
        public int MaxAxisPoints
        {
            get { return this.mMaxAxisPoints; }
            set { this.mMaxAxisPoints = value; }
        }

        double mLowerLimit;
        [A2LParameter(8)]
        public double LowerLimit
        {
            get { return this.mLowerLimit; }
            set { this.mLowerLimit = value; }
        }

        double mUpperLimit;
        [A2LParameter(9)]
        public double UpperLimit
        {
            get { return this.mUpperLimit; }
            set { this.mUpperLimit = value; }
        }

        eA2LDeposit mDeposit;
        /// <summary>
        /// Registered in the keyword dictionary under DEPOSIT, so it is matched by name, not by
        /// argument order.
        /// </summary>
        [A2LKeyword("DEPOSIT")]
        public eA2LDeposit Deposit
        {
            get { return this.mDeposit; }
            set { this.mDeposit = value; }
        }

        #endregion
    }
}
