/*
 * Holds the four positional arguments shared by the AXIS_PTS_X, AXIS_PTS_Y and AXIS_PTS_Z entries.
 * One class carries all three element attributes, each declaring four arguments, and parameter
 * indices 0 to 3 map them onto the properties in declaration order.
 */
#region Using
#endregion

namespace Common.A2L
{
    [A2LAttribute("AXIS_PTS_X", 4)]
    [A2LAttribute("AXIS_PTS_Y", 4)]
    [A2LAttribute("AXIS_PTS_Z", 4)]
    public class A2LAxisPtsXYZ : A2LElement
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

        eA2LIndexOrder mIndexIncr;
        [A2LParameter(2)]
        public eA2LIndexOrder IndexIncr
        {
            get { return this.mIndexIncr; }
            set { this.mIndexIncr = value; }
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
