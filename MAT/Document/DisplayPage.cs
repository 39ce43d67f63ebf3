/*
 * A page of a display that, on creation, sets its bounds to cover the whole display and, when
 * selected, records itself as the display's selected page. The Visibility setter returns early on
 * an equal value; otherwise it changes the field and raises PropertyChanged inside a command stack
 * frame opened with the old value.
 */
using System.Drawing;
using System.ComponentModel;

using Common;
using Common.Framework.CommandStack;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using System.Xml.Serialization;
using Common.Framework.Localisation;
using System.Windows.Forms;

namespace MAT.Document
{
    /// ----------------------------------------------------------------------------
    [ExportToFile(typeof(DisplayPage), "MAT.FileType_DisplayPage", "*.matdpx")]
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayPage))]
    public class DisplayPage
        : DisplayPageBase
    {
        /// ------------------------------------------------------------------------
        public DisplayPage()
        {
        }

        /// ------------------------------------------------------------------------
        protected override void OnCreate()
        {
            // The bounds are set before the base creation runs, so the base sees the page already
            // sized to the display with its origin at 0, 0. Without a Display, the bounds keep
            // their previous value.
            if (Display != null)
            {
                Bounds = new Rectangle(0, 0, Display.Size.Width, Display.Size.Height);
            }

            base.OnCreate();
        }

        /// ------------------------------------------------------------------------
        public override void Select()
        {
            base.Select();
            // The page is recorded after the base selection, in the same way a message records
            // itself as the display's selected message.
            Display.SelectedPage = this;
        }

        //--------------------------------------------------------------------------------
        public enum VisibiltyKind : byte
        {
            Driver = 16,
            Mechanics = 32,
        }

        /// ----------------------------------------------------------------------------
        private VisibiltyKind mVisibility = VisibiltyKind.Driver;
        [XmlAttribute]
        [DefaultValue(VisibiltyKind.Driver)]
        [PropertyValueHelperIgnore]
        [RuntimeProperty]
        [Category("Appearance2")]
        public VisibiltyKind Visibility
        {
            get
            {
                return mVisibility;
            }
            set
            {
                if (mVisibility == value)
                {
                    return;
                }

                // The old value goes into the frame before the field changes, and the change event
                // is raised before the frame is disposed.
                using (CommandFrame Frame = CreateCommandStackFrame("Visibility", mVisibility, "TODO:Text"))
                {
                    mVisibility = value;
                    OnPropertyChanged("Visibility", mVisibility);
                }
            }
        }

        //--------------------------------------------------------------------------------
        [RuntimeProperty(RuntimePropertyKind.ReadOnly)]
        public override Rectangle Bounds
        {
            // Bounds is overridden only to mark it as a read-only runtime property. Both accessors
            // pass straight to the base, which OnCreate uses to size the page.
            get
            {
                return base.Bounds;
            }
            set
            {
                base.Bounds = value;
            }
        }

    }
}
