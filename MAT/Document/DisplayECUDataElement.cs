/*
 * Labels measurements with source ECU, so FullName reads ECU\ followed by the measurement name;
 * everything else comes from the base.
 */
namespace MAT.Document
{
    using Common.A2L;

    public class DisplayECUDataElement : DisplayDataElement
    {
        public DisplayECUDataElement(A2LMeasurement a2LMeasurement, UserDefinedLabel userDefinedLabel) : base(a2LMeasurement, userDefinedLabel)
        {
        }

        public override string Source
        {
            get
            {
                return "ECU";
            }
        }
    }
}
