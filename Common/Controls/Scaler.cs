/*
 * Holds a pair of value ranges, physical and logical, and converts positions and lengths linearly
 * between them as the shared base of the scalers. Every range change goes through PhysicalRange or
 * LogicalRange: the setter stores the value, calls Normalize on the stored copy, then calls the
 * virtual On...Changed hook, which raises the event. The Min and Max properties only build a new
 * sRange and take the same path. Subclasses supply Markers and override the hooks to drop or
 * refresh their marks before the events fire.
 */
using System;
using System.Collections.Generic;
using Common;

namespace Common.Controls
{
    public abstract class Scaler : IScaler
    {
        /// <summary>
        /// Marks along the scale; each subclass decides whether they are computed or added by hand.
        /// </summary>
        public abstract IEnumerable<IScaleMarker> Markers { get; }

        #region IScaler Members
        public event EventHandler<RangeEventArgs> PhysicalRangeChanged;
        public event EventHandler<RangeEventArgs> LogicalRangeChanged;
        public event EventHandler ScalerChanged;

        #region Variables
        /// <summary>
        /// Set by Dispose(bool); subclasses read it through Disposed so they release their arrays
        /// only once.
        /// </summary>
        bool mDisposed = false;
        protected bool Disposed { get { return mDisposed; } }

        sRange mPhysicalRange;
        sRange mLogicalRange;
        double mMinMarkerDistance;
        #endregion

        #region Properties
        public double PhysicalMax
        {
            get { return mPhysicalRange.Max; }
            set
            {
                if (mPhysicalRange.Max != value)
                    PhysicalRange = new sRange(mPhysicalRange.Min, value);
            }
        }
        public double PhysicalMin
        {
            get { return mPhysicalRange.Min; }
            set
            {
                if (mPhysicalRange.Min != value)
                    PhysicalRange = new sRange(value, mPhysicalRange.Max);
            }
        }
        public sRange PhysicalRange
        {
            get { return mPhysicalRange; }
            set
            {
                // Equal ranges are ignored, so subscribers hear only of real changes; Normalize
                // runs after this check, on the stored copy.
                if (mPhysicalRange != value)
                {
                    mPhysicalRange = value;
                    mPhysicalRange.Normalize();
                    OnPhysicalRangeChanged();
                }
            }
        }
        public double MinLogical
        {
            get { return mLogicalRange.Min; }
            set
            {
                if (mLogicalRange.Min != value)
                    LogicalRange = new sRange(value, mLogicalRange.Max);
            }
        }
        public double MaxLogical
        {
            get { return mLogicalRange.Max; }
            set
            {
                if (mLogicalRange.Max != value)
                    LogicalRange = new sRange(mLogicalRange.Min, value);
            }
        }
        public sRange LogicalRange
        {
            get { return mLogicalRange; }
            set
            {
                if (mLogicalRange != value)
                {
                    mLogicalRange = value;
                    mLogicalRange.Normalize();
                    OnLogicalRangeChanged();
                }
            }
        }
        /// <summary>
        /// In logical units; subclasses derive the spacing of their marks from it, and any change
        /// raises ScalerChanged.
        /// </summary>
        public double MinMarkerDistance
        {
            get { return mMinMarkerDistance; }
            set 
            { 
                if (mMinMarkerDistance != value)
                {
                    mMinMarkerDistance = value; 
                    OnScalerChanged(); 
                } 
            }
        }
        #endregion
        #endregion

        #region Ctor (D)tor
        public Scaler()
        { }
        /// <summary>
        /// LogicalRange is set through its setter, so a subclass override of OnLogicalRangeChanged
        /// already runs here, before the subclass constructor body. The marker distance goes
        /// straight into the field and raises no event.
        /// </summary>
        public Scaler(double minLogical, double maxLogical, double minMarkerDistance)
        {
            LogicalRange = new sRange(minLogical, maxLogical);
            this.mMinMarkerDistance = minMarkerDistance;
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Functions
        /// <summary>
        /// Offset from the physical Min, scaled by logical Range over physical Range, shifted to
        /// the logical Min. With physical Min 0 and Range 100 and logical Min 0 and Range 500,
        /// physical 20 gives 20*500/100+0 = 100; LogicalToPhysical is the inverse.
        /// </summary>
        public double PhysicalToLogical(double value)
        {
            return (value - mPhysicalRange.Min) * mLogicalRange.Range / mPhysicalRange.Range + mLogicalRange.Min;
        }
        public double LogicalToPhysical(double value)
        {
            return (value - mLogicalRange.Min) * mPhysicalRange.Range / mLogicalRange.Range + mPhysicalRange.Min;
        }
        public sRange LogicalToPhysical(sRange logicalRange)
        {
            return new sRange(LogicalToPhysical(logicalRange.Min), LogicalToPhysical(logicalRange.Max));
        }

        public sRange PhysicalToLogical(sRange physicalRange)
        {
            return new sRange(PhysicalToLogical(physicalRange.Min), PhysicalToLogical(physicalRange.Max));
        }

        /// <summary>
        /// Converts a length, not a position: only the ratio is applied and no Min offset, so with
        /// the ranges above a physical span of 5 is 25 logical.
        /// </summary>
        public double PhysicalRangeToLogical(double value)
        {
            return value * mLogicalRange.Range / mPhysicalRange.Range;
        }
        public double LogicalRangeToPhysical(double value)
        {
            return value * mPhysicalRange.Range / mLogicalRange.Range;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                GC.SuppressFinalize(this);
            mDisposed = true;
        }
        #endregion

        #region Virtual functions
        protected virtual void OnPhysicalRangeChanged()
        {
            if (PhysicalRangeChanged != null)
                PhysicalRangeChanged(this, new RangeEventArgs(mPhysicalRange));
        }
        protected virtual void OnLogicalRangeChanged()
        {
            if (LogicalRangeChanged != null)
                LogicalRangeChanged(this, new RangeEventArgs(mLogicalRange));
        }
        protected virtual void OnScalerChanged()
        {
            if (ScalerChanged != null)
                ScalerChanged(this, EventArgs.Empty);
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Builds the new instance through the public parameterless constructor of the runtime
        /// type, so every subclass needs one. Fields are copied directly, bypassing the setters, so
        /// no events fire and no event subscriptions carry over.
        /// </summary>
        public virtual object Clone()
        {
            var ret = (Scaler)this.GetType().GetConstructor(Type.EmptyTypes).Invoke(null);
            ret.mLogicalRange = this.mLogicalRange;
            ret.mPhysicalRange = this.mPhysicalRange;
            ret.mMinMarkerDistance = this.mMinMarkerDistance;
            return ret;
        }
        #endregion

    }
}
