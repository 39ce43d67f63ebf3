/*
 * Hit-test result flags and the contract for shapes that test a mouse point against themselves.
 * The low four bits give the kind of hit, and MouseOperation masks them. The next four bits give
 * the side touched, and Sides masks them, so a corner is two side bits together.
 */
using System;
using System.Drawing;

namespace Common.Controls
{
  /// <summary>
  /// Describes the state of the mouse hit test action. 
  /// </summary>
  [Flags]
  public enum eHitTest
  {
    /// <summary> Mouse is nowhere near the object.  </summary>
    NoWhere,

    /// <summary> Mouse is positioned inside a shape.  </summary>
    MouseInside = 0x1,

    /// <summary> Mouse is positioned on a shape (line or curve). </summary>
    MouseMove = 0x2,

    /// <summary> Mouse is positioned on a sizing handle. </summary>
    MouseSize = 0x4,

    /// <summary> Mouse is positioned on a band between back and front rectangles in a window or a dialog. </summary>
    MouseBand = 0x8,
    /// <summary>
    /// Union of MouseInside, MouseMove, MouseSize and MouseBand.
    /// </summary>
    MouseOperation = 0xf,

    /// <summary> Mouse is touching the left side of the shape - left, top-left, bottom-left. </summary>
    SideLeft = 0x10,
    /// <summary> Mouse is touching the right side of the shape - right, top-right, bottom-right. </summary>
    SideRight = 0x20,
    /// <summary> Mouse is touching the top side of the shape - top, top-left, top-right. </summary>
    SideTop = 0x40,
    /// <summary> Mouse is touching the bottom side of the shape - bottom, bottom-left, bottom-right. </summary>
    SideBottom = 0x80,
    /// <summary>
    /// SideLeft|SideTop is 0x50, and (value &amp; Sides) != 0 tells whether any side was hit.
    /// </summary>
    Sides = 0xf0,

    /// <summary> Mouse is on the content of the shape. </summary>
    Content = MouseInside,
    /// <summary> The control itself handles the mouse: no grid operation. </summary>
    HTCLIENT = NoWhere
  }

    public interface IControlShape
    {
        eHitTest HitTest(Point mouseLocation, eHitTest hitTest);
    }
}
