/*
 * Holds MOD_PAR: one positional comment, keyword-tagged strings and numbers, and three lists of
 * child elements. Each keyword takes its value from the token that follows it, and ADDR_EPK and
 * NO_OF_INTERFACES accept 0x hex.
 */
namespace Common.A2L
{
    [A2LAttribute("MOD_PAR", 1)]
    public class A2LModPar : A2LElement
    {
        /// <summary>
        /// The three lists have no setter, so parsed children can reach them only through the
        /// loader's path that reads the list and calls Add. They therefore exist from construction
        /// and are never replaced.
        /// </summary>
        private SmartList<A2LMemorySegment> mMemorySegments = new SmartList<A2LMemorySegment>();
        private SmartList<A2LSystemConstant> mSystemConstants = new SmartList<A2LSystemConstant>();
        private SmartList<A2LMemoryLayout> mMemoryLayouts = new SmartList<A2LMemoryLayout>(3);

        private string mComment;
        private string mVersion;
        private int mAddrEPK;
        private string mEPK;
        private string mSupplier;
        private string mCustomer;
        private string mCustomerNo;
        private string mUser;
        private string mPhoneNo;
        private string mECU;
        private string mCPUType;
        private int mNoOfInterfaces;

        [A2LParameterAttribute(0)]
        public string Comment
        {
            get { return mComment; }
            set { mComment = value; }
        }

        [A2LKeywordAttribute("VERSION")]
        public string Version
        {
            get { return mVersion; }
            set { mVersion = value; }
        }

        /// <summary>
        /// Each SYSTEM_CONSTANTS keyword under MOD_PAR is matched to this property, whose items are
        /// A2LSystemConstant.
        /// </summary>
        [A2LKeywordAttribute("SYSTEM_CONSTANTS")]
        public SmartList<A2LSystemConstant> SystemConstants
        {
            get { return mSystemConstants; }
        }
        
        [A2LKeywordAttribute("MEMORY_SEGMENT")]
        public SmartList<A2LMemorySegment> MemorySegments
        {
            get { return mMemorySegments; }
        }

        [A2LKeywordAttribute("MEMORY_LAYOUT")]
        public SmartList<A2LMemoryLayout> MemoryLayouts
        {
            get { return mMemoryLayouts; }
        }

        [A2LKeywordAttribute("NO_OF_INTERFACES")]
        public int NoOfInterfaces
        {
            get { return mNoOfInterfaces; }
            set { mNoOfInterfaces = value; }
        }

        [A2LKeywordAttribute("CPU_TYPE")]
        public string CPUType
        {
            get { return mCPUType; }
            set { mCPUType = value; }
        }

        [A2LKeywordAttribute("ECU")]
        public string ECU
        {
            get { return mECU; }
            set { mECU = value; }
        }

        [A2LKeywordAttribute("PHONE_NO")]
        public string PhoneNo
        {
            get { return mPhoneNo; }
            set { mPhoneNo = value; }
        }

        [A2LKeywordAttribute("USER")]
        public string User
        {
            get { return mUser; }
            set { mUser = value; }
        }

        [A2LKeywordAttribute("CUSTOMER_NO")]
        public string CustomerNo
        {
            get { return mCustomerNo; }
            set { mCustomerNo = value; }
        }

        [A2LKeywordAttribute("CUSTOMER")]
        public string Customer
        {
            get { return mCustomer; }
            set { mCustomer = value; }
        }

        [A2LKeywordAttribute("SUPPLIER")]
        public string Supplier
        {
            get { return mSupplier; }
            set { mSupplier = value; }
        }

        [A2LKeywordAttribute("EPK")]
        public string EPK
        {
            get { return mEPK; }
            set { mEPK = value; }
        }

        /// <summary>
        /// Read through toInt, so an address written as 0x80000000 or higher comes out negative.
        /// </summary>
        [A2LKeywordAttribute("ADDR_EPK")]
        public int AddrEPK
        {
            get { return mAddrEPK; }
            set { mAddrEPK = value; }
        }
    }
}
