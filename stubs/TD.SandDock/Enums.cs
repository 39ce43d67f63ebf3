// Stand-in for TD.SandDock's small types: how a window or document is opened, the side a tool window
// docks to, and SandDock's own TabPage (only ever used here as a return type).
namespace TD.SandDock
{
    public enum WindowOpenMethod
    {
        /// <summary>Show the window and select its tab, without moving the keyboard focus.</summary>
        OnScreenSelect,
        /// <summary>Show the window, select its tab and give it the keyboard focus.</summary>
        OnScreenActivate
    }

    public enum ContainerDockLocation
    {
        Left,
        Right,
        Top,
        Bottom,
        /// <summary>The centre holds the tabbed documents; a tool window asked to dock here docks Right.</summary>
        Center
    }

    public class TabPage : System.Windows.Forms.Panel
    {
    }
}
