/*
 * Maps the A2L MEASUREMENT block onto A2LMeasurement. The eight values after the keyword fill the
 * properties tagged 0 to 7 in order, and the ECU_ADDRESS and ARRAY_SIZE keywords fill Address and
 * ArraySize. The conversion method is given by name and bound after the whole file is read. Two
 * IF_DATA classes, chosen by the name that follows IF_DATA, each hold a KP_BLOB with a
 * protocol-specific address, and AddressFor chooses between these addresses and ECU_ADDRESS.
 */
namespace Common.A2L
{
    /// <summary>
    /// The 8 matches the eight positional parameters, 0 to 7, below.
    /// </summary>
    [A2LAttribute("MEASUREMENT", 8)]
    public class A2LMeasurement : A2LElement, IA2LNamedElement
    {
        private string mName;
        private string mDescription;
        private eA2LDataType mDataType;
        private A2LCompuMethod mCompuMethod;
        private int mResolution;
        private double mAccurancy;
        private double mLowerLimit;
        private double mUpperLimit;

        private int mAddress;
        private int mArraySize;

        [A2LParameterAttribute(0)]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [A2LParameterAttribute(1)]
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        [A2LParameterAttribute(2)]
        public eA2LDataType DataType
        {
            get { return mDataType; }
            set { mDataType = value; }
        }

        /// <summary>
        /// The file gives a method name here. The loader queues the name and sets the reference
        /// once all elements exist, or sets null when the token is the class's null string.
        /// </summary>
        [A2LParameterAttribute(3, IsLateBinding = true)]
        public A2LCompuMethod CompuMethod
        {
            get { return mCompuMethod; }
            set { mCompuMethod = value; }
        }

        [A2LParameterAttribute(4)]
        public int Resolution
        {
            get { return mResolution; }
            set { mResolution = value; }
        }

        [A2LParameterAttribute(5)]
        public double Accurancy
        {
            get { return mAccurancy; }
            set { mAccurancy = value; }
        }

        [A2LParameterAttribute(6)]
        public double LowerLimit
        {
            get { return mLowerLimit; }
            set { mLowerLimit = value; }
        }

        [A2LParameterAttribute(7)]
        public double UpperLimit
        {
            get { return mUpperLimit; }
            set { mUpperLimit = value; }
        }

        /// <summary>
        /// Read through toInt, so a 0x hex value above 0x7FFFFFFF comes out negative.
        /// </summary>
        [A2LKeywordAttribute("ECU_ADDRESS")]
        public int Address
        {
            get { return mAddress; }
            set { mAddress = value; }
        }

        [A2LKeywordAttribute("ARRAY_SIZE")]
        public int ArraySize
        {
            get { return mArraySize; }
            set { mArraySize = value; }
        }

        /// <summary>
        /// For "CCP" or "KWP", matched case-sensitively, returns the KP_BLOB address from the
        /// matching IF_DATA child. Any other name, or a missing child, falls back to ECU_ADDRESS;
        /// AddressFor("ccp"), for example, returns Address.
        /// </summary>
        public int AddressFor(string protocolName)
        {
            switch(protocolName)
            {
                case "CCP":
                    {
                        A2LMeasurementIfDataCCP ifData = Find<A2LMeasurementIfDataCCP>();
                        if (ifData != null)
                        {
                            return ifData.KPBLOB.Address;
                        }
                        break;
                    }
                case "KWP":
                    {
                        A2LMeasurementIfDataKWP ifData = Find<A2LMeasurementIfDataKWP>();
                        if (ifData != null)
                        {
                            return ifData.KPBLOB.Address;
                        }
                        break;
                    }
            }

            return Address;
        }
    }

    /// <summary>
    /// Chosen only when IF_DATA under a MEASUREMENT is followed by the name ASAP1B_CCP. It has no
    /// positional parameters; its content comes through the KP_BLOB keyword.
    /// </summary>
    [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LMeasurement), ElementName = "ASAP1B_CCP")]
    class A2LMeasurementIfDataCCP : A2LElement
    {
        private KP_BLOB mKPBLOB;

        [A2LKeywordAttribute("KP_BLOB")]
        public KP_BLOB KPBLOB
        {
            get { return mKPBLOB; }
            set { mKPBLOB = value; }
        }


        /// <summary>
        /// Four positional values, in order: address extension, address, data size, raster.
        /// </summary>
        [A2LAttribute("KP_BLOB", 4, A2LParentType = typeof(A2LMeasurementIfDataCCP))]
        public class KP_BLOB : A2LElement
        {
            private int mAddressExtension;
            private int mAddress;
            private int mDataSize;
            private string mRaster;

            [A2LParameterAttribute(0)]
            public int AddressExtension
            {
                get { return mAddressExtension; }
                set { mAddressExtension = value; }
            }

            [A2LParameterAttribute(1)]
            public int Address
            {
                get { return mAddress; }
                set { mAddress = value; }
            }

            [A2LParameterAttribute(2)]
            public int DataSize
            {
                get { return mDataSize; }
                set { mDataSize = value; }
            }

            [A2LParameterAttribute(3)]
            public string Raster
            {
                get { return mRaster; }
                set { mRaster = value; }
            }
        }
    }

    /// <summary>
    /// Same scheme, chosen by the name ASAP1B_KWP2000.
    /// </summary>
    [A2LAttribute("IF_DATA", 0, A2LParentType = typeof(A2LMeasurement), ElementName = "ASAP1B_KWP2000")]
    class A2LMeasurementIfDataKWP : A2LElement
    {
        private KP_BLOB mKPBLOB;

        [A2LKeywordAttribute("KP_BLOB")]
        public KP_BLOB KPBLOB
        {
            get { return mKPBLOB; }
            set { mKPBLOB = value; }
        }


        /// <summary>
        /// Three values: address, address location, data size. Unlike the CCP form, there is no
        /// address extension before the address.
        /// </summary>
        [A2LAttribute("KP_BLOB", 3, A2LParentType = typeof(A2LMeasurementIfDataKWP))]
        public class KP_BLOB : A2LElement
        {
            private int mAddress;
            private string mAddressLocation;
            private int mDataSize;

            [A2LParameterAttribute(0)]
            public int Address
            {
                get { return mAddress; }
                set { mAddress = value; }
            }

            [A2LParameterAttribute(1)]
            public string AddressLocation
            {
                get { return mAddressLocation; }
                set { mAddressLocation = value; }
            }

            [A2LParameterAttribute(2)]
            public int DataSize
            {
                get { return mDataSize; }
                set { mDataSize = value; }
            }
        }
    }
}
