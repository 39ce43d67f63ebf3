/*
 * Defines the base element placed on a display page: a gauge that carries a frame style, display
 * colours for foreground and background, a font height and text alignment. Each property setter
 * follows one pattern. It returns early when the value is unchanged, opens a command-stack frame
 * holding the old value, stores the new value and raises a property-changed notification inside
 * that frame. Bounds checks are handed to the parent page when there is one. The inherited Locked
 * and Anchor are hidden from the runtime property set and from XML. The nested byte-backed enums
 * are the choices that DisplayElementVisualizer switches on when painting.
 */
using System;
using System.ComponentModel;
using Common.Framework.Localisation;
using Common.Framework.Document;
using System.Xml.Serialization;
using Common;
using System.Drawing;
using System.Windows.Forms;
using MAT.Gauges;

namespace MAT.Document
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayElement))]
    public class DisplayElement : Gauge
    {
        #region Fields

        /// <summary>
        /// These initial values match the DefaultValue attributes on the matching properties, so
        /// XmlSerializer writes no attribute for an element left at them.
        /// </summary>
        private FrameKind mFrame = FrameKind.Single;
        private DisplayColor mBackColor = DisplayColors.Black;
        private DisplayColor mForeColor = DisplayColors.White;
        private int mFontHeight = 16;
        private VerticalAlignmentKind mVerticalAlignment = VerticalAlignmentKind.Center;
        private HorizontalAlignmentKind mHorizontalAlignment = HorizontalAlignmentKind.Center;

        #endregion

        #region Constructors
        public DisplayElement() { }

        #endregion

        #region Methods
        #region Protected

        /// <summary>
        /// Called from the Gauge.Bounds setter after the scroll offset is removed. When the parent
        /// is a DisplayPageBase, the page decides the final rectangle; otherwise the rectangle is
        /// accepted as given.
        /// </summary>
        protected override System.Drawing.Rectangle ValidateBounds(System.Drawing.Rectangle bounds)
        {
            if (Parent is DisplayPageBase)
                return (Parent as DisplayPageBase).ValidateBounds(bounds);
            else
                return bounds;
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// This getter-only redeclaration hides the inherited Locked for code that holds a
        /// DisplayElement reference. With RuntimePropertyKind.None and XmlIgnore it is kept out of
        /// the runtime properties and the XML. The base setter can still be reached through a Gauge
        /// reference.
        /// </summary>
        [RuntimeProperty(RuntimePropertyKind.None)]
        [XmlIgnore]
        public new bool Locked
        {
            get { return base.Locked; }
        }

        /// <summary>
        /// Same hiding as Locked, applied to the anchor setting.
        /// </summary>
        [RuntimeProperty(RuntimePropertyKind.None)]
        [XmlIgnore]
        public new AnchorStyles Anchor
        {
            get { return base.Anchor; }
        }

        [RuntimeProperty]
        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(FrameKind.Single)]
        public FrameKind Frame
        {
            get { return mFrame; }
            set
            {
                // The early return stops a repeated assignment from pushing a frame that records
                // no change.
                if (mFrame == value) return;
                using (CreateCommandStackFrame("Frame", mFrame, "TODO:Text"))
                {
                    mFrame = value;
                    OnPropertyChanged("Frame", mFrame);
                }
            }
        }

        [RuntimeProperty]
        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(typeof(DisplayColor), "Black")]
        public DisplayColor BackColor
        {
            get { return mBackColor; }
            set
            {
                // A null assignment is ignored and leaves the current colour in place; ForeColor
                // does the same.
                if (value == mBackColor || value == null) return;
                using (CreateCommandStackFrame("BackColor", mBackColor, "TODO:Text"))
                {
                    mBackColor = value;
                    OnPropertyChanged("BackColor", mBackColor);
                }
            }
        }

        [RuntimeProperty]
        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(typeof(DisplayColor), "White")]
        public DisplayColor ForeColor
        {
            get { return mForeColor; }
            set
            {
                if (mForeColor == value || value == null) return;
                using (CreateCommandStackFrame("ForeColor", mForeColor, "TODO:Text"))
                {
                    mForeColor = value;
                    OnPropertyChanged("ForeColor", mForeColor);
                }
            }
        }

        [RuntimeProperty]
        [XmlAttribute]
        [DefaultValue(16)]
        [Category("Output")]
        public int FontHeight
        {
            get { return mFontHeight; }
            set
            {
                // Out-of-range heights are clamped before the equality test, so 300 becomes 255
                // and 3 becomes 6. Setting 3 while the height is already 6 is then a no-op.
                if (value < 6) value = 6;
                if (value > 255) value = 255;
                if (mFontHeight == value) return;
                using (CreateCommandStackFrame("FontHeight", mFontHeight, "TODO:Text"))
                {
                    mFontHeight = value;
                    OnPropertyChanged("FontHeight", mFontHeight);
                }
            }
        }

        [RuntimeProperty]
        [XmlAttribute]
        [DefaultValue(VerticalAlignmentKind.Center)]
        [Category("Output")]
        public VerticalAlignmentKind VerticalAlignment
        {
            get { return mVerticalAlignment; }
            set
            {
                if (mVerticalAlignment == value) return;
                using (CreateCommandStackFrame("VerticalAlignment", mVerticalAlignment, "TODO:Text"))
                {
                    mVerticalAlignment = value;
                    OnPropertyChanged("VerticalAlignment", mVerticalAlignment);
                }
            }
        }


        [RuntimeProperty]
        [XmlAttribute]
        [DefaultValue(HorizontalAlignmentKind.Center)]
        [Category("Output")]
        public HorizontalAlignmentKind HorizontalAlignment
        {
            get { return mHorizontalAlignment; }
            set
            {
                if (mHorizontalAlignment == value) return;
                using (CreateCommandStackFrame("HorizontalAlignment", mHorizontalAlignment, "TODO:Text"))
                {
                    mHorizontalAlignment = value;
                    OnPropertyChanged("HorizontalAlignment", mHorizontalAlignment);
                }
            }
        }
        #endregion

        #region Enums

        /// <summary>
        /// DisplayElementVisualizer draws no frame for None, one rectangle for Single and two
        /// rectangles for Double, with border padding of 0, 3 and 5 pixels.
        /// </summary>
        public enum FrameKind : byte
        {
            None,
            Single,
            Double
        }

        /// <summary>
        /// The stored numbers are 0, 4 and 8, which are not consecutive, so casting a plain index 0
        /// to 2 does not map onto these members.
        /// </summary>
        public enum HorizontalAlignmentKind : byte
        {
            Left = 0,
            Center = 4,
            Right = 8
        }

        /// <summary>
        /// Unlike HorizontalAlignmentKind, these values are consecutive, from 0 to 2.
        /// </summary>
        public enum VerticalAlignmentKind : byte
        {
            Top = 0,
            Center = 1,
            Bottom = 2
        }

        #endregion
    }
}
