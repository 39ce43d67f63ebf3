/*
 * Contract for an item on a grid: bounds, selection and lock state.
 */
using System.Drawing;

namespace Common.Controls
{
    public interface IGridItem
    {
        Rectangle Bounds { get; set; }
        bool Selected { get; set; }
        bool IsLocked { get; }
    }
}
