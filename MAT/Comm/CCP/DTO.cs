/*
 * One CCP reply packet (Data Transmit Object) of the connection's packet size n:
 * [PID][ERR][CTR][d0 .. d(n-4)]. The indexer and the Read/Copy helpers address the data bytes,
 * so index 0 is the byte after CTR. Multi-byte values are little-endian.
 */
namespace MAT.Comm.CCP
{
   using System;

   public class DTO
   {
      public Byte[] mData;

      public DTO(Byte n)
      {
         mData = new Byte[n];
      }

      // Data byte i
      public Byte this[Int32 i]
      {
         get { return mData[3 + i]; }
         set { mData[3 + i] = value; }
      }

      // Number of data bytes
      public Int32 Length
      {
         get { return mData.Length - 3; }
      }

      public Int32 ReadInt32(Int32 i)
      {
         return this[i] | (this[i + 1] << 8) | (this[i + 2] << 16) | (this[i + 3] << 24);
      }

      // Copies count data bytes, from data byte i on, into dst from dstOffset on
      public void CopyTo(Int32 i, Byte[] dst, Int32 dstOffset, Int32 count)
      {
         Array.Copy(mData, 3 + i, dst, dstOffset, count);
      }
   }
}
