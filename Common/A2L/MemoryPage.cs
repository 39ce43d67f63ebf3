/*
 * Keeps a byte buffer mirroring one memory layout region and translates device addresses to buffer
 * offsets by subtracting the layout's base Address. Every access is first range-checked through
 * the layout's IsValidAddress. Failed reads return zero or null, and failed writes return false.
 * ReadRaw and WriteRaw select the typed accessor from an eA2LDataType value. Multi-byte reads
 * reinterpret the stored bytes in the host's native byte order through pinned pointers.
 */
namespace Common.A2L
{
    public partial class MemoryPage
    {
        /// <summary>
        /// Supplies the base address, size, read-only flag and range checks that every accessor
        /// relies on.
        /// </summary>
        A2LMemoryLayout mMemoryLayout;
        /// <summary>
        /// Index 0 corresponds to device address mMemoryLayout.Address.
        /// </summary>
        byte[] mData;

        public MemoryPage(A2LMemoryLayout memoryLayout)
        {
            mMemoryLayout = memoryLayout;
            // The buffer starts zero-filled at the layout's size, so reads return zeros until data
            // is put.
            mData = new byte[mMemoryLayout.Size];
        }

        public A2LMemoryLayout A2LMemoryLayout
        {
            get { return mMemoryLayout; }
        }

        public bool ReadOnly
        {
            get { return mMemoryLayout.ReadOnly; }
        }

        public bool IsValidAddress(int address)
        {
            return mMemoryLayout.IsValidAddress(address);
        }

        public bool IsValidAddress(int address, int size)
        {
            return mMemoryLayout.IsValidAddress(address, size);
        }

        public int DeviceAddress
        {
            get { return mMemoryLayout.Address; }
        }

        public int DeviceSize
        {
            get { return mMemoryLayout.Size; }
        }

        public byte[] Data
        {
            get { return mData; }
            // An array of the wrong length is silently ignored. An accepted array is stored by
            // reference, so the caller's later edits to it show up here.
            set { if (value.Length == DeviceSize) mData = value; }
        }

        public byte[] GetData(int address, int size)
        {
            // Returns null rather than throwing when any part of the range lies outside the page.
            if (!IsValidAddress(address, size))
                return null;

            byte[] toArray = new byte[size];
            // For example, with base 0x1000, a call with address 0x1010 and size 4 copies
            // mData[0x10..0x13].
            System.Array.Copy(mData, address - mMemoryLayout.Address, toArray, 0, size);
            return toArray;
        }

        /// <summary>
        /// Only the source range is validated. Array.Copy throws if toArray cannot hold size bytes
        /// from toOffset onward.
        /// </summary>
        public bool CopyData(int fromAddress, int size, byte[] toArray, int toOffset)
        {
            if (!IsValidAddress(fromAddress, size))
                return false;

            System.Array.Copy(mData, fromAddress - mMemoryLayout.Address, toArray, toOffset, size);
            return true;
        }

        public bool PutData(int address, byte[] data)
        {
            if (!IsValidAddress(address, data.Length))
                return false;

            System.Array.Copy(data, 0, mData, address - mMemoryLayout.Address, data.Length);
            return true;
        }

        /// <summary>
        /// Here address is the device address of data[0]. Only data[offset..offset+size) is
        /// written, landing at address+offset. With base 0x1000, address 0x1000, offset 8 and size
        /// 4, data[8..11] goes to mData[8..11].
        /// </summary>
        public bool PutData(int address, byte[] data, int offset, int size)
        {
            if (!IsValidAddress(address + offset, size))
                return false;

            System.Array.Copy(data, offset, mData, address - mMemoryLayout.Address + offset, size);
            return true;
        }

        /// <summary>
        /// Casting the double to an integer type truncates toward zero, so 3.7 written as UBYTE
        /// stores 3. Out-of-range values are cast unchecked. The result is true only if the chosen
        /// writer reports success.
        /// </summary>
        public bool WriteRaw(eA2LDataType dataType, int address, double rawValue)
        {
            bool bRet;
            switch (dataType)
            {
                case eA2LDataType.UBYTE:
                    bRet = WriteUInt8(address, (byte)rawValue);
                    break;
                case eA2LDataType.SBYTE:
                    bRet = WriteInt8(address, (sbyte)rawValue);
                    break;
                case eA2LDataType.UWORD:
                    bRet = WriteUInt16(address, (ushort)rawValue);
                    break;
                case eA2LDataType.SWORD:
                    bRet = WriteInt16(address, (short)rawValue);
                    break;
                case eA2LDataType.ULONG:
                    bRet = WriteUInt32(address, (uint)rawValue);
                    break;
                case eA2LDataType.SLONG:
                    bRet = WriteInt32(address, (int)rawValue);
                    break;
                case eA2LDataType.FLOAT32_IEEE:
                    bRet = WriteFloat(address, (float)rawValue);
                    break;
                case eA2LDataType.FLOAT64_IEEE:
                    bRet = WriteDouble(address, rawValue);
                    break;
                // NotSet and the mask or kind members are not writable types, so they fail.
                default:
                    bRet = false;
                    break;
            }
            return bRet;
        }

