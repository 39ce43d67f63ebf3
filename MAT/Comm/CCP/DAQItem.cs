/*
 * One element of a CCP DAQ list: where it sits (list, ODT, element index in the ODT and byte
 * position in the ODT's data), the device address and size written with WRITE_DAQ, and the
 * measurement part that receives its bytes.
 */
namespace MAT.Comm.CCP
{
   using System;

   public class DAQItem
   {
      public Byte DAQListNr;
      public Byte ODTNr;
      public Byte ODTIndex;
      public Byte ODTPos;
      public Byte ElementSize;
      public UInt32 ElementAddress;
      public IMeasurementElementPart ElementPart;
   }
}
