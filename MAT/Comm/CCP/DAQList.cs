/*
 * One CCP DAQ list as CCPConnection.InitDAQ builds it from a MeasurementList: the list number,
 * the CAN id of its DTOs, the last ODT used, the event channel and prescaler sent with
 * START_STOP, and one DAQItem per element part. StartStopMode is the START_STOP mode
 * (0 stop, 1 start); bSizeError is set when the unit has fewer ODTs than the list needs.
 */
namespace MAT.Comm.CCP
{
   using System;
   using System.Collections.Generic;

   public class DAQList
   {
      public List<DAQItem> DAQItems;
      public UInt16 CANId;
      public Byte DAQListNr;
      public Byte LastODTNr;
      public Byte EventChannel;
      public UInt16 TransmissonRatePrescaler;
      public Byte StartStopMode;
      public Boolean bSizeError;
   }
}
