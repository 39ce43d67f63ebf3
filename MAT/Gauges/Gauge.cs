/*
 * Base for positioned items on a gauge worksheet or inside a panel gauge. It stores bounds
 * relative to the worksheet and converts them to and from scrolled coordinates. Subclasses can
 * adjust a proposed rectangle through ValidateBounds, and the anchor re-derives bounds against the
 * parent's rectangle. Changes to Locked, Bounds and Anchor go through command-stack frames and
 * property-changed notifications, and a bounds change also raises BoundsChanged. Selection is
 * mirrored into the owning worksheet, and deletion removes the gauge from the worksheet or
 * PanelGauge collection that holds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Common;
using Common.Framework;
using Common.Framework.ImportExport;
using Common.Framework.Document;
using Common.Framework.CommandStack;
using Common.Framework.Localisation;
using Common.Controls;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;

namespace MAT.Gauges
{
    [ExportToFileAttribute(typeof(Gauge), "MAT.FileType_VisualControl", "*.matvis")]
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(Gauge))]
    public abstract class Gauge : DocumentItem, IGauge, IGridItem, IClipboardCommands
    {
        #region IGaugeItem Classes
        public event EventHandler BoundsChanged;
        #endregion

        #region Fields

        private bool mLocked = false;
        /// <summary>
        /// mBounds holds unscrolled coordinates. Bounds adds the worksheet scroll position on read
        /// and removes it on write, while Location reads and writes the field untouched.
        /// </summary>
        private Rectangle mBounds = Rectangle.Empty;
        private AnchorStyles mAnchor = AnchorStyles.Left | AnchorStyles.Top;
        #endregion

        #region Properties

        [PropertyValueHelperIgnore]
        [Category("Arrangement")]
        [XmlAttribute]
        [DefaultValue(false)]
        [RuntimeProperty(RuntimePropertyKind.GetOnly)]
        public bool Locked
        {
            get { return mLocked; }
            set
            {
                using (CreateCommandStackFrame("Locked", mLocked, String.Empty))
                {
                    mLocked = value;
                    OnPropertyChanged("Locked", mLocked);
                }
            }
        }

        public override bool IsLocked
        {
            // A gauge counts as locked when its own flag is set or when the base class reports it
            // as locked.
            get { return mLocked || base.IsLocked; }
        }

        public Workbook Workbook
        {
            get { return (null != this.Worksheet) ? this.Worksheet.Parent as Workbook : null; }
        }
        public IGaugeWorksheet Worksheet
        {
            // Walks up the parent chain and stops at the first IGaugeWorksheet; if there is none,
            // the walk ends at null. The result is returned only when that ancestor is also an
            // IWorksheet.
            get
            {
                IDocumentItem item = this;
                while (null != item)
                {
                    item = item.Parent;
                    if (item is IGaugeWorksheet) break;
                }
                return (item is IWorksheet) ? item as IGaugeWorksheet : null;
            }
        }

        [XmlIgnore]
        public Rectangle Bounds
        {
            get
            {
                Rectangle loc = mBounds;
                // The scroll correction applies only when the worksheet is the direct parent;
                // gauges inside a PanelGauge keep their stored coordinates.
                if ((null != Parent) && (Parent == Worksheet))
                {
                    Point pos = Worksheet.ScrollPosition;
                    loc.Offset(pos.X, Worksheet.ScrollPosition.Y);
                }

                return ApplyAnchor(loc);
            }
            set
            {
                Rectangle loc = value;
                // Example: with a scroll position of (10, 20), assigning X 110 and Y 220 gives X
                // 100 and Y 200 before validation and anchoring.
                if ((null != Parent) && (Parent == Worksheet))
                {
                    Point pos = Worksheet.ScrollPosition;
                    loc.Offset(-pos.X, -Worksheet.ScrollPosition.Y);
                }
                // Validation runs on the unscrolled rectangle before anchoring. Comparing the
                // stored bounds with the anchored result avoids opening a frame when nothing would
                // change.
                loc = ValidateBounds(loc);
                if (mBounds == ApplyAnchor(loc)) return;

                using (CommandFrame frame = CreateCommandStackFrame("Bounds", ApplyAnchor(mBounds), "Move gauge to previous position"))
                {
                    mBounds = ApplyAnchor(loc);
                    // The notification carries the getter's value, which is the scrolled and
                    // anchored rectangle, not the stored one.
                    OnPropertyChanged("Bounds", Bounds);
                    OnBoundsChanged();
                }
            }
        }

        /// <summary>
        /// Serialises the stored rectangle under the element name Bounds, bypassing scroll
        /// correction, validation, anchoring and the command stack.
        /// </summary>
        [XmlElement(ElementName = "Bounds")]
        [XmlElement]
        protected Rectangle Location
        {
            get { return mBounds; }
            set { mBounds = value; }
        }

        [Category("Arrangement")]
        [XmlAttribute]
        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
        [RuntimeProperty(RuntimePropertyKind.GetOnly)]
        public AnchorStyles Anchor
        {
            get { return mAnchor; }
            set
            {
                if (value == mAnchor) return;
                using (CreateCommandStackFrame("Anchor", mAnchor, String.Format("Set anchor to {0}.", mAnchor)))
                {
                    // The bounds pass through ApplyAnchor under the old anchor and then again
                    // under the new one, inside the same frame as the anchor change.
                    mBounds = ApplyAnchor(mBounds);
                    mAnchor = value;
                    mBounds = ApplyAnchor(mBounds);
                    OnPropertyChanged("Anchor", value);
                }
            }
        }
        #endregion

        #region Methods

        #region Protected

        public override void Select()
        {
            base.Select();

            if (null != Worksheet)
            {
                Worksheet.SelectedItem = this;
                Worksheet.Select();
            }
        }

        #region IClipboardCommands

        /// <summary>
        /// Only a worksheet or PanelGauge parent is handled; under any other parent, Delete does
        /// nothing.
        /// </summary>
        void IClipboardCommands.Delete()
        {
            if (Parent is IGaugeWorksheet)
            {
                (Parent as IGaugeWorksheet).Gauges.Remove(this);
            }
            else if (Parent is PanelGauge)
            {
                (Parent as PanelGauge).Gauges.Remove(this);
            }
        }

        #endregion

        protected override void OnSelectedChanged()
        {
            if (null != Worksheet)
            {
                if (Selected)
                {
                    // The Contains checks keep duplicates out of the worksheet list and skip
                    // removing an item that is not there.
                    if (!Worksheet.SelectedItems.Contains(this)) Worksheet.SelectedItems.Add(this);
                }
                else
                {
                    if (Worksheet.SelectedItems.Contains(this)) Worksheet.SelectedItems.Remove(this);
                }
            }
            base.OnSelectedChanged();
        }

        public override bool CanPaste(Type pasteType)
        {
            // A gauge accepts no pasted content of any type.
            return false;
        }

        protected virtual Rectangle ValidateBounds(Rectangle bounds)
        {
            return bounds;
        }

        protected virtual void OnBoundsChanged()
        {
            if (null != BoundsChanged)
            {
                BoundsChanged(this, EventArgs.Empty);
            }
        }
        #endregion
        #region Private

        /// <summary>
        /// The parent rectangle comes from the worksheet or from the parent PanelGauge; any other
        /// parent gets the bounds back unchanged. With the default Left|Top anchor, neither branch
        /// below alters the rectangle.
        /// </summary>
        private Rectangle ApplyAnchor(Rectangle bounds)
        {
            Rectangle parentBounds;
            if (Parent is IGaugeWorksheet)
            {
                parentBounds = Worksheet.Bounds;
            }
            else if (Parent is PanelGauge)
            {
                parentBounds = (Parent as PanelGauge).Bounds;
            }
            else return bounds;

            //Just a assured that Parent exitst on workspace or panelgauge object

            // handle X and Width
            if ((mAnchor & (AnchorStyles.Left | AnchorStyles.Right)) == (AnchorStyles.Left | AnchorStyles.Right))
            {
                bounds.Width = parentBounds.Right - bounds.Right;
            }
            else if ((mAnchor & AnchorStyles.Left) == 0)
            {
                bounds.X = parentBounds.Right - bounds.Right;
            }

            // handle Y and Height
            if ((mAnchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == (AnchorStyles.Top | AnchorStyles.Bottom))
            {
                bounds.Height = parentBounds.Bottom - bounds.Bottom;
            }
            else if ((mAnchor & AnchorStyles.Top) == 0)
            {
                bounds.Y = parentBounds.Bottom - bounds.Bottom;
            }

            // return changed bounds
            return bounds;
        }
        #endregion
        #endregion
    }
}
