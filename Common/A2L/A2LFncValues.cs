/*
 * Holds the four positional arguments of a FNC_VALUES element, mapped onto its properties by
 * parameter index 0 to 3 in declaration order, with no keyword-bound properties.
 */
#region Using
#endregion

namespace Common.A2L
{
    /// <summary>
    /// The 4 sizes the parameter table and must exceed the highest index below.
    /// </summary>
    [A2LAttribute("FNC_VALUES", 4)]
    public class A2LFncValues : A2LElement
    {
        #region Properties
        int mPosition;
        [A2LParameter(0)]
        public int Position
        {
            get { return this.mPosition; }
            set { this.mPosition = value; }
        }

        eA2LDataType mDataType;
        [A2LParameter(1)]
        public eA2LDataType DataType
        {
            get { return this.mDataType; }
            set { this.mDataType = value; }
        }

        eA2LIndexMode mIndexMode;
        [A2LParameter(2)]
        public eA2LIndexMode IndexMode
        {
            get { return this.mIndexMode; }
            set { this.mIndexMode = value; }
        }

        eA2LAddrType mAddrType;
        [A2LParameter(3)]
        public eA2LAddrType AddrType
        {
            get { return this.mAddrType; }
            set { this.mAddrType = value; }
        }
        #endregion
    }
}
