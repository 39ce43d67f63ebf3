/*
 * Links a document item to a Display model in both directions. Setting Display clears the back
 * reference on the old model and sets it on the new one. Dispose and OnDestroy set Display to
 * null, so the model stops pointing at this workbook. On destroy, the workbook also removes itself
 * from its parent DesktopSection's Workbooks, unless that parent is being destroyed too.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using Common;
using Common.Framework;
using Common.Framework.Document;
using MAT.Document;

namespace MAT
{
    public class DisplayWorkbook : DocumentItem, IWorkbook
    {
        public DisplayWorkbook ()
        {
        }

        public DisplayWorkbook ( Display display )
        {
            Display = display;
        }

        protected override void Dispose(bool bDisposing)
        {
            Display = null;
            base.Dispose(bDisposing);
        }

        protected override void OnDestroy()
        {
            // Removal is skipped while the parent is itself being destroyed; the parent is assumed
            // to be a DesktopSection.
            if (Parent != null && !(Parent as DocumentItem).Destroying)
            {
                (Parent as DesktopSection).Workbooks.Remove(this);
            }
            
            Display = null;

            base.OnDestroy();
        }

        public SmartList<IWorksheet> Worksheets
        {
            // A display workbook has no worksheets; callers get null rather than an empty list.
            get { return null; }
        }

        /// <summary>
        /// The PlugIn that handles this document.
        /// </summary>
        [XmlIgnore]
        public MainWindowPlugin PlugIn
        {
            get
            {
                // Reached through the parent DesktopSection, so it needs the workbook to have a
                // parent.
                return (Parent as DesktopSection).PlugIn;
            }
        }

        MAT.Document.Display mDisplay;
        /// <summary>
        /// The Display model
        /// </summary>
        [XmlReference]
        public Display Display
        {
            get { return mDisplay; }
            set
            {
                // Assigning the same model again does nothing, so no command frame or change
                // notification is produced.
                if (mDisplay == value)
                    return;

                // The frame is opened with the old model before anything changes.
                using (CreateCommandStackFrame("Display", mDisplay, "TODO:Text"))
                {
                    // The old model's back reference is cleared before the switch, so it no longer
                    // points at this workbook.
                    if (mDisplay != null)
                        mDisplay.DisplayWorkbook = null;

                    mDisplay = value;

                    if (mDisplay != null)
                        mDisplay.DisplayWorkbook = this;

                    OnPropertyChanged("Display", mDisplay);
                }
            }
        }
    }
}
