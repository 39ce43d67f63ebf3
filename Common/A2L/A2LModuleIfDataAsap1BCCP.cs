/*
 * Models the ASAP1B_CCP IF_DATA block of a module as a tree of element classes. The outer class
 * holds one TP_BLOB, and the nested DEFINED_PAGES, SOURCE, QP_BLOB and RASTER classes each name,
 * through A2LParentType, the element they belong under. DEFINED_PAGES sits below TP_BLOB and
 * QP_BLOB below SOURCE, so these parent links, not the C# nesting, record where each element sits.
 * Positional arguments bind through A2LParameter indexes and keywords through A2LKeyword names.
 * The two flag enums are bound through KeywordsEnum and have no fixed keyword name.
 */
namespace Common.A2L
{
  [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LModule), ElementName = "ASAP1B_CCP")]
  public class A2LModuleIfDataAsap1BCCP : A2LElement
  {
    public string Name { get { return "ASAP1B_CCP"; } }

    // Keywords
    A2LModuleIfDataAsap1BCCP.TP_BLOB mTPBLOB;
    /// <summary>
    /// TP_BLOB (CCP_VERSION, Name, CRO, DTO, StationAddress, ByteOrder) BAUDRATE (baudRate)
    /// </summary>
    [A2LKeyword("TP_BLOB")] public A2LModuleIfDataAsap1BCCP.TP_BLOB TPBLOB { get { return mTPBLOB; } set { mTPBLOB = value; } }

    /// <summary>
    /// Six positional arguments map to the six indexed properties below, and BAUDRATE is its one
    /// keyword property.
    /// </summary>
    [A2LAttribute("TP_BLOB", 6, A2LParentType = typeof(A2LModuleIfDataAsap1BCCP))]
    public class TP_BLOB : A2LElement
    {
      // Parameters
      int mCCPVersion;
      int mBlobVersion;
      int mCRO;
      int mDTO;
      int mStationAddress;
      eA2LByteOrder mByteOrder;
      [A2LParameter(0)] public int CCPVersion { get { return mCCPVersion; } set { mCCPVersion = value; } }
      [A2LParameter(1)] public int BlobVersion { get { return mBlobVersion; } set { mBlobVersion = value; } }
      [A2LParameter(2)] public int CRO { get { return mCRO; } set { mCRO = value; } }
      [A2LParameter(3)] public int DTO { get { return mDTO; } set { mDTO = value; } }
      [A2LParameter(4)] public int StationAddress { get { return mStationAddress; } set { mStationAddress = value; } }
      [A2LParameter(5)] public eA2LByteOrder ByteOrdner { get { return mByteOrder; } set { mByteOrder = value; } }

      // Keywords
      int mBaudrate;
      [A2LKeyword("BAUDRATE")] public int Baudrate { get { return mBaudrate; } set { mBaudrate = value; } }
    }

    /// <summary>
    /// Each DEFINED_PAGES entry takes five arguments (index, description, address extension,
    /// address and size), followed by page-type keywords gathered in Type.
    /// </summary>
    [A2LAttribute("DEFINED_PAGES", 5, A2LParentType = typeof(A2LModuleIfDataAsap1BCCP.TP_BLOB))]
    public class DefinedPages : A2LElement
    {
      [System.Flags]
      public enum eType
      {
        /// <summary>
        /// Each value is a single bit, so page types combine, and Undefined is the empty set.
        /// </summary>
        Undefined = 0,
        RAM = 1,
        ROM = 2,
        FLASH = 4,
        EEPROM = 8,
        RAM_INIT_BY_ECU = 16,
        RAM_INIT_BY_TOOL = 32,
        AUTO_FLASH_BACK = 64,
        FLASH_BACK = 128,
        DEFAULT = 256,
        // The pages CCPConnection looks for: the working page in RAM, set up by the control
        // unit, and the reference page in flash.
        PageWorking = RAM,
        PageGlobal = RAM_INIT_BY_ECU,
        PageReference = FLASH,
      }

      // Parameters
      int mIndex;
      string mDescription;
      int mAddressExt;
      int mAddress;
      int mSize;
      eType mType;
      [A2LParameter(0)] public int Index { get { return mIndex; } set { mIndex = value; } }
      [A2LParameter(1)] public string Description { get { return mDescription; } set { mDescription = value; } }
      [A2LParameter(2)] public int AddressExt { get { return mAddressExt; } set { mAddressExt = value; } }
      [A2LParameter(3)] public int Address { get { return mAddress; } set { mAddress = value; } }
      [A2LParameter(4)] public int Size { get { return mSize; } set { mSize = value; } }
      /// <summary>
      /// The setter ORs the new value into the stored one instead of replacing it, so each
      /// page-type keyword adds its bit: RAM (1) then RAM_INIT_BY_ECU (16) leaves 17, and assigning
      /// Undefined leaves the value unchanged.
      /// </summary>
      [A2LKeyword(KeywordsEnum = typeof(eType))] public eType Type { get { return mType; } set { mType |= value; } }
    }

    /// <summary>
    /// SOURCE takes a name, a scaling unit and a scaling rate as arguments, and may carry a display
    /// name and a QP_BLOB as keywords.
    /// </summary>
    [A2LAttribute("SOURCE", 3, A2LParentType = typeof(A2LModuleIfDataAsap1BCCP))]
    public class Source : A2LElement
    {
      // Parameters
      string mName;
      eA2LScalingUnit mScalingUnit;
      int mScalingRate;
      [A2LParameter(0)] public string Name { get { return mName; } set { mName = value; } }
      [A2LParameter(1)] public eA2LScalingUnit ScalingUnit { get { return mScalingUnit; } set { mScalingUnit = value; } }
      [A2LParameter(2)] public int ScalingRate { get { return mScalingRate; } set { mScalingRate = value; } }

      // Keywords
      string mDisplayName;
      A2LModuleIfDataAsap1BCCP.QP_BLOB mQPBLOB;
      [A2LKeyword("DISPLAY_IDENTIFIER")] public string DisplayName { get { return mDisplayName; } set { mDisplayName = value; } }
      [A2LKeyword("QP_BLOB")] public A2LModuleIfDataAsap1BCCP.QP_BLOB QPBLOB { get { return mQPBLOB; } set { mQPBLOB = value; } }
    }

    /// <summary>
    /// QP_BLOB belongs under SOURCE and takes one argument, the DAQ list number; its other values
    /// arrive as keywords.
    /// </summary>
    [A2LAttribute("QP_BLOB", 1, A2LParentType = typeof(A2LModuleIfDataAsap1BCCP.Source))]
    public class QP_BLOB : A2LElement
    {
      [System.Flags]
      public enum eFlags
      {
        None = 0,
        CAN_ID_VARIABLE = 1,
        REDUCTION_ALLOWED = 2,
      }
      // Parameters
      int mDAQListNr;
      [A2LParameter(0)] public int DAQListNr { get { return mDAQListNr; } set { mDAQListNr = value; } }

      // Keywords
      int mMaxODTCount;
      int mDAQ;
      int mFirstPID;
      /// <summary>
      /// Starts at -1, so a QP_BLOB without a RASTER keyword can be told apart from one that names
      /// channel 0.
      /// </summary>
      int mCCPEventChannel = -1;
      eFlags mFlags = eFlags.None;
      [A2LKeyword("LENGTH")] public int MaxODTCount { get { return mMaxODTCount; } set { mMaxODTCount = value; } }
      /// <summary>
      /// The CAN_ID_FIXED keyword value is stored in the property named DAQ.
      /// </summary>
      [A2LKeyword("CAN_ID_FIXED")] public int DAQ { get { return mDAQ; } set { mDAQ = value; } }
      [A2LKeyword("FIRST_PID")] public int FirstPID { get { return mFirstPID; } set { mFirstPID = value; } }
      [A2LKeyword("RASTER")] public int CCPEventChannel { get { return mCCPEventChannel; } set { mCCPEventChannel = value; } }
      /// <summary>
      /// Unlike DefinedPages.Type, this setter replaces the stored flags, so the last assignment
      /// wins.
      /// </summary>
      [A2LKeyword(KeywordsEnum = typeof(eFlags))] public eFlags Flags { get { return mFlags; } set { mFlags = value; } }
    }

    /// <summary>
    /// RASTER takes five arguments, and EXCLUSIVE is read as a keyword into Exclusive.
    /// </summary>
    [A2LAttribute("RASTER", 5, A2LParentType = typeof(A2LModuleIfDataAsap1BCCP))]
    public class Raster : A2LElement
    {
      // Parameters
      string mName;
      string mShortName;
      int mCCPChannelEvent;
      eA2LScalingUnit mScalingUnit;
      int mScalingRate;
      int mExclusive;
      [A2LParameter(0)] public string Name { get { return mName; } set { mName = value; } }
      [A2LParameter(1)] public string ShortName { get { return mShortName; } set { mShortName = value; } }
      [A2LParameter(2)] public int CCPChannelEvent { get { return mCCPChannelEvent; } set { mCCPChannelEvent = value; } }
      [A2LParameter(3)] public eA2LScalingUnit ScalingUnit { get { return mScalingUnit; } set { mScalingUnit = value; } }
      [A2LParameter(4)] public int ScalingRate { get { return mScalingRate; } set { mScalingRate = value; } }

      // Keywords
      [A2LKeyword("EXCLUSIVE")] public int Exclusive { get { return mExclusive; } set { mExclusive = value; } }
    }
  }
}
