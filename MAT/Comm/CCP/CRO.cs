/*
 * One CCP command packet (Command Receive Object) of the connection's packet size n:
 * [CMD][CTR][p0 .. p(n-3)]. The indexer and the Read/Write helpers address the parameters, so
 * index 0 is the byte after CTR. Multi-byte values are little-endian.
 */
namespace MAT.Comm.CCP
{
   using System;

   public class CRO
   {
      public Byte[] mData;

      public CRO(Byte n)
      {
         mData = new Byte[n];
      }

      public CCP_Commands CMD
      {
         get { return (CCP_Commands)mData[0]; }
         set { mData[0] = (Byte)value; }
      }

      public Byte CTR
      {
         get { return mData[1]; }
         set { mData[1] = value; }
      }

      // Parameter byte i
      public Byte this[Int32 i]
      {
         get { return mData[2 + i]; }
         set { mData[2 + i] = value; }
      }

      // Number of parameter bytes
      public Int32 Length
      {
         get { return mData.Length - 2; }
      }

      public void WriteInt16(Int32 i, Int16 value)
      {
         this[i] = (Byte)value;
         this[i + 1] = (Byte)(value >> 8);
      }

      public void WriteInt32(Int32 i, Int32 value)
      {
         this[i] = (Byte)value;
         this[i + 1] = (Byte)(value >> 8);
         this[i + 2] = (Byte)(value >> 16);
         this[i + 3] = (Byte)(value >> 24);
      }

      public Int16 ReadInt16(Int32 i)
      {
         return (Int16)(this[i] | (this[i + 1] << 8));
      }

      public Int32 ReadInt32(Int32 i)
      {
         return this[i] | (this[i + 1] << 8) | (this[i + 2] << 16) | (this[i + 3] << 24);
      }

      // Copies count bytes of src, from srcOffset on, into the parameters from parameter i on
      public void CopyFrom(Int32 i, Byte[] src, Int32 srcOffset, Int32 count)
      {
         Array.Copy(src, srcOffset, mData, 2 + i, count);
      }
   }
}
