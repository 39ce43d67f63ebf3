/*
 * Holds one MEMORY_SEGMENT entry: name, comment, program type, memory type, attribute, address,
 * size and five offsets. These are read as twelve positional values in the order of the parameter
 * indices. Enum values are parsed by name ignoring case, and numbers accept 0x hex. The five
 * offset parameters store into the Offsets array through write-only properties.
 */
using System;

namespace Common.A2L
{
    /// <summary>
    /// The 12 matches the parameter indices 0 to 11 below.
    /// </summary>
    [A2LAttribute("MEMORY_SEGMENT", 12)]
    public class A2LMemorySegment : A2LElement, IA2LNamedElement
    {
        private string mName;
        private string mComment;
        private eA2LPrgType mPrgType;
        private eA2LMemoryType mMemoryType;
        private eA2LAttribute mAttribute;
        private int mAddress;
        private int mSize;
        private int[] mOffsets = new int[5];

        [A2LParameterAttribute(0)]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [A2LParameterAttribute(1)]
        public string Comment
        {
            get { return mComment; }
            set { mComment = value; }
        }

        [A2LParameterAttribute(2)]
        public eA2LPrgType PrgType
        {
            get { return mPrgType; }
            set { mPrgType = value; }
        }

        [A2LParameterAttribute(3)]
        public eA2LMemoryType MemoryType
        {
            get { return mMemoryType; }
            set { mMemoryType = value; }
        }

        [A2LParameterAttribute(4)]
        public eA2LAttribute Attribute
        {
            get { return mAttribute; }
            set { mAttribute = value; }
        }

        [A2LParameterAttribute(5)]
        public int Address
        {
            get { return mAddress; }
            set { mAddress = value; }
        }

        [A2LParameterAttribute(6)]
        public int Size
        {
            get { return mSize; }
            set { mSize = value; }
        }

        /// <summary>
        /// Offset0 to Offset4 write straight into the field behind this property, so offsets parsed
        /// later go into whatever array was assigned here. It needs at least five entries.
        /// </summary>
        public int[] Offsets
        {
            get { return mOffsets; }
            set { mOffsets = value; }
        }

        [A2LParameterAttribute(7)]
        public int Offset0
        {
            set { mOffsets[0] = value; }
        }

        [A2LParameterAttribute(8)]
        public int Offset1
        {
            set { mOffsets[1] = value; }
        }

        [A2LParameterAttribute(9)]
        public int Offset2
        {
            set { mOffsets[2] = value; }
        }

        [A2LParameterAttribute(10)]
        public int Offset3
        {
            set { mOffsets[3] = value; }
        }

        [A2LParameterAttribute(11)]
        public int Offset4
        {
            set { mOffsets[4] = value; }
        }
    }
}
