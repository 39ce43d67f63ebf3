/*
 * Scans one channel's samples for a plot range: GetMinMax advances the shared index mIndex from
 * its current sample until the next sample's position reaches ToPosition or the data ends. It
 * tracks raw minimum and maximum values and converts them to physical values through the channel's
 * quantisation. Calls run in sequence, each resuming where the last stopped.
 */
using Common;
using System;
using Common.Controls;
using MAT.Document;

namespace MAT.Data.DarabFileBin
{
   class DataPairLinear : DataPair
   {
      internal DataPairLinear(IDataChannel channel, AxisKind axisKind) : base(channel, axisKind) { }


      public override bool GetMinMax(double ToPosition, ref sMinMax minMax)
      {
         bool lastSample = false;
         double rawValue, minRawValue, maxRawValue;
         sLocalSample lastIndex, minIndex, maxIndex;

         lastIndex = mIndex;
         maxIndex = minIndex = mIndex;
         // Seeding from the starting sample means a scan that stops at once reports that sample as
         // first, last, minimum and maximum.
         rawValue = minRawValue = maxRawValue = mChannel.RawValues(mIndex);

         //start position
         minMax.First = mValue;
         minMax.FirstPosition = mGetPosition(mIndex);

         while (true)
         {
            //last sample
            if (mIndex >= mChannel.Samples - 1)
            {
               lastSample = true;
               lastIndex = mIndex;
               break;
            }

            mIndex++;

            //samples inside
            if (mGetPosition(mIndex) >= ToPosition)
            {
               // mIndex stays on the first sample at or past ToPosition, so the next call starts
               // there. rawValue still holds the previous sample, matching lastIndex.
               lastIndex = mIndex - 1;
               break;
            }

            rawValue = mChannel.RawValues(mIndex);
            if (rawValue < minRawValue) { minRawValue = rawValue; minIndex = Index; }
            else if (maxRawValue < rawValue) { maxRawValue = rawValue; maxIndex = Index; }
         }

         //end position
         minMax.Last = mChannel.Quantisation.ToPhysical(rawValue);
         minMax.LastPosition = mGetPosition(lastIndex);

         //min value
         minMax.Min = mChannel.Quantisation.ToPhysical(minRawValue);
         minMax.MinPosition = mGetPosition(minIndex);

         //max value
         minMax.Max = mChannel.Quantisation.ToPhysical(maxRawValue);
         minMax.MaxPosition = mGetPosition(maxIndex);

         OnIndexChanged();
         return lastSample;
      }
   }
}
