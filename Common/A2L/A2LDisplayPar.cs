/*
 * Binds the six positional arguments of a DISPLAY_PAR element to properties by index, in
 * declaration order.
 */
namespace Common.A2L
{
    [A2LAttribute("DISPLAY_PAR", 6)]
    public class A2LDisplayPar : A2LElement
    {
        #region Properties

        int mPara1;
        [A2LParameter(0)]
        public int Para1
        {
            get { return this.mPara1; }
            set { this.mPara1 = value; }
        }

        int mPara2;
        [A2LParameter(1)]
        public int Para2
        {
            get { return this.mPara2; }
            set { this.mPara2 = value; }
        }

        int mPara3;
        [A2LParameter(2)]
        public int Para3
        {
            get { return this.mPara3; }
            set { this.mPara3 = value; }
        }

        int mPara4;
        [A2LParameter(3)]
        public int Para4
        {
            get { return this.mPara4; }
            set { this.mPara4 = value; }
        }

        /// <summary>
        /// Argument slot 4 is read as text into Name, while every other slot is an int.
        /// </summary>
        string mName;
        [A2LParameter(4)]
        public string Name
        {
            get { return this.mName; }
            set { this.mName = value; }
        }

        /// <summary>
        /// Slot 5, the sixth argument, is the last of the six declared by the class attribute.
        /// </summary>
        int mPara6;
        [A2LParameter(5)]
        public int Para6
        {
            get { return this.mPara6; }
            set { this.mPara6 = value; }
        }

        #endregion
    }
}
