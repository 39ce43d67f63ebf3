/*
 * One received DAQ packet: the ODT number, the ODT's data bytes, the time of arrival in ms since
 * the measurement started, and the CAN id it came with. A packet of size n is [ODT#][n-1 bytes],
 * so Data holds n-1 bytes.
 */
namespace MAT.Comm.CCP
{
   using System;

   public class CCPMeasurementData
   {
      public Byte ODTNr;
      public Byte[] Data;
      public Int64 TimeStamp;
      public UInt16 CANId;

      public CCPMeasurementData(Byte n)
      {
         Data = new Byte[n - 1];
      }
   }
}
