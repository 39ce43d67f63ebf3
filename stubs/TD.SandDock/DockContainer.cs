// Stand-in for TD.SandDock's DockContainer and its layout systems, as a form designer uses them: the
// DockContainer receives DockableWindows in Controls and, once Manager is set, hands them to that manager
// open, at the side given by its own Dock (Right when it has none) with its width or height; it then stays
// hidden. The layout systems only carry their constructor arguments.
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    public class DockContainer : ContainerControl
    {
        private SandDockManager mManager;
        private LayoutSystemBase mLayoutSystem;

        public LayoutSystemBase LayoutSystem
        {
            get { return mLayoutSystem; }
            set { mLayoutSystem = value; }
        }

        public SandDockManager Manager
        {
            get { return mManager; }
            set
            {
                mManager = value;
                if (mManager != null)
                {
                    // Once a manager is set, this stub hides the container and moves its windows
                    // into the manager's own side areas, whereas SandDock's DockContainer stays on
                    // the form and shows the docked windows inside its own bounds.
                    Visible = false;
                    HandOverWindows();
                }
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (mManager != null)
            {
                HandOverWindows();
            }
        }

        private void HandOverWindows()
        {
            ContainerDockLocation location;
            switch (Dock)
            {
                case DockStyle.Left: location = ContainerDockLocation.Left; break;
                case DockStyle.Top: location = ContainerDockLocation.Top; break;
                case DockStyle.Bottom: location = ContainerDockLocation.Bottom; break;
                default: location = ContainerDockLocation.Right; break;
            }
            bool vertical = location == ContainerDockLocation.Left || location == ContainerDockLocation.Right;
            int extent = vertical ? Width : Height;
            if (extent <= 0 && mLayoutSystem != null)
            {
                extent = vertical ? mLayoutSystem.Size.Width : mLayoutSystem.Size.Height;
            }

            DockableWindow selected = null;
            ControlLayoutSystem controlLayout = FindControlLayout(mLayoutSystem);
            if (controlLayout != null)
            {
                selected = controlLayout.SelectedControl as DockableWindow;
            }

            DockableWindow[] windows = new DockableWindow[Controls.Count];
            int count = 0;
            foreach (Control control in Controls)
            {
                DockableWindow window = control as DockableWindow;
                if (window != null)
                {
                    windows[count++] = window;
                }
            }
            for (int i = 0; i < count; i++)
            {
                mManager.AddContainerWindow(windows[i], location, extent);
            }
            if (selected != null && selected.mManager == mManager)
            {
                mManager.OpenControl(selected, WindowOpenMethod.OnScreenSelect);
            }
        }

        private static ControlLayoutSystem FindControlLayout(LayoutSystemBase layoutSystem)
        {
            ControlLayoutSystem controlLayout = layoutSystem as ControlLayoutSystem;
            if (controlLayout != null)
            {
                return controlLayout;
            }
            SplitLayoutSystem split = layoutSystem as SplitLayoutSystem;
            if (split != null && split.LayoutSystems != null)
            {
                foreach (LayoutSystemBase child in split.LayoutSystems)
                {
                    controlLayout = FindControlLayout(child);
                    if (controlLayout != null)
                    {
                        return controlLayout;
                    }
                }
            }
            return null;
        }
    }

    public abstract class LayoutSystemBase
    {
        internal Size Size;
    }

    public class SplitLayoutSystem : LayoutSystemBase
    {
        internal readonly Orientation SplitMode;
        internal readonly LayoutSystemBase[] LayoutSystems;

        public SplitLayoutSystem(int desiredWidth, int desiredHeight, Orientation splitMode, LayoutSystemBase[] layoutSystems)
        {
            Size = new Size(desiredWidth, desiredHeight);
            SplitMode = splitMode;
            LayoutSystems = layoutSystems;
        }
    }

    public class ControlLayoutSystem : LayoutSystemBase
    {
        internal readonly DockControl[] Controls;
        internal readonly DockControl SelectedControl;

        public ControlLayoutSystem(int desiredWidth, int desiredHeight, DockControl[] controls, DockControl selectedControl)
        {
            Size = new Size(desiredWidth, desiredHeight);
            Controls = controls;
            SelectedControl = selectedControl;
        }
    }
}
