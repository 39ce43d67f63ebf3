/*
 * Labels measurements with source GDU, so FullName reads GDU\ followed by the measurement name;
 * everything else comes from the base.
 */
namespace MAT.Document
{
    using Common.A2L;

    public class DisplayGDUDataElement : DisplayDataElement
    {
        public DisplayGDUDataElement(A2LMeasurement a2LMeasurement, UserDefinedLabel userDefinedLabel) : base(a2LMeasurement, userDefinedLabel)
        {
        }

        public override string Source
        {
            get
            {
                return "GDU";
            }
        }
    }
}
