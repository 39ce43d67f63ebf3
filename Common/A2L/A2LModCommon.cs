/*
 * Holds MOD_COMMON: one positional name, and a BYTE_ORDER keyword whose next token is parsed as an
 * eA2LByteOrder by name, ignoring case.
 */
namespace Common.A2L
{
    [A2LAttribute("MOD_COMMON", 1)]
    public class A2LModCommon : A2LElement
    {
        private string mName;
        private eA2LByteOrder mByteOrder;
        
        [A2LParameterAttribute(0)]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [A2LKeywordAttribute("BYTE_ORDER")]
        public eA2LByteOrder ByteOrder
        {
            get { return mByteOrder; }
            set { mByteOrder = value; }
        }
    }
}
