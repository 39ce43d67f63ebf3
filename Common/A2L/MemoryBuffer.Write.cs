namespace Common.A2L
{
  /// <summary>
  /// The multi-byte writers of MemoryBuffer, in the computer's byte order like its readers.
  /// </summary>
  public static partial class MemoryBuffer
  {
    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteUInt16(byte[] data, int index, ushort v)
    {
      if (ReadUInt16(data, index) == v)
        return false;
      PutData(data, index, System.BitConverter.GetBytes(v));
      return true;
    }

    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteUInt32(byte[] data, int index, uint v)
    {
      if (ReadUInt32(data, index) == v)
        return false;
      PutData(data, index, System.BitConverter.GetBytes(v));
      return true;
    }

    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteFloat(byte[] data, int index, float v)
    {
      if (ReadUInt32(data, index) == System.BitConverter.ToUInt32(System.BitConverter.GetBytes(v), 0))
        return false;
      PutData(data, index, System.BitConverter.GetBytes(v));
      return true;
    }

    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteDouble(byte[] data, int index, double v)
    {
      if (System.BitConverter.DoubleToInt64Bits(ReadDouble(data, index)) == System.BitConverter.DoubleToInt64Bits(v))
        return false;
      PutData(data, index, System.BitConverter.GetBytes(v));
      return true;
    }
  }
}
