using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace Common.Controls 
{
    /// <summary>
    /// Provides a way to identify the shape of a control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public abstract class ControlShapeAttribute : Attribute
	{
        public virtual eHitTest HitTest(Control Control, Point MouseLocation)
        {
            if (Control.Bounds.Contains(MouseLocation))
                return eHitTest.MouseMove;
            else
                return eHitTest.NoWhere;
        }
    }

    //---------------------------------------------------------------
    public class ControlShapeRectangularAttribute : ControlShapeAttribute
    {
        public ControlShapeRectangularAttribute()
        {
        }

        public override eHitTest HitTest(Control Control, Point MouseLocation)
        {            
            eHitTest was = eHitTest.NoWhere;
            
            // Check we are inside the bounds of the control
            if (MouseLocation.X < 0 || MouseLocation.X >= Control.Width || 
                MouseLocation.Y < 0 || MouseLocation.Y >= Control.Height)
                return was;

			return was;
        }
    }
}
