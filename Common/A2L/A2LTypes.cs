/*
 * Declares a minimal named-element interface and the enumerations used for memory layouts,
 * characteristics, conversions and data types. Almost every enum reserves 0 as NotSet, so an
 * unassigned field reads as NotSet; eA2LScalingUnit is the exception. Several enums give one value
 * two or more names.
 */
namespace Common.A2L
{
    public interface IA2LNamedElement
    {
        string Name { get; }
    }
    public enum eA2LAddrType
    {
        NotSet = 0,
        PBYTE = 1,
        PWORD = 2,
        PLONG = 3,
        DIRECT = 4,
        /// <summary>
        /// Direct is an alias with the same value 4 as DIRECT, so a value read back cannot tell
        /// which name was used. Enum.ToString may return either name.
        /// </summary>
        Direct = DIRECT
    }
    public enum eA2LAttribute
    {
        NotSet = 0,
        INTERN = 1,
        EXTERN = 2
    }
    public enum eA2LByteOrder
    {
        NotSet = 0,
        LITTLE_ENDIAN = 1,
        BIG_ENDIAN = 2,
        MSB_LAST = 3,
        MSB_FIRST = 4
    }
    public enum eA2LCharacteristicKind
    {
        NotSet = 0,
        VALUE = 1,
        CURVE = 2,
        MAP = 3,
        CUBOID = 4,
        VAL_BLK = 5,
        ASCII = 6,
        /// <summary>
        /// These aliases reuse the values of the upper-case members above. They add spellings only,
        /// not new kinds.
        /// </summary>
        Value = VALUE,
        Ascii = ASCII,
        ValBlk = VAL_BLK,
        VALUE_BLOCK = VAL_BLK,
        Array = VAL_BLK
    }
    public enum eA2LConversionType
    {
        NotSet = 0,
        TAB_INTP = 1,
        TAB_NOINTP = 2,
        TAB_VERB = 3,
        RAT_FUNC = 4,
        FORM = 5,
        IDENTICAL = 6,
        LINEAR = 7,
        Identical = IDENTICAL,
        Linear = RAT_FUNC
    }
    /// <summary>
    /// Each member's value equals its width in bytes.
    /// </summary>
    public enum eA2LDataSize
    {
        NotSet = 0,
        BYTE = 1,
        WORD = 2,
        LONG = 4
    }
    public enum eA2LDeposit
    {
        NotSet = 0,
        ABSOLUTE = 1,
        ABSOLUT = 1,
        DIFFERENCE = 2
    }
    public enum eA2LIndexMode
    {
        NotSet = 0,
        COLUMN_DIR = 1,
        ROW_DIR = 2,
        ALTERNATE_WITH_X = 3,
        ALTERNATE_WITH_Y = 4,
        ALTERNATE_CURVES = 5,
        ColumnDir = COLUMN_DIR,
        RowDir = ROW_DIR
    }
    public enum eA2LIndexOrder
    {
        NotSet = 0,
        INDEX_INCR = 1,
        INDEX_DECR = 2
    }
    public enum eA2LMemoryType
    {
        NotSet = 0,
        RAM = 1,
        EEPROM = 2,
        EPROM = 3,
        ROM = 4,
        REGISTER = 5,
        FLASH = 6
    }
    public enum eA2LPrgType
    {
        NotSet = 0,
        CODE = 1,
        DATA = 2,
        OFFLINE_DATA = 3,
        VARIABLES = 4,
        SERAM = 5,
        RESERVED = 6,
        CALIBRATION_VARIABLES = 7,
        EXCLUDE_FROM_FLASH = 8,
        PRG_CODE = 9,
        PRG_DATA = 10,
        PRG_RESERVED = 11,
        DataSystemConstants = 12
    }
    /// <summary>
    /// The low nibble holds the width in bytes and the high nibble holds the kind: 0 unsigned, 16
    /// signed, 32 float. For example, SWORD = 18 gives 18 &amp; SizeMask = 2 bytes and 18 &amp;
    /// TypeMask = 16, which is signed.
    /// </summary>
    public enum eA2LDataType
    {
        NotSet = 0,
        UBYTE = 1,
        SBYTE = 17,
        UWORD = 2,
        SWORD = 18,
        ULONG = 4,
        SLONG = 20,
        FLOAT32_IEEE = 36,
        FLOAT64_IEEE = 40,
        /// <summary>
        /// These members are mask and kind components, not storable types. DATATYPE_UNSIGNED shares
        /// 0 with NotSet.
        /// </summary>
        DATATYPE_UNSIGNED = 0,
        DATATYPE_SIGNED = 16,
        DATATYPE_FLOAT = 32,
        DATASIZE = 15,
        DATATYPE = 240,
        Unknown = NotSet,
        UByte = UBYTE,
        SByte = SBYTE,
        UWord = UWORD,
        SWord = SWORD,
        ULint = ULONG,
        SLint = SLONG,
        Float = FLOAT32_IEEE,
        Double = FLOAT64_IEEE,
        UInt = DATATYPE_UNSIGNED,
        Int = DATATYPE_SIGNED,
        SizeMask = DATASIZE,
        TypeMask = DATATYPE
    }
    /// <summary>
    /// Repeats only the eight concrete types of eA2LDataType with identical values, so a cast
    /// converts between the two enums without the masks and aliases.
    /// </summary>
    public enum eA2LDataTypeForUI
    {
        NotSet = 0,
        UBYTE = 1,
        SBYTE = 17,
        UWORD = 2,
        SWORD = 18,
        ULONG = 4,
        SLONG = 20,
        FLOAT32_IEEE = 36,
        FLOAT64_IEEE = 40
    }
    /// <summary>
    /// This enum has no NotSet, so its default value is us_1.
    /// </summary>
    public enum eA2LScalingUnit
    {
        us_1 = 0,
        us_10 = 1,
        us_100 = 2,
        ms_1 = 3,
        ms_10 = 4,
        ms_100 = 5,
        s_1 = 6,
        s_10 = 7,
        min = 8,
        hour = 8,
        day = 8,
        AngualarDegreesAngle = 100,
        Revolutions360DegressAngle = 101,
        Cycle720DegressAngle = 101,
        CylinderSegmentCombustion = 102,
        WhenFrameAvailable = 103,
        AlwaysIfNew = 104,
        WithoutFixedScaling = 1000
    }
}
