/*
 * Document item that holds a list of worksheets and a name whose changes can be undone. Whether it
 * is created and whether its properties are ignored by XML export depend on its first worksheet
 * having a measurement setup. It removes itself from the parent DesktopSection's workbook list
 * when it is deleted, or destroyed while the parent is not itself being destroyed.
 */
#region Using directives

using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;

using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework;
#endregion

namespace MAT
{
    public class MeasurementWorkbook : DocumentItem, IWorkbook
    {
        public MeasurementWorkbook()
        {
            RegisterList(mWorksheets);
        }

        /// <summary>
        /// True when there are no worksheets or the first worksheet has no measurement setup.
        /// </summary>
        protected virtual bool XmlDynamicIgnore(PropertyInfo propertyInfo)
        {
            return Worksheets.Count == 0 || ((Worksheets[0] as MeasurementWorksheet).MeasurementSetup == null);
        }

        protected override void OnCreate()
        {
            // A workbook whose first worksheet has no setup skips base creation; an empty workbook
            // is still created.
            if (Worksheets.Count > 0)
            {
                if ((Worksheets[0] as MeasurementWorksheet).MeasurementSetup == null)
                    return;
            }
            base.OnCreate();
        }
        
        protected override void OnDelete()
        {
            MAT.Document.DesktopSection desktop = Parent as MAT.Document.DesktopSection;
            if (desktop != null)
                desktop.Workbooks.Remove(this);
            base.OnDelete();
        }
        protected override void OnDestroy()
        {
            // Skipped while the parent is itself being destroyed, so the parent's workbook list is
            // not changed during its own teardown.
            if ( Parent != null && ! ((Parent as DocumentItem).Destroying) )
                (Parent as MAT.Document.DesktopSection).Workbooks.Remove(this);
            base.OnDestroy();
        }

        [XmlIgnore]
        public MainWindowPlugin PlugIn
        {
            get { return MATPlugin.PlugIn; }
        }

        Common.SmartList<IWorksheet> mWorksheets = new Common.SmartList<IWorksheet>();
        string mText = string.Empty;

        [ImportFromFile(typeof(MAT.IWorksheet))]
        public Common.SmartList<IWorksheet> Worksheets { get { return mWorksheets; } }

        [XmlAttribute]
        public string Text
        {
            get { return mText; }
            set
            {
                if (mText == value)
                    return;

                // Renaming runs in an undo frame and then raises the property change with the new
                // name.
                using (CreateCommandStackFrame("Text", mText, string.Format("Change sheet name to '{0}'",mText)))
                {
                    mText = value;
                    OnPropertyChanged("Text", value);
                } 
            }
        }
    }
}
