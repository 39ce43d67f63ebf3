/*
 * Declares the DIM IF_DATA block for three places in the A2L tree. The classes hold no logic
 * beyond field-backed properties. The A2LAttribute on each class gives the element name, its
 * parent type and how many positional arguments it takes. A2LParameter indexes bind those
 * arguments in order, and A2LKeyword names bind nested keywords. The module variant takes no
 * arguments and carries only keywords, while the data and measurement variants take two and three
 * arguments.
 */
namespace Common.A2L
{
  [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LModule), ElementName = "DIM")]
  public class A2LIfDataDimModule : A2LElement
  {
    public string Name { get { return "DIM"; } }

    private int mTrgSeg_Address;
    /// <summary>
    /// The list is created with the object and has no setter, so it is never null and callers fill
    /// it rather than replace it.
    /// </summary>
    [A2LKeyword("DISPLAY_PAR")] public SmartList<A2LDisplayPar> DisplayParList { get { return mDisplayParList; } }
    [A2LKeyword("TRGSEG_ADDRESS")] public int TrgSeg_Address { get { return mTrgSeg_Address; } set { mTrgSeg_Address = value; } }

    // Keywords
    private int mDatMod;
    private int mTrgMod;
    private int mDisplayTab;
    private SmartList<A2LDisplayPar> mDisplayParList = new SmartList<A2LDisplayPar>();
    [A2LKeyword("DAT_MOD")] public int DatMod { get { return mDatMod; } set { mDatMod = value; } }
    [A2LKeyword("TRG_MOD")] public int TrgMod { get { return mTrgMod; } set { mTrgMod = value; } }
    [A2LKeyword("DISPLAY_TAB")] public int DisplayTab { get { return mDisplayTab; } set { mDisplayTab = value; } }
  }

  [A2LAttribute("IF_DATA", 2, A2LParentType = typeof(A2LCharacteristic), ElementName = "DIM")]
  [A2LAttribute("IF_DATA", 2, A2LParentType = typeof(A2LAxisPts), ElementName = "DIM")]
  [A2LAttribute("IF_DATA", 2, A2LParentType = typeof(A2LMemoryLayout), ElementName = "DIM")]
  public class A2LIfDataDimData : A2LElement
  {
    // Parameters
    eA2LAddrType mAddrType;
    int mAddress;
    [A2LParameter(0)] public eA2LAddrType AddrType { get { return mAddrType; } set { mAddrType = value; } }
    [A2LParameter(1)] public int Address { get { return mAddress; } set { mAddress = value; } }
  }

  [A2LAttribute("IF_DATA", 3, A2LParentType = typeof(A2LMeasurement), ElementName = "DIM")]
  public class A2LIfDataDimMeas : A2LElement
  {
    // Parameters
    int mAddress;
    eA2LAttribute mAttribute;
    eA2LDataSize mDataSize;
    [A2LParameter(0)] public int Address { get { return mAddress; } set { mAddress = value; } }
    [A2LParameter(1)] public eA2LAttribute Attribute { get { return mAttribute; } set { mAttribute = value; } }
    [A2LParameter(2)] public eA2LDataSize DataSize { get { return mDataSize; } set { mDataSize = value; } }
  }
}