        /// <summary>
        /// Returns false both for an out-of-range address and for a byte that already holds v. A
        /// true result therefore means the buffer actually changed.
        /// </summary>
        public bool WriteUInt8(int address, byte v)
        {
            if (!IsValidAddress(address, 1))
                return false;
            if (mData[address - mMemoryLayout.Address] == v)
                return false;

            mData[address - mMemoryLayout.Address] = v;
            return true;
        }

        /// <summary>
        /// The sbyte is reinterpreted as a byte, so -1 is stored as 0xFF.
        /// </summary>
        public bool WriteInt8(int address, sbyte v)
        {
            return WriteUInt8(address, (byte)v);
        }

        public bool WriteInt16(int address, short v)
        {
            return WriteUInt16(address, (ushort)v);
        }

        public bool WriteInt32(int address, int v)
        {
            return WriteUInt32(address, (uint)v);
        }

        /// <summary>
        /// Widens every type to double. An unsupported type yields 0, which callers cannot tell
        /// apart from a stored zero.
        /// </summary>
        public double ReadRaw(eA2LDataType dataType, int address)
        {
            double dRet;
            switch (dataType)
            {
                case eA2LDataType.UBYTE:
                    dRet = ReadUInt8(address);
                    break;
                case eA2LDataType.SBYTE:
                    dRet = ReadInt8(address);
                    break;
                case eA2LDataType.UWORD:
                    dRet = ReadUInt16(address);
                    break;
                case eA2LDataType.SWORD:
                    dRet = ReadInt16(address);
                    break;
                case eA2LDataType.ULONG:
                    dRet = ReadUInt32(address);
                    break;
                case eA2LDataType.SLONG:
                    dRet = ReadInt32(address);
                    break;
                case eA2LDataType.FLOAT32_IEEE:
                    dRet = ReadFloat(address);
                    break;
                case eA2LDataType.FLOAT64_IEEE:
                    dRet = ReadDouble(address);
                    break;
                default:
                    dRet = (double)0;
                    break;
            }
            return dRet;
        }

        public byte ReadUInt8(int address)
        {
            // An out-of-range read returns 0 instead of failing.
            if (!IsValidAddress(address, 1))
                return (byte)0;
            return mData[address - mMemoryLayout.Address];
        }

        public sbyte ReadInt8(int address)
        {
            return (sbyte)ReadUInt8(address);
        }

        public unsafe ushort ReadUInt16(int address)
        {
            if (!IsValidAddress(address, 2))
                return (ushort)0;

            // Pinning keeps the array in place while the pointer is used. No byte swapping
            // happens: bytes 0x34 0x12 read as 0x1234 on a little-endian host.
            fixed (byte* p = mData)
            {
                return *((ushort*)&p[address - mMemoryLayout.Address]);
            }
        }

        public short ReadInt16(int address)
        {
            // The unsigned result is reinterpreted, so 0xFFFF becomes -1.
            return (short)ReadUInt16(address);
        }

        public unsafe uint ReadUInt32(int address)
        {
            if (!IsValidAddress(address, 4))
                return (uint)0;

            fixed (byte* p = mData)
            {
                return *((uint*)&p[address - mMemoryLayout.Address]);
            }
        }

        public int ReadInt32(int address)
        {
            return (int)ReadUInt32(address);
        }

        /// <summary>
        /// Reads the four bytes as an IEEE single in the host's byte order.
        /// </summary>
        public unsafe float ReadFloat(int address)
        {
            if (!IsValidAddress(address, 4))
                return 0;

            fixed (byte* p = mData)
            {
                return *((float*)&p[address - mMemoryLayout.Address]);
            }
        }

        /// <summary>
        /// Needs eight valid bytes from address. A shorter remainder of the page returns 0.
        /// </summary>
        public unsafe double ReadDouble(int address)
        {
            if (!IsValidAddress(address, 8))
                return 0;

            fixed (byte* p = mData)
            {
                return *((double*)&p[address - mMemoryLayout.Address]);
            }
        }
    }
}
