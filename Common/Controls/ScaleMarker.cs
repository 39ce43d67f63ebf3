/*
 * One tick on a scale: its position in both units and its kind. From outside the values are
 * read-only; scalers in the same assembly write the internal fields directly, while MarkerType can
 * be set by anyone.
 */
namespace Common.Controls
{
    public class ScaleMarker : IScaleMarker
    {
        #region IScaleMarker Members
        internal double mPhysicalValue;
        public double PhysicalValue
        {
            get { return this.mPhysicalValue; }
        }

        internal double mLogicalValue;
        public double LogicalValue
        {
            get { return this.mLogicalValue; }
        }

        protected ScaleMarkerTypeKind mMarkerType;
        public ScaleMarkerTypeKind MarkerType
        {
            get
            {
                return this.mMarkerType;
            }
            set
            {
                this.mMarkerType = value;
            }
        }
        #endregion
    }
}
