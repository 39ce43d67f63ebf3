/*
 * Computes and caches the tick marks of a linear scale from the two ranges and MinMarkerDistance.
 * The logical minimum distance is converted to a physical step, which is rounded up to a table
 * value times a power of ten. Main marks then go at multiples of that step, with zero, four or
 * nine sub marks between them. Markers, MarkerCount and CalculatedDistance compute on first read,
 * and the range hooks clear the cache so the next read recomputes. MarkerDivisionStyle chooses the
 * table of allowed mantissas.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Common.Controls
{
    /// <summary>
    /// Converts physical values to logical values
    /// </summary>
    public class LinearScaler : Scaler
    {
        #region Variables
        /// <summary>
        /// Cached result of CalculateMarkers; null means not yet computed or cleared by a range
        /// change.
        /// </summary>
        protected IScaleMarker[] mMarkerList;
        protected Orientation mOrientation;
        protected MarkerDivisionStyleKind mMarkerDivisionStyle;
        /// <summary>
        /// The built-in tables ascend and end at 1.0; CalculateMarkers takes the first entry
        /// greater than the step's mantissa.
        /// </summary>
        protected double[] mMarkerDivisionTable;

        double mCalculatedDistance;
        #endregion

        #region Ctor
        /// <summary>
        /// The field starts at None, so this assignment counts as a change: the setter fills the
        /// Normal table and raises ScalerChanged.
        /// </summary>
        public LinearScaler()
        {
            MarkerDivisionStyle = MarkerDivisionStyleKind.Normal;
        }

        public LinearScaler(double minLogical, double maxLogical, double minMarkerDistance)
            :
            base(minLogical, maxLogical, minMarkerDistance)
        {
            MarkerDivisionStyle = MarkerDivisionStyleKind.Normal;
        }
        #endregion

        #region Overrides
        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {//free managed resources
                mMarkerList = null;
                mMarkerDivisionTable = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties
        public MarkerDivisionStyleKind MarkerDivisionStyle
        {
            get { return mMarkerDivisionStyle; }
            set 
            {
                if (mMarkerDivisionStyle != value)
                {
                    mMarkerDivisionStyle = value;
                    // None and UserDefine have no case here, so the previous table is kept; after
                    // switching to UserDefine the table of the earlier style stays until a new one
                    // is assigned.
                    switch (mMarkerDivisionStyle)
                    {
                        case MarkerDivisionStyleKind.Normal:
                            mMarkerDivisionTable = new double[] { 0.1, 0.2, 0.5, 1.0 };
                            break;
                        case MarkerDivisionStyleKind.Quarter:
                            mMarkerDivisionTable = new double[] { 0.1, 0.2, 0.25, 0.5, 1.0 };
                            break;
                        case MarkerDivisionStyleKind.Full:
                            mMarkerDivisionTable = new double[] { 0.1, 1.0 };
                            break;
                    }
                    mMarkerList = null;
                    OnScalerChanged();
                }
            }
        }
        [RuntimeProperty]
        public double[] MarkerDivisionTable
        {
            get { return mMarkerDivisionTable; }
            set 
            {
                if (mMarkerDivisionStyle != MarkerDivisionStyleKind.UserDefine)
                    throw new Exception("MarkerDivisionTable can only set if MarkerDivisionStyle is 'UserDefine'");
                mMarkerDivisionTable = value;
                mMarkerList = null;
                OnScalerChanged();
            }
        }
        [RuntimeProperty]
        public override IEnumerable<IScaleMarker> Markers
        {
            get
            {
                CalculateMarkers();
                return mMarkerList;
            }
        }
        [RuntimeProperty]
        public int MarkerCount
        {
            get
            {
                CalculateMarkers();
                return mMarkerList == null ? 0 : mMarkerList.Length;
            }
        }
        [RuntimeProperty]
        public IScaleMarker this[int index]
        {
            get
            {
                // Does not call CalculateMarkers: until Markers or MarkerCount has been read, and
                // again after a range change, it returns null for every index.
                if (mMarkerList == null)
                    return null;
                if (index < 0 || index >= mMarkerList.Length)
                    throw new Exception("Scale::this[int index] -> index is out of range");
                return mMarkerList[index];
            }
        }
        public double CalculatedDistance
        {
            get 
            {
                CalculateMarkers();
                return mCalculatedDistance; 
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Works in four steps: it rounds the minimum distance to a step, picks the sub mark count,
        /// walks the main positions, then copies the list into the array. When MinMarkerDistance is
        /// not positive it returns early, so Markers stays null and MarkerCount 0.
        /// </summary>
        public void CalculateMarkers()
        {
            #region Initial Check
            //already calculated
            if (mMarkerList != null) return;
            //base init state
            if (MinMarkerDistance <= 0) return;
            #endregion

            #region inits
            if (mMarkerDivisionTable == null)
                throw new Exception("METHOD=\"LinearScaler::CalculateMarkers()\" MESSAGE = \"MarkerDivisionTable is NULL, set a standard or fill userdefined list with items\"");
            sRange physicalRange = PhysicalRange;

            double physicalDist = physicalRange.Range;
            #endregion

            #region Calculate base unit
            double distanceBase = 1;
            double distanceExp = 0;
            double distancelogFloat = 0;

            if (Math.Abs(physicalDist) > 0)
            {// a PhysicalRange of zero will result in a distance of 1
                // Example with physical Range 100, logical Range 500 and MinMarkerDistance 18.5:
                // distance is 3.7, Log10 0.568 truncates to 0, the mantissa 3.7 exceeds 1 and
                // becomes 0.37 with exponent 1. In the Normal table 0.5 is the first entry above
                // 0.37, so the step is 0.5*10 = 5 physical. For 0.037 the exponent is -1, the
                // mantissa 0.37 and the step 0.05.
                double distance = LogicalRangeToPhysical(MinMarkerDistance);
                distancelogFloat = Math.Log10(distance);
                distanceExp = Math.Truncate(distancelogFloat);
                double distanceMantisse = distance * Math.Pow(10, -distanceExp);
                // work-around rounding errors
                if (distanceMantisse > 1)
                {
                    // Truncate rounds toward zero, so after this shift the mantissa of any
                    // positive distance lies in (0.1, 1]; a mantissa of exactly 1, as for 10, is
                    // above no Normal entry and keeps base 1.
                    distanceMantisse /= 10;
                    distanceExp += 1;
                }
                distanceBase = 1;
                for (int i = 0; i < mMarkerDivisionTable.Length; i++)
                {
                    if (distanceMantisse < mMarkerDivisionTable[i])
                    {
                        distanceBase = mMarkerDivisionTable[i];
                        break;
                    }
                }
            }

            mCalculatedDistance = distanceBase * Math.Pow(10, distanceExp);
            double logicalDistance = PhysicalRangeToLogical(mCalculatedDistance);
            // Sub marks per step come from the step's logical length: above 40 gives 9, above 20
            // gives 4, otherwise none. In the example a step of 5 physical is 25 logical, so there
            // are 4 sub marks spaced 25/5 = 5 apart.
            int subMarkerCount = 0;
            if (logicalDistance > 40)
                subMarkerCount = 9;
            else if (logicalDistance > 20)
                subMarkerCount = 4;
            else
                subMarkerCount = 0;

            #endregion

            #region Calculate Marker
            // The first main position is PhysicalMin rounded down to a multiple of the step. With
            // PhysicalMin 3, PhysicalMax 100 and step 5 it is 0, and markerCount = ceil(100/5) =
            // 20, so the loop visits 21 positions, 0 to 100.
            double actualMin = Math.Floor(PhysicalMin / mCalculatedDistance) * mCalculatedDistance;
            double actualMax = PhysicalMax;
            int markerCount = (int)Math.Ceiling((actualMax - actualMin) / mCalculatedDistance);

            double logicalSubMarkerDistance = logicalDistance / (subMarkerCount + 1);

            List<IScaleMarker> markers = new List<IScaleMarker>();
            markers.Capacity = Math.Max(0, markerCount + (markerCount - 1) * subMarkerCount);//for every main marker there is a submarker

            for (int actmark = 0; actmark < (markerCount + 1); actmark++)
            {
                ScaleMarker mainMarker = new ScaleMarker();
                mainMarker.mPhysicalValue = actualMin + actmark * mCalculatedDistance;
                mainMarker.mLogicalValue = PhysicalToLogical(mainMarker.mPhysicalValue);

                // A position outside the logical range, such as 0 when PhysicalMin is 3, is not
                // added but still anchors the sub marks that follow it.
                if (LogicalRange.Contains(mainMarker.mLogicalValue))
                {
                    // Primary depends on the loop index, not on what was added: only positions 0
                    // and markerCount can be Primary, and all other main marks are Secondary.
                    if (actmark == 0 || actmark == markerCount)
                        mainMarker.MarkerType = ScaleMarkerTypeKind.Primary;
                    else
                        mainMarker.MarkerType = ScaleMarkerTypeKind.Secondary;

                    markers.Add(mainMarker);
                }
                if (actmark < markerCount)
                {
                    for (int actsub = 0; actsub < subMarkerCount; actsub++)
                    {
                        // Sub marks step in logical units from the main mark's logical value and
                        // are converted back to physical; the last main position gets none.
                        double logicalValue = mainMarker.mLogicalValue + (actsub + 1) * logicalSubMarkerDistance;
                        if (LogicalRange.Contains(logicalValue))
                        {
                            ScaleMarker subMarker = new ScaleMarker();

                            subMarker.mLogicalValue = logicalValue;
                            subMarker.mPhysicalValue = LogicalToPhysical(subMarker.mLogicalValue);
                            // With nine sub marks the fifth (actsub 4) lies halfway between main
                            // marks and becomes Temporary; all others are Tertiary.
                            if (subMarkerCount == 9)
                            {
                                if (actsub == (subMarkerCount / 2))
                                    subMarker.MarkerType = ScaleMarkerTypeKind.Temporary;
                                else
                                    subMarker.MarkerType = ScaleMarkerTypeKind.Tertiary;
                            }
                            else
                                subMarker.MarkerType = ScaleMarkerTypeKind.Tertiary;

                            markers.Add(subMarker);
                        }
                    }
                }
            }
            #endregion

            #region Copy Markers to Field
            int cnt = 0;
            if (mMarkerList != null)
                mMarkerList = null;

            mMarkerList = new IScaleMarker[markers.Count];
            foreach (IScaleMarker marker in markers)
                mMarkerList[cnt++] = marker;
            markers.Clear();
            markers = null;

            #endregion
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// base.Clone creates the instance through the parameterless constructor, which already
        /// sets the Normal table; the style, a copy of the table and the orientation are then
        /// written over it. The marker cache is not copied, so the clone computes its marks on
        /// first read.
        /// </summary>
        public override object Clone()
        {
            var ret = (LinearScaler)base.Clone();
            ret.mMarkerDivisionStyle = this.mMarkerDivisionStyle;
            ret.mMarkerDivisionTable = (double[])this.MarkerDivisionTable.Clone();
            ret.mOrientation = this.mOrientation;
            return ret;
        }
        #endregion

        #region Scaler Overrides
        /// <summary>
        /// Clears the cache before the event is raised, so a handler that reads Markers gets marks
        /// for the new range.
        /// </summary>
        protected override void OnLogicalRangeChanged()
        {
            mMarkerList = null;
            base.OnLogicalRangeChanged();
        }
        protected override void OnPhysicalRangeChanged()
        {
            mMarkerList = null;
            base.OnPhysicalRangeChanged();
        }
        #endregion
    }
}
