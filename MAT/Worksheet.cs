/*
 * Provides one page of a workbook: its gauges, title, background and grid settings, each change of
 * which is recorded on the undo stack and announced through OnPropertyChanged. Time position and
 * visible range are not stored on the sheet but read from and written to the parent Workbook, so
 * all sheets of a workbook share them. Selecting a sheet updates the workbook's SelectedWorksheet,
 * and deleting the last sheet of a workbook deletes the workbook instead. A sheet flagged as
 * default is always locked, and while saving to the document file format it drops every property
 * but Text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using System.Drawing;
using System.Data;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using MAT.Gauges;
using MAT.Document;

using Common;
using Common.Controls;
using Common.Framework;
using Common.Framework.ImportExport;
using Common.Framework.Serialisation;
using Common.Framework.Document;
using Common.Framework.CommandStack;
using Common.Framework.Localisation;

namespace MAT
{
    /// <summary>
    /// Represents a page in the user interface that allows
    /// the user to explore the data by adding gauges and 
    /// setting other properties that alter the manner in
    /// which the graphical data is rendered.
    /// 
    /// The worksheet holds the gauges, the title of the page, and
    /// properties that control the display of grids on the page when shown
    /// and the background color of the current worksheet.
    /// </summary>
    [ExportToFile(typeof(Worksheet), "MAT.FileType_Worksheet", "*.matws")]
    [ExportToFile(typeof(Workbook), "MAT.FileType_Workbook", "*.matwb", "Workbook")]
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(Worksheet))]
    public class Worksheet : WorksheetBase, IGaugeWorksheet, IWorksheet
    {
        /// <summary>
        /// Internal field exposed read-only to gauges through the explicit IGaugeWorksheet
        /// property.
        /// </summary>
        internal Rectangle Bounds;

        Rectangle IGaugeWorksheet.Bounds
        {
            get { return Bounds; }
        }

        #region Constructors

        /// <summary>
        /// Registers the gauge list so the base tracks gauge additions and removals.
        /// </summary>
        public Worksheet()
            : base()
        {
            RegisterList(mGauges);
        }

        /// <summary>
        /// Called to dispose of any badly bahaved resources
        /// </summary>
        /// <param name="bDisposing"></param>
        protected override void Dispose(bool bDisposing)
        {
            // Unregistered before disposing so disposal of the gauges is not treated as list
            // edits.
            UnregisterList(mGauges);
            mGauges.DisposeAll();

            base.Dispose(bDisposing);
        }

        /// <summary>
        /// Raises DocumentItemCreated true only after base creation completes.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();
            OnPropertyChanged("DocumentItemCreated", true);
        }

        /// <summary>
        /// Raises the false notification while the sheet still exists, before base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            OnPropertyChanged("DocumentItemCreated", false);
            base.OnDestroy();
        }

        public override void Select()
        {
            // After the base selection, the workbook records this sheet and raises
            // SelectedWorksheet.
            base.Select();
            Workbook.SelectedWorksheet = this;
        }

        /// <summary>
        /// Returns true, meaning skip the property, only for a default sheet, for a property other
        /// than Text, when the stream's file name is unknown or ends in Document.FileExtension;
        /// e.g. BackColor on a default sheet saved to another extension is still written.
        /// </summary>
        protected virtual bool XmlDynamicIgnore(PropertyInfo propertyInfo)
        {
            if (!IsDefault)
                return false;

            if ((propertyInfo == null) || (propertyInfo.Name == "Text"))
                return false;

            string file = string.Empty;

            // Reads the stream the XML writer is currently writing, to learn the target file name.
            Stream stream = AppXmlWriter.CurrentStream;

            if (AppXmlWriter.CurrentStream is ZipWriterStream)
                file = (stream as ZipWriterStream).Name;
            else if (stream is FileStream)
                file = (stream as FileStream).Name;

            // Extension comparison is exact and case-sensitive.
            if (!string.IsNullOrEmpty(file) && (Path.GetExtension(file) != Document.FileExtension))
                return false;

            return true;
        }

        #endregion // Constructors

        #region Public Properties
        /// <summary>
        /// 
        /// </summary>
        [XmlIgnore]
        public bool IsDefault
        {
            get { return mIsDefault; }
            set { mIsDefault = value; }
        }

        private bool mIsDefault;

        /// <summary>
        /// A default sheet is always locked, whatever Locked says.
        /// </summary>
        public override bool IsLocked
        {
            get { return mLocked || mIsDefault || base.IsLocked; }
        }

        [RuntimeProperty(RuntimePropertyKind.ReadOnly)]
        [PropertyValueHelperIgnore]
        [Category("Worksheet")]
        [DefaultValue(false)]
        [XmlAttribute]
        public bool Locked
        {
            get { return mLocked; }
            set
            {
                // No equality check here, so each assignment records an undo frame with an empty
                // description and raises Locked.
                using (CreateCommandStackFrame("Locked", mLocked, string.Empty))
                {
                    mLocked = value;
                    OnPropertyChanged("Locked", mLocked);
                }
            }
        }
		public Workbook Workbook
		{
			get
			{
				// Hard cast: a non-Workbook parent throws, and a missing parent yields null.
				return (Workbook)this.Parent;
			}
		}


        /// <summary>
        /// Gets gauges that are used in the current worksheet.  Gauges are displayed in the
        /// layout portion of the user interface.
        /// </summary>
        [ImportFromFile(typeof(Gauge))]
        public IList<IGauge> Gauges
        {
            // Returns the live list, so additions made through it go through the registered-list
            // handling.
            get
            {
                return mGauges;
            }
        }

        [RuntimeProperty()]
        [XmlAttribute]
        [Category("Worksheet")]
        public string Text
        {
            get
            {
                return mText;
            }
            set
            {
                if(mText == value)
                    return;

                // The frame keeps the old name for undo.
                using(CreateCommandStackFrame("Text", mText, string.Format("Change sheet name to '{0}'", mText)))
                {
                    mText = value;
                    OnPropertyChanged("Text", value);
                }
            }
        }

        /// <summary>
        /// Edits the parent workbook's name; undo is recorded by Workbook.Text.
        /// </summary>
        [RuntimeProperty()]
        [XmlIgnore]
        [Category("Workbook")]
        public string WorkbookText
        {
            get
            {
                return this.Workbook.Text;
            }
            set
            {
                this.Workbook.Text = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlIgnore()]
        [Category("Workbook")]
        public double CurrentPosition
        {
            // Shared by all sheets of the workbook; setting it raises the workbook's
            // CurrentPositionChanged.
            get { return this.Workbook.CurrentTime; }
            set { this.Workbook.CurrentTime = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlIgnore()]
        public sRange VisibleRange
        {
            get { return this.Workbook.VisibleTimeRange; }
            set { this.Workbook.VisibleTimeRange = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        [XmlIgnore()]
        [Category("Workbook")]
        public double VisibleMin
        {
            get { return this.Workbook.VisibleTimeRange.Min; }
            set
            {
                // Reads the range, changes Min and writes it back through the workbook setter, so
                // the workbook, not this sheet, holds the value.
                var visibleTimeRange = this.Workbook.VisibleTimeRange;
                visibleTimeRange.Min = value;
                this.Workbook.VisibleTimeRange = visibleTimeRange;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        [Category("Workbook")]
        [XmlIgnore()]
        public double VisibleMax
        {
            get { return this.Workbook.VisibleTimeRange.Max; }
            set
            {
                // Same read-modify-write as VisibleMin, changing only Max.
                var visibleTimeRange = this.Workbook.VisibleTimeRange;
                visibleTimeRange.Max = value;
                this.Workbook.VisibleTimeRange = visibleTimeRange;
            }
        }

        /// <summary>
        /// The background color of the current worksheet
        /// </summary>
        [RuntimeProperty()]
        [XmlAttribute]
        [Category("Worksheet")]
        [DefaultValue(typeof(Color), "Window")]
        public Color BackColor
        {
            get
            {
                return mBackColor;
            }
            set
            {
                if(mBackColor == value)
                    return;

                // The frame records the previous color so undo restores it.
                using(CreateCommandStackFrame("BackColor", mBackColor,
                                                          string.Format("Change sheet background to '{0}'", mBackColor.ToString())))
                {
                    mBackColor = value;
                    OnPropertyChanged("BackColor", value);
                }
            }
        }


        [RuntimeProperty()]
        [XmlAttribute]
        [Category("Grid")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color GridColor
        {
            get
            {
                return mGridColor;
            }
            set
            {
                if(mGridColor == value)
                    return;

                // Records the previous grid color for undo.
                using(CreateCommandStackFrame("GridColor", mGridColor,
                                                           string.Format("Change gridcolor to '{0}'", mGridColor.ToString())))
                {
                    mGridColor = value;
                    OnPropertyChanged("GridColor", value);
                }
            }
        }

        [RuntimeProperty()]
        [XmlAttribute]
        [Category("Grid")]
        [DefaultValue(typeof(Size), "8, 8")]
        public Size GridSize
        {
            get
            {
                return mGridSize;
            }
            set
            {
                if(mGridSize == value)
                    return;

                // Records the previous grid size for undo.
                using(CreateCommandStackFrame("GridSize", mGridSize,
                                                          string.Format("Change grid size to '{0}'", mGridSize.ToString())))
                {
                    mGridSize = value;
                    OnPropertyChanged("GridSize", value);
                }
            }
        }

        [RuntimeProperty()]
        [XmlAttribute]
        [Category("Grid")]
        [DefaultValue(true)]
        public bool GridEnabled
        {
            get
            {
                return mGridEnabled;
            }
            set
            {
                if(mGridEnabled == value)
                    return;

                // Records the previous enabled state for undo.
                using(CreateCommandStackFrame("GridEnabled", mGridEnabled,
                                                             string.Format("{0} grid", GridEnabled ? "Enable" : "Disable")))
                {
                    mGridEnabled = value;
                    OnPropertyChanged("GridEnabled", value);
                }
            }
        }

        [RuntimeProperty()]
        [XmlAttribute]
        [Category("Grid")]
        [DefaultValue(false)]
        public bool GridVisible
        {
            get
            {
                return mGridVisible;
            }
            set
            {
                if(mGridVisible == value)
                    return;

                // Records the previous visibility for undo.
                using(CreateCommandStackFrame("GridVisible", mGridVisible,
                                                             string.Format("{0} grid", mGridVisible ? "Show" : "Hide")))
                {
                    mGridVisible = value;
                    OnPropertyChanged("GridVisible", value);
                }
            }
        }

        /// <summary>
        /// Not serialized, not undoable and raises no change notification.
        /// </summary>
        [XmlIgnore]
        public Point ScrollPosition
        {
            get
            {
                return mScrollPosition;
            }
            set
            {
                mScrollPosition = value;
            }
        }
        #endregion // Public Properties

        #region DocumentItemBase Overrides

        protected override void OnCanDelete(Common.CancelEventArgs e)
        {
            // With other sheets present the normal check applies; for the last sheet the answer
            // comes from whether the workbook itself may be deleted.
            if (Workbook.Worksheets.Count > 1)
                base.OnCanDelete(e);
            else // the code below in Workbook calls the calls the mehtod above, so we need this to avoid infinite recursion.
                e.Cancel = !Workbook.CanDelete(e.Quiet);

        }

        public override bool CanPaste(Type pasteType)
        {
            // A gauge must also be cloneable, and nothing is pasted while the sheet is locked,
            // which includes default sheets.
            return ((typeof(IGauge).IsAssignableFrom(pasteType) && typeof(ICloneable).IsAssignableFrom(pasteType)) && (!IsLocked));
        }

        public override bool Paste(object pasteChild)
        {
            if (pasteChild is IGauge && pasteChild is ICloneable)
            {
                // The pasted gauge joins this sheet and is selected at once.
                Gauges.Add(pasteChild as IGauge);
                (pasteChild as IDocumentItem).Select();
                return true;
            }
            if (pasteChild is Worksheet)
            {
                // A worksheet pasted onto a sheet goes into the parent workbook's list.
                Workbook.Worksheets.Add(pasteChild as IWorksheet);
                return true;
            }

            // Other content falls through to the base behavior.
            return base.Paste(pasteChild);
        }


        /// <summary>
        /// Called when the item is removed from file
        /// Delete dependencies too
        /// </summary>
        protected override void OnDelete()
        {
            // Removing one of several sheets keeps the workbook; the last sheet takes the whole
            // workbook with it.
            if (Workbook.Worksheets.Count > 1)
                Workbook.Worksheets.Remove(this);
            else // the code below in Workbook calls the calls the mehtod above, so we need this to avoid infinite recursion.
                (Workbook as IClipboardCommands).Delete();
            
            // Base deletion runs after the sheet or workbook has been removed.
            base.OnDelete();
        }

        #endregion // DocumentItemBase Overrides

        #region Public Variables

        /// <summary>
        /// Field defaults match the DefaultValue attributes, so properties left at them can be
        /// omitted from XML.
        /// </summary>
        private string mText = string.Empty;
        private Color mBackColor = SystemColors.Window;
        private Size mGridSize = new System.Drawing.Size(8, 8);
        private Color mGridColor = Color.LightGray;
        private bool mGridEnabled = true;
        private bool mGridVisible = false;
        /// <summary>
        /// Kept separate from mIsDefault; IsLocked combines both.
        /// </summary>
        private bool mLocked;
        /// <summary>
        /// Registered in the constructor and disposed in Dispose.
        /// </summary>
        private SmartList<IGauge> mGauges = new SmartList<IGauge>();
        private Point mScrollPosition = new Point();
        #endregion // Public Variables
    }
}
