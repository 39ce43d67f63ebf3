/*
 * Pairs a MeasurementList started on a CCPConnection with the DAQ list built for it (null until
 * InitDAQ has run).
 */
namespace MAT.Comm.CCP
{
   public class CCPMeasurementList
   {
      public MeasurementList MeasurementList;
      public DAQList DAQList;
   }
}
