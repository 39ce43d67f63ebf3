/*
 * Plain holder for one limit on a scale and its color; the physical and logical values are set
 * independently, nothing here converts between them, and the class adds setters the interface
 * lacks.
 */
using System.Drawing;

namespace Common.Controls
{
    public class ScaleLimiter : IScaleLimiter
    {
        #region IScaleLimiter Members
	
        double mPhysicalValue;
        double mLogicalValue;
        protected Color mColor;
        public double PhysicalValue
        {
          get { return this.mPhysicalValue; }
          set { mPhysicalValue = value; }
        }

        public double LogicalValue
        {
          get { return this.mLogicalValue; }
          set { mLogicalValue = value; }
        }

        public Color Color
        {
          get { return this.mColor; }
          set { mColor = value; }
        }
	
        #endregion
    }
}
