namespace Common.A2L
{
  /// <summary>
  /// MemoryBuffer provides functions to read and set values in a byte array.
  /// </summary>
  public static partial class MemoryBuffer
  {
    #region GetData/PutData

    /// <summary>
    /// Returns a copy, so changes to the result do not affect the buffer. Array.Copy throws if the
    /// range is out of bounds.
    /// </summary>
    public static byte[] GetData(byte[] data, int index, int length)
    {
      byte[] values = new byte[length];
      System.Array.Copy(data, index, values, 0, length);
      return values;
    }
    public static void PutData(byte[] data, int index, byte[] putData)
    {
      System.Array.Copy(putData, 0, data, index, putData.Length);
    }
    #endregion

    #region WriteRaw
    /// <summary>
    /// Casts from double truncate toward zero; out-of-range values for integer types give
    /// unspecified results in an unchecked context. Unknown data types return false and leave the
    /// buffer unchanged.
    /// </summary>
    public static bool WriteRaw(byte[] data, eA2LDataType dataType, int index, double rawValue)
    {
      switch (dataType)
      {
        case eA2LDataType.UBYTE: return WriteUInt8(data, index, (byte)rawValue);
        case eA2LDataType.SBYTE: return WriteInt8(data, index, (sbyte)rawValue);
        case eA2LDataType.UWORD: return WriteUInt16(data, index, (ushort)rawValue);
        case eA2LDataType.SWORD: return WriteInt16(data, index, (short)rawValue);
        case eA2LDataType.ULONG: return WriteUInt32(data, index, (uint)rawValue);
        case eA2LDataType.SLONG: return WriteInt32(data, index, (int)rawValue);
        case eA2LDataType.FLOAT32_IEEE: return WriteFloat(data, index, (float)rawValue);
        case eA2LDataType.FLOAT64_IEEE: return WriteDouble(data, index, rawValue);
      };
      return false;
    }
    /// <summary>
    /// Writes a 8bit value to data array.
    /// The byte order of a 8bit variable is unimportant.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    /// <param name="v">byte which should be written to array</param>
    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteUInt8(byte[] data, int index, byte v)
    {
      // Writing the same value reports no change, which lets callers detect real edits.
      if (data[index] == v)
        return false;
      data[index] = v;
      return true;
    }
    /// <summary>
    /// Writes a 8bit value to data array.
    /// The byte order of a 8bit variable is unimportant.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    /// <param name="v">sbyte which should be written to array</param>
    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteInt8(byte[] data, int index, sbyte v)
    {
      // The cast keeps the bit pattern, so -1 is stored as 0xFF.
      return WriteUInt8(data, index, (byte)v);
    }
    /// <summary>
    /// Writes a 16bit value to data array.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    /// <param name="v">short which should be written to array</param>
    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteInt16(byte[] data, int index, short v)
    {
      return WriteUInt16(data, index, (ushort)v);
    }
    /// <summary>
    /// Writes a 32bit value to data array.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    /// <param name="v">int which should be written to array</param>
    /// <returns>true if value changed, false if value was the same</returns>
    public static bool WriteInt32(byte[] data, int index, int v)
    {
      return WriteUInt32(data, index, (uint)v);
    }
    #endregion

    #region ReadRaw
    /// <summary>
    /// Unknown data types read as 0.0, which cannot be told apart from a stored zero.
    /// </summary>
    public static double ReadRaw(byte[] data, eA2LDataType dataType, int index)
    {
      switch (dataType)
      {
        case eA2LDataType.UBYTE: return ReadUInt8(data, index);
        case eA2LDataType.SBYTE: return ReadInt8(data, index);
        case eA2LDataType.UWORD: return ReadUInt16(data, index);
        case eA2LDataType.SWORD: return ReadInt16(data, index);
        case eA2LDataType.ULONG: return ReadUInt32(data, index);
        case eA2LDataType.SLONG: return ReadInt32(data, index);
        case eA2LDataType.FLOAT32_IEEE: return ReadFloat(data, index);
        case eA2LDataType.FLOAT64_IEEE: return ReadDouble(data, index);
      };
      return 0.0;
    }
    /// <summary>
    /// Reads a 8bit value to data array.
    /// The byte order of a 8bit variable is unimportant.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    public static byte ReadUInt8(byte[] data, int index)
    {
      return data[index];
    }
    /// <summary>
    /// Reads a 8bit value to data array.
    /// The byte order of a 8bit variable is unimportant.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    public static sbyte ReadInt8(byte[] data, int index)
    {
      return (sbyte)ReadUInt8(data, index);
    }
    /// <summary>
    /// Reads a 16bit value to data array. Respects computer byte order.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    public static unsafe ushort ReadUInt16(byte[] data, int index)
    {
      CheckReadRange(data, index, sizeof(ushort));
      fixed (byte* p = data)
      {
        return *((ushort*)&p[index]);
      }
    }
    /// <summary>
    /// Reads a 16bit value to data array. Respects computer byte order.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    public static short ReadInt16(byte[] data, int index)
    {
      // The cast keeps the bit pattern, so 0xFFFF reads as -1.
      return (short)ReadUInt16(data, index);
    }
    /// <summary>
    /// Reads a 32bit value from data array. Respects computer byte order.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    public static unsafe uint ReadUInt32(byte[] data, int index)
    {
      CheckReadRange(data, index, sizeof(uint));
      fixed (byte* p = data)
      {
        return *((uint*)&p[index]);
      }
    }
    /// <summary>
    /// Reads a 32bit value from data array. Respects computer byte order.
    /// </summary>
    /// <param name="data">byte array</param>
    /// <param name="index">element index</param>
    public static int ReadInt32(byte[] data, int index)
    {
      return (int)ReadUInt32(data, index);
    }

    /// <summary>
    /// Reads 4 bytes as an IEEE single-precision float in native byte order.
    /// </summary>
    public static unsafe float ReadFloat(byte[] data, int index)
    {
      CheckReadRange(data, index, sizeof(float));
      fixed (byte* p = data)
      {
        return *((float*)&p[index]);
      }
    }

    public static unsafe double ReadDouble(byte[] data, int index)
    {
      CheckReadRange(data, index, sizeof(double));
      fixed (byte* p = data)
      {
        return *((double*)&p[index]);
      }
    }

    /// <summary>
    /// Bounds check needed before pointer reads, which have no runtime index check. Written as
    /// index &gt; Length - size, it avoids overflow in index + size.
    /// </summary>
    private static void CheckReadRange(byte[] data, int index, int size)
    {
      if (index < 0 || index > data.Length - size)
        throw new System.IndexOutOfRangeException();
    }
    #endregion
  }
}
