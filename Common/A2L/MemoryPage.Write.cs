namespace Common.A2L
{
    /// <summary>
    /// The multi-byte writers of MemoryPage. Each returns false when the address lies outside
    /// the page or the value is unchanged.
    /// </summary>
    public partial class MemoryPage
    {
        public bool WriteUInt16(int address, ushort v)
        {
            return IsValidAddress(address, 2) && MemoryBuffer.WriteUInt16(mData, address - mMemoryLayout.Address, v);
        }

        public bool WriteUInt32(int address, uint v)
        {
            return IsValidAddress(address, 4) && MemoryBuffer.WriteUInt32(mData, address - mMemoryLayout.Address, v);
        }

        public bool WriteFloat(int address, float v)
        {
            return IsValidAddress(address, 4) && MemoryBuffer.WriteFloat(mData, address - mMemoryLayout.Address, v);
        }

        public bool WriteDouble(int address, double v)
        {
            return IsValidAddress(address, 8) && MemoryBuffer.WriteDouble(mData, address - mMemoryLayout.Address, v);
        }
    }
}
