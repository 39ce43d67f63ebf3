/*
 * Models a COMPU_METHOD element whose five positional arguments fill the properties tagged 0 to 4,
 * while its COEFFS keyword carries six numbers. The six write-only CoeffsN properties form one
 * array keyword in A2LClassInfo. Slot i is bound to the property that writes mCoeffs[i], so all
 * six values can be read together through Coeffs.
 */
namespace Common.A2L
{
    [A2LAttribute("COMPU_METHOD", 5)]
    public class A2LCompuMethod : A2LElement, IA2LNamedElement
	{
        #region Properties
        string mName;
        [A2LParameter(0)]
        public string Name
        {
            get { return this.mName; }
            set { this.mName = value; }
        }

        string mDescription;
        [A2LParameter(1)]
        public string Description
        {
            get { return this.mDescription; }
            set { this.mDescription = value; }
        }

        eA2LConversionType mConversionType;
        [A2LParameter(2)]
        public eA2LConversionType ConversionType
        {
            get { return this.mConversionType; }
            set { this.mConversionType = value; }
        }

        string mFormat;
        [A2LParameter(3)]
        public string Format
        {
            get { return this.mFormat; }
            set { this.mFormat = value; }
        }

        string mUnit;
        [A2LParameter(4)]
        public string Unit
        {
            get { return this.mUnit; }
            set { this.mUnit = value; }
        }

        /// <summary>
        /// The array must hold at least six elements, since the slot setters index 0 to 5.
        /// </summary>
        double[] mCoeffs;
        public double[] Coeffs
        {
            get { return this.mCoeffs; }
            set { this.mCoeffs = value; }
        }
        /// <summary>
        /// All six attributes must repeat ArraySize 6, because the first one registered sizes the
        /// shared slot array.
        /// </summary>
        [A2LKeyword("COEFFS", ArraySize = 6, ArrayIndex = 0)]
        public double Coeffs0
        {
            set { this.mCoeffs[0] = value; }
        }

        [A2LKeyword("COEFFS", ArraySize = 6, ArrayIndex = 1)]
        public double Coeffs1
        {
            set { this.mCoeffs[1] = value; }
        }

        [A2LKeyword("COEFFS", ArraySize = 6, ArrayIndex = 2)]
        public double Coeffs2
        {
            set { this.mCoeffs[2] = value; }
        }

        [A2LKeyword("COEFFS", ArraySize = 6, ArrayIndex = 3)]
        public double Coeffs3
        {
            set { this.mCoeffs[3] = value; }
        }

        [A2LKeyword("COEFFS", ArraySize = 6, ArrayIndex = 4)]
        public double Coeffs4
        {
            set { this.mCoeffs[4] = value; }
        }

        [A2LKeyword("COEFFS", ArraySize = 6, ArrayIndex = 5)]
        public double Coeffs5
        {
            set { this.mCoeffs[5] = value; }
        }

        #endregion

        public A2LCompuMethod()
		{
             // Allocated here because the slot setters write straight into the array and would
             // fail on null.
             mCoeffs = new double[6];
		}
	}
}
