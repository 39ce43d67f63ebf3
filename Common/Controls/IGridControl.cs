/*
 * Contract for a control that exposes a Grid and a lock state.
 */
namespace Common.Controls
{
    public interface IGridControl
    {
        Grid Grid { get; }
        bool IsLocked { get; }
    }
}
