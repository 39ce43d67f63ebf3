/*
 * Holds the module-level MEGA_DISPLAY IF_DATA block of an A2L file: the screen resolution, the
 * grid size, limits for pages, messages and items, and the names of labels that locate the display
 * tables. Each value is bound to an A2L keyword by attribute, so a reader can fill the properties
 * by keyword. The properties only store and return values and check nothing. Resolution and grid
 * are kept in two Size structs, and the X and Y properties write into those structs directly.
 */
namespace Common.A2L
{ 
    [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LModule), ElementName = "MEGA_DISPLAY")]
    public class A2LMegaModuleIfDataDisplay : A2LElement
    {
        #region -> A2LElement

        /// <summary>
        /// This name is a constant that matches the ElementName in the class attribute; it has no
        /// setter and no keyword.
        /// </summary>
        public string Name
        {
            get { return "MEGA_DISPLAY"; }
        }

        #endregion
        #region -> Size

        /// <summary>
        /// The default resolution of 240 by 400 stays in effect when RESOLUTION_X or RESOLUTION_Y
        /// is absent.
        /// </summary>
        private System.Drawing.Size mSize = new System.Drawing.Size(240, 400);

        /// <summary>
        /// Size is a struct, so callers get a copy; changing that copy leaves this object
        /// untouched, and only SizeX and SizeY change the stored value.
        /// </summary>
        public System.Drawing.Size Size
        {
            get { return mSize; }
        }

        #endregion

        #region -> GridSize

        /// <summary>
        /// The grid defaults to 1 by 1 when no GRIDSIZE keywords are read.
        /// </summary>
        private System.Drawing.Size mGridSize = new System.Drawing.Size(1, 1);

        public System.Drawing.Size GridSize
        {
            get { return mGridSize; }
        }

        [A2LKeyword("RESOLUTION_X")]
        public int SizeX
        {
            get { return mSize.Width; }
            // Assigning Width on the field itself changes the stored size, whereas doing it
            // through the Size property would only change a copy. Values are not checked, so zero
            // or negative widths are kept as given.
            set { mSize.Width = value; }
        }

        [A2LKeyword("RESOLUTION_Y")]
        public int SizeY
        {
            get { return mSize.Height; }
            set { mSize.Height = value; }
        }

        [A2LKeyword("GRIDSIZE_X")]
        public int GridSizeX
        {
            get { return mGridSize.Width; }
            // This writes into the field for the same reason as SizeX, and the GridSizeY setter
            // does the same.
            set { mGridSize.Width = value; }
        }

        [A2LKeyword("GRIDSIZE_Y")]
        public int GridSizeY
        {
            get { return mGridSize.Height; }
            set { mGridSize.Height = value; }
        }

        #endregion

        #region -> MaxPages

        /// <summary>
        /// This stays 0 when MAX_PAGES is absent; the same holds for MAX_MESSAGES and MAX_ITEMS.
        /// </summary>
        private uint mMaxPages;

        [A2LKeyword("MAX_PAGES")]
        public uint MaxPages
        {
            get { return mMaxPages; }
            set { mMaxPages = value; }
        }

        #endregion

        #region -> MaxMessages

        private uint mMaxMessages;

        [A2LKeyword("MAX_MESSAGES")]
        public uint MaxMessages
        {
            get { return mMaxMessages; }
            set { mMaxMessages = value; }
        }

        #endregion

        #region -> MaxItems

        private uint mMaxItems;

        [A2LKeyword("MAX_ITEMS")]
        public uint MaxItems
        {
            get { return mMaxItems; }
            set { mMaxItems = value; }
        }

        #endregion

        #region -> LabelVersionInfo

        /// <summary>
        /// Label names stay null when their keyword is absent, and none is checked here against the
        /// labels that actually exist.
        /// </summary>
        private string mLabelVersionInfo;

        [A2LKeyword("LABEL_VERSIONINFO")]
        public string LabelVersionInfo
        {
            get { return mLabelVersionInfo; }
            set { mLabelVersionInfo = value; }
        }

        #endregion

        #region -> LabelDaqTab

        private string mLabelDaqTab;

        [A2LKeyword("LABEL_DAQ_TAB")]
        public string LabelDaqTab
        {
            get { return mLabelDaqTab; }
            set { mLabelDaqTab = value; }
        }

        #endregion

        #region -> LabelDaqQuantisation

        private string mLabelDaqQuantisation;

        [A2LKeyword("LABEL_DAQ_QUANTISATION")]
        public string LabelDaqQuantisation
        {
            get { return mLabelDaqQuantisation; }
            set { mLabelDaqQuantisation = value; }
        }

        #endregion

        #region -> LabelDaqMeas

        private string mLabelDaqMeas;

        /// <summary>
        /// The property name and the keyword differ here: LabelDaqMeas is bound to
        /// LABEL_DAQ_VALUES.
        /// </summary>
        [A2LKeyword("LABEL_DAQ_VALUES")]
        public string LabelDaqMeas
        {
            get { return mLabelDaqMeas; }
            set { mLabelDaqMeas = value; }
        }

        #endregion

        #region -> LabelGduTab

        private string mLabelGduTab;

        [A2LKeyword("LABEL_GDU_TAB")]
        public string LabelGduTab
        {
            get { return mLabelGduTab; }
            set { mLabelGduTab = value; }
        }

        #endregion

        #region -> LabelGduQuantisation

        private string mLabelGduQuantisation;

        [A2LKeyword("LABEL_GDU_QUANTISATION")]
        public string LabelGduQuantisation
        {
            get { return mLabelGduQuantisation; }
            set { mLabelGduQuantisation = value; }
        }

        #endregion

        #region -> LabelGduMeas

        private string mLabelGduMeas;

        /// <summary>
        /// As with the DAQ values, LabelGduMeas is bound to LABEL_GDU_VALUES.
        /// </summary>
        [A2LKeyword("LABEL_GDU_VALUES")]
        public string LabelGduMeas
        {
            get { return mLabelGduMeas; }
            set { mLabelGduMeas = value; }
        }

        #endregion

        #region -> LabelPageJumpTable

        private string mLabelPageJumpTable;

        /// <summary>
        /// LabelPageJumpTable is read from LABEL_PAGELIST, and LabelMessageJumpTable below is read
        /// from LABEL_MESSAGELIST.
        /// </summary>
        [A2LKeyword("LABEL_PAGELIST")]
        public string LabelPageJumpTable
        {
            get { return mLabelPageJumpTable; }
            set { mLabelPageJumpTable = value; }
        }

        #endregion

        #region -> LabelMessageJumpTable

        private string mLabelMessageJumpTable;

        [A2LKeyword("LABEL_MESSAGELIST")]
        public string LabelMessageJumpTable
        {
            get { return mLabelMessageJumpTable; }
            set { mLabelMessageJumpTable = value; }
        }

        #endregion

        #region -> LabelPages

        private string mLabelPages;

        [A2LKeyword("LABEL_PAGES")]
        public string LabelPages
        {
            get { return mLabelPages; }
            set { mLabelPages = value; }
        }

        #endregion

        #region -> LabelMessages

        private string mLabelMessages;

        [A2LKeyword("LABEL_MESSAGES")]
        public string LabelMessages
        {
            get { return mLabelMessages; }
            set { mLabelMessages = value; }
        }

        #endregion

        #region -> LabelElements

        private string mLabelElements;

        [A2LKeyword("LABEL_ELEMENTS")]
        public string LabelElements
        {
            get { return mLabelElements; }
            set { mLabelElements = value; }
        }

        #endregion
    }
}
