/*
 * Carries the pair of SandDock dock controls involved in one activation change: the control that
 * has just become active and the one that lost activation.
 */
namespace Common.Framework
{
    public class DockControlActivatedEventArgs : System.EventArgs
    {
        public readonly TD.SandDock.DockControl ActivatedDockControl;
        public readonly TD.SandDock.DockControl InactivatedDockControl;

        public DockControlActivatedEventArgs(TD.SandDock.DockControl activatedDockControl, TD.SandDock.DockControl inactivatedDockControl)
        {
            InactivatedDockControl = inactivatedDockControl;
            ActivatedDockControl = activatedDockControl;
        }
    }
}
