/*
 * Extends the label element into a bar display. It adds an orientation, a Min-to-Max range, a bar
 * colour, and upper and lower limits that each carry their own colour. Its setters follow the same
 * undoable pattern as the base classes: skip an unchanged value, open a command-stack frame with
 * the old value, assign the new one and notify. The inherited text alignment and font height are
 * redeclared getter-only with RuntimePropertyKind.None, so a bar does not offer them as runtime
 * properties.
 */
using System.ComponentModel;
using Common.Framework.Localisation;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common;

namespace MAT.Document
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayElementBar))]
    public class DisplayElementBar : DisplayElementLabel
    {
        #region Fields

        /// <summary>
        /// Min starts at 0 and Max at 100, while both limits start at 0. Min and Max carry no
        /// DefaultValue attribute, unlike the limits and colours.
        /// </summary>
        private DirectionKind mDirection = DirectionKind.Horizontal;
        private float mMin = 0.0F;
        private float mMax = 100.0F;

        private DisplayColor mBarColor = DisplayColors.Green;

        private float mUpperLimit = 0.0F;
        private DisplayColor mUpperLimitColor = DisplayColors.Red;
        private float mLowerLimit = 0.0F;
        private DisplayColor mLowerLimitColor = DisplayColors.Blue;

        #endregion

        #region Properties


        /// <summary>
        /// These hidden members only change access through a DisplayElementBar reference; the base
        /// setters are still reachable through a DisplayElement reference.
        /// </summary>
        [RuntimeProperty(RuntimePropertyKind.None)]
        public new DisplayElement.VerticalAlignmentKind VerticalAlignment
        {
            get { return base.VerticalAlignment; }
        }

        [RuntimeProperty(RuntimePropertyKind.None)]
        public new DisplayElement.HorizontalAlignmentKind HorizontalAlignment
        {
            get { return base.HorizontalAlignment; }
        }

        [RuntimeProperty(RuntimePropertyKind.None)]
        public new int FontHeight
        {
            get { return base.FontHeight; }
        }

        /// <summary>
        /// Direction holds one of four DirectionKind members. The reversed orientations are
        /// separate values, not a flag combined with Horizontal or Vertical.
        /// </summary>
        [RuntimeProperty]
        [DefaultValue(DirectionKind.Horizontal)]
        [Category("Appearance")]
        public DirectionKind Direction
        {
            get { return mDirection; }
            set
            {
                if (mDirection == value) return;
                using (CreateCommandStackFrame("Direction", mDirection, "TODO:Text"))
                {
                    mDirection = value;
                    OnPropertyChanged("Direction", mDirection);
                }
            }
        }

        /// <summary>
        /// Min and Max are stored independently; neither setter reads or adjusts the other.
        /// </summary>
        [RuntimeProperty]
        [Category("Output")]
        public float Min
        {
            get { return mMin; }
            set
            {
                // Float comparison here is exact, so any difference, however small, opens a new
                // command frame; every float setter in this class behaves the same way.
                if (mMin == value) return;
                using (CreateCommandStackFrame("Min", mMin, "TODO:Text"))
                {
                    mMin = value;
                    OnPropertyChanged("Min", mMin);
                }
            }
        }

        [RuntimeProperty]
        [Category("Output")]
        public float Max
        {
            get { return mMax; }
            set
            {
                if (mMax == value) return;
                using (CreateCommandStackFrame("Max", mMax, "TODO:Text"))
                {
                    mMax = value;
                    OnPropertyChanged("Max", mMax);
                }
            }
        }

        [RuntimeProperty]
        [DefaultValue(typeof(DisplayColor), "Green")]
        [Category("Output")]
        public DisplayColor BarColor
        {
            get { return mBarColor; }
            set
            {
                if (mBarColor == value) return;
                using (CreateCommandStackFrame("BarColor", mBarColor, "TODO:Text"))
                {
                    mBarColor = value;
                    OnPropertyChanged("BarColor", mBarColor);
                }
            }
        }

        /// <summary>
        /// Each limit is paired with its own colour property. The defaults are a limit of 0 for
        /// both, with red for the upper limit and blue for the lower.
        /// </summary>
        [RuntimeProperty]
        [Category("Output")]
        [DefaultValue(0.0)]
        public float UpperLimit
        {
            get { return mUpperLimit; }
            set
            {
                if (mUpperLimit == value) return;
                using (CreateCommandStackFrame("UpperLimit", mUpperLimit, "TODO:Text"))
                {
                    mUpperLimit = value;
                    OnPropertyChanged("UpperLimit", mUpperLimit);
                }
            }
        }

        [DefaultValue(typeof(DisplayColor), "Red")]
        [RuntimeProperty]
        [Category("Output")]
        public DisplayColor UpperLimitColor
        {
            get { return mUpperLimitColor; }
            set
            {
                if (mUpperLimitColor == value) return;
                using (CreateCommandStackFrame("UpperLimitColor", mUpperLimitColor, "TODO:Text"))
                {
                    mUpperLimitColor = value;
                    OnPropertyChanged("UpperLimitColor", mUpperLimitColor);
                }
            }
        }

        [RuntimeProperty]
        [Category("Output")]
        [DefaultValue(0.0)]
        public float LowerLimit
        {
            get { return mLowerLimit; }
            set
            {
                if (mLowerLimit == value) return;
                using (CreateCommandStackFrame("LowerLimit", mLowerLimit, "TODO:Text"))
                {
                    mLowerLimit = value;
                    OnPropertyChanged("LowerLimit", mLowerLimit);
                }
            }
        }

        [DefaultValue(typeof(DisplayColor), "Blue")]
        [RuntimeProperty]
        [Category("Output")]
        public DisplayColor LowerLimitColor
        {
            get { return mLowerLimitColor; }
            set
            {
                if (mLowerLimitColor == value) return;
                using (CreateCommandStackFrame("LowerLimitColor", mLowerLimitColor, "TODO:Text"))
                {
                    mLowerLimitColor = value;
                    OnPropertyChanged("LowerLimitColor", mLowerLimitColor);
                }
            }
        }
        #endregion

        #region Enums

        /// <summary>
        /// Byte-backed orientation values, numbered implicitly: Horizontal 0, Vertical 1,
        /// Horizontal_Reversed 2, Vertical_Reversed 3.
        /// </summary>
        public enum DirectionKind : byte
        {
            Horizontal,
            Vertical,
            Horizontal_Reversed,
            Vertical_Reversed
        }

        #endregion
    }
}
