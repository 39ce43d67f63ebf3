/*
 * A scale whose marks are added by hand at fixed physical positions instead of being computed.
 * Whenever a range changes or ScalerChanged would be raised, UpdateMarkers recomputes each mark's
 * logical value from its physical one. It then raises ScalerChanged, but only while at least one
 * mark exists. AddMarker and RemoveMarker keep the array exactly as long as the mark count, and
 * later marks move down one index when an earlier one is removed.
 */
using System;
using System.Collections.Generic;

namespace Common.Controls
{
    public class StaticScaler : Scaler
    {
        #region Variables
        protected ScaleMarker[] mMarkerList;
        protected OrientationKind mOrientation;
        protected ScaleMarkerDrawStyle mScaleStyle = new ScaleMarkerDrawStyle();
        protected double[] mMarkerDivisionTable;
        #endregion

        #region Ctor
        public StaticScaler()
        { }

        public StaticScaler(double minLogical, double maxLogical, double minMarkerDistance)
            :
            base(minLogical, maxLogical, minMarkerDistance)
        {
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

        #region ICloneable Members
        /// <summary>
        /// Array.Clone copies references, so both scalers hold the same ScaleMarker objects and a
        /// logical update in either shows in both.
        /// </summary>
        public override object Clone()
        {
            return new StaticScaler()
            {
                mMarkerList = this.mMarkerList == null ? null : (ScaleMarker[])this.mMarkerList.Clone(),
                mOrientation = this.mOrientation,
            };
        }
        #endregion

        #region Properties
        public override IEnumerable<IScaleMarker> Markers
        {
            get { return mMarkerList; }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Grows the array by one and appends, then goes through OnScalerChanged, which fills in
        /// the new mark's logical value; returns the index of the new mark.
        /// </summary>
        public int AddMarker(ScaleMarker newMarker)
        {
            if (mMarkerList == null)
            {
                mMarkerList = new ScaleMarker[1];
            }
            else
            {
                Array.Resize(ref mMarkerList, mMarkerList.Length + 1);
            }
            mMarkerList[mMarkerList.Length - 1] = newMarker;
            OnScalerChanged();
            return mMarkerList.Length - 1;
        }
        /// <summary>
        /// Copies every mark except the one at index into a new, shorter array, then refreshes
        /// logical values and raises ScalerChanged.
        /// </summary>
        public void RemoveMarker(int index)
        {
            List<IScaleMarker> temp = new List<IScaleMarker>();
            int cnt = 0;
            for (cnt = 0; cnt < index; cnt++)
                temp.Add(mMarkerList[cnt]);
            for (cnt = index + 1; cnt < mMarkerList.Length; cnt++)
                temp.Add(mMarkerList[cnt]);

            Array.Clear(mMarkerList, 0, mMarkerList.Length);
            mMarkerList = null;

            mMarkerList = new ScaleMarker[temp.Count];
            cnt = 0;
            foreach (ScaleMarker sm in temp)
                mMarkerList[cnt++] = sm;

            temp.Clear();
            temp = null;

            UpdateMarkers();
        }
        public int MarkerCount
        {
            get { return mMarkerList == null ? 0 : mMarkerList.Length; }
        }
        public IScaleMarker this[int index]
        {
            get
            {
                if (mMarkerList == null)
                    return null;
                if (index < 0 || index >= mMarkerList.Length)
                    throw new Exception("Scale::this[int index] -> index is out of range");
                return mMarkerList[index];
            }
        }
        #endregion

        #region Scaler Overrides
        /// <summary>
        /// raises <see cref="Scaler.PhysicalRangeChanged"/> event
        /// </summary>
        protected override void OnPhysicalRangeChanged()
        {
            UpdateMarkers();
            base.OnPhysicalRangeChanged();
        }
        /// <summary>
        /// raises <see cref="Scaler.LogicalRangeChanged"/> event
        /// </summary>
        protected override void OnLogicalRangeChanged()
        {
            UpdateMarkers();
            base.OnLogicalRangeChanged();
        }
        /// <summary>
        /// Replaces the base behavior: the event is raised from UpdateMarkers, so with no marks
        /// ScalerChanged never fires.
        /// </summary>
        protected override void OnScalerChanged()
        {
            UpdateMarkers();
        }
        /// <summary>
        /// Logical values depend only on the current ranges and each mark's fixed physical value,
        /// so recomputing all of them after any change is enough.
        /// </summary>
        void UpdateMarkers()
        {
            if (mMarkerList != null)
            {
                foreach (ScaleMarker sm in mMarkerList)
                    sm.mLogicalValue = PhysicalToLogical(sm.PhysicalValue);
                base.OnScalerChanged();
            }
        }
        #endregion
    }
}
