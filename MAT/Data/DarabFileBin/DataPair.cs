/*
 * Acts as a cursor over one data channel: it holds a sample index, and OnIndexChanged turns that
 * index into a position on the chosen axis and a sample value. Any change to the index goes
 * through OnIndexChanged so the cached position and value stay in step with it. GotoGreaterEqual
 * is a binary search that needs positions to be non-decreasing across samples; Goto and ValueAt
 * are built on it. GetMinMax walks forward to a marker position, and ValueAt interpolates between
 * neighbouring samples.
 */
using System;
using System.Windows.Forms;
using Common;

namespace MAT.Data.DarabFileBin
{
    /// <summary>
    /// Implements a Variable accessor with random access
    /// </summary>
    class DataPair : IDataPair, IDisposable
    {
        #region Variables
        protected IDataChannel mChannel;
        protected PositionDelegate mGetPosition;
        protected sLocalSample mIndex;
        protected double mPosition;
        protected double mValue;
        /// <summary>
        /// Holds the channel from construction until Dispose clears it.
        /// </summary>
        protected DataChannelLocker mLocker = new DataChannelLocker();
        #endregion

        #region Properties
        // current Position (X-Value)
        public double Position
        {
            get { return mPosition; }
        }
        // current Value (Y-Value)
        public double Value
        {
            get { return mValue; }
        }
        // current Index
        public sLocalSample Index
        {
            get 
            {
                return mIndex;
            }
            set 
            {
                // Setting the same index again does not recompute position and value.
                if (mIndex == value)
                {
                    return;
                }
                mIndex = value;
                this.OnIndexChanged();
            }
        }
        #endregion

