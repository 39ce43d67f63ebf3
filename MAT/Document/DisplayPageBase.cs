/*
 * Models one page of a display as a worksheet that holds gauges, fits itself inside its parent
 * Display and supports undoable edits, pasting and an item limit. The constructor registers the
 * DisplayElements list for undo tracking and Dispose unregisters it. OnAddItem checks additions to
 * that list against the firmware's display item limit. Property setters open a command-stack frame
 * before changing a field and raising the change notice, so each edit becomes one undo step. The
 * page's Bounds are clipped to the display area, and every element's bounds are pulled back inside
 * the page through ValidateBounds. Display is the parent item, while the visual parent is a
 * separately assigned DisplayWorkbook.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

using Common;
using Common.Framework;
using Common.Framework.CommandStack;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;
using App.Properties;

using MAT.Gauges;

namespace MAT.Document
{
    //--------------------------------------------------------------------------------
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayPageBase))]
    public abstract class DisplayPageBase
        : WorksheetBase
        , IGaugeWorksheet
    {
        /// ------------------------------------------------------------------------
        public DisplayPageBase()
        {
            // Field initializers have already created mDisplayElements when this runs, so the list
            // can be registered here; Dispose undoes the registration.
            RegisterList(mDisplayElements, eSmartListRegisterMode.UndoParent);
        }

        protected override void Dispose(Boolean bDisposing)
        {
            // già dentro il distruttore 
            // non è più valida la lista!
            if (!Disposed)
            {
                // The list is unregistered only while the page is not yet disposed, so a second
                // Dispose call does not touch it again; base.Dispose runs in every case.
                UnregisterList(mDisplayElements, eSmartListRegisterMode.UndoParent);
            }

            base.Dispose(bDisposing);
        }

        protected override Boolean OnAddItem(ISmartList list, SmartListEventArgs e)
        {
            // Only additions to the page's own gauge list are limited; other registered lists go
            // straight to the base handler.
            if (list == mDisplayElements)
            {
                // DisplayInfo comes from the parent Display. Without a Display, or without display
                // info, no limit applies.
                Common.A2L.A2LMegaModuleIfDataDisplay DisplayInfo = (Display == null) ? null : Display.DisplayInfo;
                if (DisplayInfo != null)
                {
                    // A MaxItems of zero or less means no limit. When the count exceeds the limit,
                    // a warning naming the limit is logged and false is returned without calling
                    // the base handler. Example: MaxItems 4 with a list count of 5 is refused.
                    if ((DisplayInfo.MaxItems > 0) && (list.Count > DisplayInfo.MaxItems))
                    {
                        LogEntry.Create(LogEntry.eLogKind.Warning, 0, App.Properties.Resources.strDisplay, String.Format(App.Properties.Resources.strDisplayMaxItems, DisplayInfo.MaxItems));
                        return false;
                    }
                }
            }
            return base.OnAddItem(list, e);
        }

        public override void Select()
        {
            // Passes the parent Display, which is null when the page's parent is not a Display.
            DisplayCommands.Show(Display);
            
            // call at last
            base.Select();
        }

        //--------------------------------------------------------------------------------
        private String mName = String.Empty;
        [XmlAttribute]
        [DefaultValue("")]
        [RuntimeProperty]
        [Category("Common")]
        public String Name
        {
            get
            {
                return mName;
            }
            set
            {
                // Assigning the current value returns early, so no empty undo step is recorded and
                // no change notice is raised.
                if (mName == value)
                {
                    return;
                }

                // The frame is created with the old value before the field changes, so the
                // assignment and the notification inside the using block form one undoable
                // command.
                using (CommandFrame Frame = CreateCommandStackFrame("Name", mName, "TODO:Text"))
                {
                    mName = value;
                    OnPropertyChanged("Name", mName);
                }
            }
        }

        //--------------------------------------------------------------------------------
        private SmartList<IGauge> mDisplayElements = new SmartList<IGauge>();
        [XmlArray]
        public SmartList<IGauge> DisplayElements
        {
            get
            {
                // Returns the live list, so callers add and remove gauges on it directly.
                return mDisplayElements;
            }
        }

        [RuntimeProperty]
        [DefaultValue("")]
        [Category("Common")]
        [XmlAttribute]
        String IWorksheet.Text
        {
            get
            {
                // The worksheet text is always empty for display pages.
                return "";
            }
        }

        private DisplayColor mBackColor = DisplayColors.Black;
        [XmlIgnore]
        Color IGaugeContainer.BackColor
        {
            // The container view of the color unwraps the stored DisplayColor into a drawing
            // Color.
            get { return mBackColor.Color; }
        }
        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(typeof(DisplayColor), "Black")]
        [RuntimeProperty]
        public DisplayColor BackColor
        {
            get
            {
                return mBackColor;
            }
            set
            {
                if (value == mBackColor)
                {
                    return;
                }
                // Null is ignored, so the page keeps its previous color and no undo step is
                // recorded.
                if (value == null)
                {
                    return;
                }
                using (CommandFrame Frame = CreateCommandStackFrame("BackColor", mBackColor, "TODO:Text"))
                {
                    mBackColor = value;
                    OnPropertyChanged("BackColor", mBackColor);
                }
            }
        }

        //--------------------------------------------------------------------------------
        private Rectangle mBounds;
        [Category("Appearance2")]
        [RuntimeProperty]
        [XmlAttribute]
        [DefaultValue(typeof(Rectangle), "0,0,0,0")]
        public virtual Rectangle Bounds
        {
            get
            {
                // no bounds → maximize
                if (mBounds.IsEmpty)
                {
                    // An empty rectangle means the page fills the whole display; for example, a
                    // 128 x 64 display gives (0, 0, 128, 64). In this case the getter reads
                    // Display, so it needs a Display parent.
                    return new Rectangle(0, 0, Display.Size.Width, Display.Size.Height);
                }
                return mBounds;
            }
            set
            {
                if (mBounds == value)
                {
                    return;
                }

                using (CommandFrame Frame = CreateCommandStackFrame("Bounds", mBounds, "TODO:Text"))
                {
                    if (Display != null)
                    {
                        // Clips the new rectangle to the display area before storing it. Example:
                        // on a 128 x 64 display, (100, 0, 100, 64) becomes (100, 0, 28, 64). A
                        // rectangle entirely outside the display becomes empty, which the getter
                        // then reads as full size.
                        value.Intersect(new Rectangle(0, 0, Display.Size.Width, Display.Size.Height));
                    }

                    mBounds = value;
                    OnPropertyChanged("Bounds", mBounds);

                    // create valid bounds
                    foreach (DisplayElement Element in DisplayElements)
                    {
                        // Each gauge is cast to DisplayElement and its bounds are refitted to the
                        // new page size while this page's command frame is still open.
                        Element.Bounds = ValidateBounds(Element.Bounds);
                    }
                }
            }
        }

        //--------------------------------------------------------------------------------
        internal Rectangle ValidateBounds(Rectangle bounds)
        {
            // Fits an element rectangle into the page, measured from the page's own origin because
            // only Bounds.Width and Bounds.Height are used. It first shrinks the size, then moves
            // the rectangle left or up until its far edge lies on the page edge. Example: on a 28
            // x 64 page, element (20, 10, 16, 8) keeps its width, but its Right of 36 exceeds 28,
            // so X becomes 12.
            if (bounds.Width > Bounds.Width)
            {
                bounds.Width = Bounds.Width;
            }
            if (bounds.Height > Bounds.Height)
            {
                bounds.Height = Bounds.Height;
            }
            if (bounds.Right > Bounds.Width)
            {
                bounds.X = (Bounds.Width - bounds.Width);
            }
            if (bounds.Bottom > Bounds.Height)
            {
                bounds.Y = (Bounds.Height - bounds.Height);
            }

            return bounds;
        }

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        public Point ScrollPosition  // not supported at this time!
        {
            get
            {
                // Scrolling stays fixed at the origin, and the setter discards any value.
                return Point.Empty;
            }
            set
            {
            }
        }


        //-----------------------------------------------------
        [XmlIgnore]
        [ImportFromFile(typeof(DisplayPage))]
        public Boolean ImportTypeDisplayPage
        {
            get
            {
                // Only the ImportFromFile attribute on this property carries information; the
                // value is always false.
                return false;
            }
        }

        [XmlIgnore]
        [ImportFromFile(typeof(DisplayMessage))]
        public Boolean ImportTypeDisplayMessage
        {
            get
            {
                // Same pattern as the property above, naming DisplayMessage.
                return false;
            }
        }

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        Boolean IWorksheet.IsDefault  // not supported at this time!
        {
            get
            {
                return false;
            }
        }

        [XmlIgnore]
        IList<IGauge> IGaugeWorksheet.Gauges
        {
            // Gauge-worksheet callers see the same live DisplayElements list.
            get { return DisplayElements; }
        }

        //-----------------------------------------------------
        [XmlIgnore]
        public Display Display
        {
            get
            {
                // Null whenever the parent is not a Display. The item limit check, the Bounds
                // setter and GridSize each handle that case.
                return Parent as Display;
            }
        }

        [XmlIgnore]
        public override IDocumentItem VisualParent
        {
            get
            {
                // The visual parent is the assigned workbook, not the Display parent, and stays
                // null until DisplayWorkbook is set.
                return mDisplayWorkbook;
            }
        }

        private DisplayWorkbook mDisplayWorkbook;
        [XmlIgnore]
        public DisplayWorkbook DisplayWorkbook
        {
            get
            {
                return mDisplayWorkbook;
            }
            set
            {
                if (mDisplayWorkbook == value)
                {
                    return;
                }

                // Switching workbooks tears down the page if the old workbook had been created.
                // The page is rebuilt only when the new workbook is itself created. Example:
                // moving from a created workbook to null leaves the page destroyed.
                if ((mDisplayWorkbook != null) && mDisplayWorkbook.Created)
                {
                    Destroy();
                }
                mDisplayWorkbook = value;
                if ((mDisplayWorkbook != null) && mDisplayWorkbook.Created)
                {
                    // Destroy runs again before Create, so Create always starts from a torn-down
                    // page, even when the old workbook was not created.
                    Destroy();
                    Create();
                }
            }
        }

        //-----------------------------------------------------
        [XmlIgnore]
        public Color GridColor
        {
            get
            {
                return Color.LightGray;
            }
        }

        [XmlIgnore]
        public Size GridSize
        {
            get
            {
                try
                {
                    // A null anywhere along the Display, Firmware or IfDataDisplay chain raises
                    // NullReferenceException, which falls back to a 4 x 4 grid.
                    return Display.Firmware.IfDataDisplay.GridSize;
                }
                catch (NullReferenceException)
                {
                    return new Size(4, 4);
                }
            }
        }

        [XmlIgnore]
        public Boolean GridEnabled { get { return true; } }
        [XmlIgnore]
        public Boolean GridVisible { get { return false; } }

        public override bool CanPaste(Type pasteType)
        {
            // Display elements are pasted onto the page itself. Other types are offered to the
            // parent item first, then to the base class.
            if (typeof(DisplayElement).IsAssignableFrom(pasteType))
            {
                return true;
            }
            else if ((Parent is DocumentItem) && (Parent as DocumentItem).CanPaste(pasteType))
            {
                return true;
            }

            return base.CanPaste(pasteType);
        }

        public override Boolean Paste(Object pasteChild)
        {
            if (pasteChild is DisplayElement)
            {
                // PasteBounds is a copy of the struct, so Offset changes nothing until the result
                // is written back to the element.
                Rectangle PasteBounds = (pasteChild as DisplayElement).Bounds;
                foreach (IDocumentItem Child in SelectedItems)
                {
                    // If a selected element sits exactly where the pasted one would go, the pasted
                    // element is shifted by 8 in X and Y; only the first match counts. Example:
                    // (10, 10, 20, 20) becomes (18, 18, 20, 20). Every selected item is cast to
                    // DisplayElement.
                    if ((Child as DisplayElement).Bounds == PasteBounds)
                    {
                        // tweak bounds
                        PasteBounds.Offset(8, 8);
                        (pasteChild as DisplayElement).Bounds = PasteBounds;
                        break;
                    }
                }
                // True is returned whatever the list does with the added element.
                DisplayElements.Add(pasteChild as DisplayElement);

                return true;
            }
            else if ((Parent is DocumentItem) && (Parent as DocumentItem).Paste(pasteChild))
            {
                return true;
            }
            return base.Paste(pasteChild);
        }

    }
}
