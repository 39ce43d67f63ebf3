/*
 * Document section that holds the list of workbooks. It is found by exact type among the main
 * view's sections, registers its workbook list with the document item, disposes every workbook
 * when it is disposed, and accepts pasted workbooks unless it is locked.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Common.Framework.ImportExport;
using Common.Framework.Document;

using App.Properties;

using MAT.Document;

#endregion

namespace MAT.Document
{
    public class DesktopSection : DocumentItem, IDocumentSection
    {
        /// <summary>
        /// Compares exact types, so a subclass of DesktopSection is not returned; null when the
        /// main view's document has no such section.
        /// </summary>
        public static DesktopSection Instance
        {
            get
            {
                foreach (IDocumentSection section in MATPlugin.PlugIn.MainView.Document.Sections)
                    if (section.GetType() == typeof(DesktopSection))
                        return section as DesktopSection;
                return null;
            }
        }

        private Common.SmartList<IWorkbook> mWorkbooks = new Common.SmartList<IWorkbook>();

        public DesktopSection()
        {
            RegisterList(mWorkbooks);
        }

        protected override void Dispose(bool bDisposing)
        {
            // Unregisters the list before disposing every workbook in it, then disposes the base.
            UnregisterList(mWorkbooks);
            mWorkbooks.DisposeAll();
            base.Dispose(bDisposing);
        }

        [XmlIgnore]
        public MainWindowPlugin PlugIn
        {
            get { return MATPlugin.PlugIn; }
        }

        
        public IList<IWorkbook> Workbooks
        {
            get { return mWorkbooks; }
        }

        public override bool CanPaste(Type pasteType)
        {
            // Accepts Workbook and any subclass of it, and nothing while the section is locked.
            return typeof(Workbook).IsAssignableFrom(pasteType) && !IsLocked;
        }

        public override bool Paste(object pasteChild)
        {
            if (pasteChild is Workbook)
            {
                Workbooks.Add(pasteChild as Workbook);
                return true;
            }
            return base.Paste(pasteChild);
        }

    }
}