        #region Creator/Destructor
        /// <summary>
        /// Creates a Variable accessor object at current DataChannel
        /// </summary>
        /// <param name="channel">cannel object to create</param>
        internal DataPair(IDataChannel channel, AxisKind axisKind)
        {
            mLocker.DataChannel = channel;
            mChannel = channel;
            // calls a new GetPositionDelegate
            mGetPosition = channel.GetPositionDelegate(axisKind);
            // The cursor starts at the first sample.
            mIndex.Pos = 0;
            OnIndexChanged();
        }
        public void Dispose()
        {
            mLocker.DataChannel = null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets mPosition and mValue by changing the index
        /// </summary>
        protected void OnIndexChanged()
        {
            mPosition = mGetPosition((sLocalSample)mIndex);
            mValue = mChannel.Values(mIndex);
        }
        /// <summary>
        /// Returns the first sample whose position is at least the given one, or the last sample
        /// when none is. For positions 0, 10, 20 and 30: a search for 15 narrows to left 1 and
        /// right 2 and returns 2; a search for 35 returns 3; a search for -5 returns 0.
        /// </summary>
        protected sLocalSample GotoGreaterEqual(double position)
        {
            sLocalSample left = new sLocalSample(0);
            sLocalSample right = new sLocalSample(mChannel.Samples - 1);

            while ((right.Pos - left.Pos) > 1)
            {
                sLocalSample middle;
                middle.Pos = (left.Pos + right.Pos) / 2;
                if (mGetPosition(middle) <= position)
                {
                    left = middle;
                }
                else
                {
                    right = middle;
                }
            }
            if (mGetPosition(left) >= position)
            {
                return left;
            }
            else
            {
                return right;
            }
        }
        #endregion

        #region IDataPair Members

        /// <summary>
        /// Scrolls current position to the spec. position
        /// </summary>
        /// <param name="position">position to scroll</param>
        public void Goto(double position)
        {
            // Positions are compared exactly, so only the current position itself skips the
            // search.
            if (position == mPosition)
            {
                return;
            }
            this.mIndex = GotoGreaterEqual(position);
            OnIndexChanged();

        }
        /// <summary>
        /// Scrolls to the next sample (Index+1) if it is not the last
        /// </summary>
        /// <returns>is scrolling is possible</returns>
        public bool Next()
        {
            // Stops at the last sample and leaves the index unchanged.
            if (mIndex >= mChannel.Samples - 1)
            {
                return false;
            }
            mIndex++;
            OnIndexChanged();
            return true;
        }
        /// <summary>
        /// Scrolls to the previous sample (Index-1) if it is not the first
        /// </summary>
        /// <returns></returns>
        public bool Prev()
        {
            if (mIndex > 0)
            {
                mIndex--;
                OnIndexChanged();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Calculates Min/Max value in the section from position until Position at remaining channel
        /// </summary>
        /// <param name="ToPosition">end Position (marker)</param>
        /// <param name="minMax"><see cref="sMinMax"/> struct</param>
        /// <returns>can increment Index or not</returns>
        public virtual bool GetMinMax(double ToPosition, ref sMinMax minMax)
        {
            // Walks from the current sample up to, but not including, the first sample at or past
            // ToPosition, and records first, last, min and max along the way. The cursor ends on
            // that stopping sample, or on the last sample. For positions 0, 10, 20, 30 with values
            // 5, 2, 8, 1 and ToPosition 25, starting at 0: min 2 at 10, max 8 at 20, last 8 at 20,
            // the cursor ends at 3, and the result is false.
            bool lastSample = false;
            sLocalSample min, max;
            sLocalSample last = mIndex;
            double next = mValue;

            double minValue, maxValue;
            minValue = maxValue = next;
            min = max = last;

            minMax.First = mValue;
            minMax.FirstPosition = mGetPosition(Index);
            
            sLocalSample maxIndex = this.mChannel.Samples - 1;
            while (true)
            {
                if (mIndex >= maxIndex)
                {
                    lastSample = true;
                    // Returns true only when the walk hits the channel's last sample; the caller
                    // can then stop stepping.
                    last = mIndex;
                    break;
                }
                mIndex++;
                if (mGetPosition(mIndex) >= ToPosition)
                {
                    last = mIndex - 1;
                    break;
                }
                next = mChannel.Values(mIndex);
                if (next < minValue)
                {
                    minValue = next;
                    min = Index;
                }
                else if (maxValue < next)
                {
                    maxValue = next;
                    max = Index;
                }
            }

            // next still holds the value of the last sample that was included, because the sample
            // at or past ToPosition is never read.
            minMax.Last = next;
            minMax.LastPosition = mGetPosition(last);
            
            minMax.Min = minValue;
            minMax.MinPosition = mGetPosition(min);
            minMax.Max = maxValue;
            minMax.MaxPosition = mGetPosition(max);
            // Refreshes position and value for the sample where the walk stopped.
            OnIndexChanged();
            return lastSample;

        }

        /// <summary>
        /// Linear interpolation. curValue holds the position at curIndex, and prevValue holds that
        /// sample's value. For positions 0, 10, 20 with values 4, 8, 6 and a position of 15: the
        /// search finds index 2, steps back to index 1, and returns 8 + (6 - 8) * (15 - 10) / (20 -
        /// 10) = 7.
        /// </summary>
        public double ValueAt(double position)
        {
            double curPos, prevPos;
            sLocalSample curIndex = GotoGreaterEqual(position);
            double curValue = mGetPosition(curIndex);
            double prevValue = mChannel.Values(curIndex);

            // At or beyond the last sample, or before the first one, the nearest sample value is
            // returned unchanged.
            if ((curValue <= position) || (curIndex == 0))
            {
                return prevValue;
            }
            // Samples with the same position as curIndex are skipped. If index 0 is reached with
            // that same position, the check below returns, so the divisor is never zero.
            do
            {
                curIndex--;
                curPos = mGetPosition(curIndex);
            } while ((curIndex > 0) && (curPos == curValue));
            if (curPos >= position)
            {
                return prevValue;
            }
            double valueAt = mChannel.Values(curIndex);
            return valueAt + ((prevValue - valueAt) * (position - curPos)) / (curValue - curPos);
        }
        #endregion
    }
}
