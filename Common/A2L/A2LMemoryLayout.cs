/*
 * Holds one MEMORY_LAYOUT entry: program type, start address, size and five offsets, read as eight
 * positional values, with range checks on addresses. The five offset parameters are write-only
 * properties that store into the Offset array, so readers use Offset[0] to Offset[4].
 */
namespace Common.A2L
{
    [A2LAttribute("MEMORY_LAYOUT", 8)]
    public class A2LMemoryLayout : A2LElement
    {
        private eA2LPrgType mPrgType;
        private int mAddress;
        private int mSize;
        private int[] mOffset = new int[5];

        [A2LParameterAttribute(0)]
        public eA2LPrgType PrgType
        {
            get { return mPrgType; }
            set { mPrgType = value; }
        }

        [A2LParameterAttribute(1)]
        public int Address
        {
            get { return mAddress; }
            set { mAddress = value; }
        }

        [A2LParameterAttribute(2)]
        public int Size
        {
            get { return mSize; }
            set { mSize = value; }
        }

        /// <summary>
        /// The Offset0 to Offset4 setters write through this property, so any array assigned here
        /// must have at least five entries.
        /// </summary>
        public int[] Offset
        {
            get { return mOffset; }
            set { mOffset = value; }
        }

        [A2LParameterAttribute(3)]
        public int Offset0
        {
            set { Offset[0] = value; }
        }

        [A2LParameterAttribute(4)]
        public int Offset1
        {
            set { Offset[1] = value; }
        }

        [A2LParameterAttribute(5)]
        public int Offset2
        {
            set { Offset[2] = value; }
        }

        [A2LParameterAttribute(6)]
        public int Offset3
        {
            set { Offset[3] = value; }
        }

        [A2LParameterAttribute(7)]
        public int Offset4
        {
            set { Offset[4] = value; }
        }

        /// <summary>
        /// Any program type other than PRG_DATA counts as read-only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return (mPrgType != eA2LPrgType.PRG_DATA);
            }
        }

        /// <summary>
        /// Half-open range: with Address 0x1000 and Size 0x100, 0x10FF is inside and 0x1100 is not.
        /// </summary>
        public bool IsValidAddress(int address)
        {
            return ((mAddress <= address) && (address < mAddress + mSize));
        }

        /// <summary>
        /// True when the whole block fits. At 0x10F0 with that layout, a size of 0x10 ends exactly
        /// at 0x1100 and passes; a size of 0x11 does not.
        /// </summary>
        public bool IsValidAddress(int address, int size)
        {
            return ((mAddress <= address) && !(address + size > mAddress + mSize));
        }
    }
}
