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
            if (Control.ClientRectangle.Contains(MouseLocation))
                return eHitTest.MouseMove;
            else
                return eHitTest.NoWhere;
        }
    }

    //---------------------------------------------------------------
    public class ControlShapeRectangularAttribute : ControlShapeAttribute
    {
        /// <summary>
        /// Width in pixels of the edge band that sizes the control
        /// </summary>
        const int BorderWidth = 4;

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

            // Near an edge the control is sized from that edge (a corner sizes two), elsewhere it
            // is moved.
            if (MouseLocation.X < BorderWidth) was |= eHitTest.SideLeft;
            if (MouseLocation.X >= Control.Width - BorderWidth) was |= eHitTest.SideRight;
            if (MouseLocation.Y < BorderWidth) was |= eHitTest.SideTop;
            if (MouseLocation.Y >= Control.Height - BorderWidth) was |= eHitTest.SideBottom;
            was |= (was == eHitTest.NoWhere) ? eHitTest.MouseMove : eHitTest.MouseSize;

            switch (was & eHitTest.Sides)
            {
                case eHitTest.SideLeft: case eHitTest.SideRight: Control.Cursor = Cursors.SizeWE; break;
                case eHitTest.SideTop: case eHitTest.SideBottom: Control.Cursor = Cursors.SizeNS; break;
                case eHitTest.SideLeft | eHitTest.SideTop: case eHitTest.SideRight | eHitTest.SideBottom: Control.Cursor = Cursors.SizeNWSE; break;
                case eHitTest.SideRight | eHitTest.SideTop: case eHitTest.SideLeft | eHitTest.SideBottom: Control.Cursor = Cursors.SizeNESW; break;
                default: Control.Cursor = Cursors.SizeAll; break;
            }
			return was;
        }
    }
}
