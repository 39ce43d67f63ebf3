// Stand-in for TD.SandDock's DockControl, DockableWindow and TabbedDocument. A DockControl is a UserControl
// that holds one content control (docked Fill, so content.Parent is the DockControl) and is shown by its
// SandDockManager: a DockableWindow in a side area (Left, Right, Top or Bottom), a TabbedDocument as a tab
// in the centre. Open, Close and Activate go through the manager; Close raises Closed.
using System;
using System.Windows.Forms;

namespace TD.SandDock
{
    public class DockControl : UserControl
    {
        private Guid mGuid = Guid.NewGuid();
        internal SandDockManager mManager;
        internal bool mOpen;

        public DockControl()
        {
        }

        public DockControl(SandDockManager manager, Control content, string text)
        {
            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                Controls.Add(content);
            }
            Text = text;
            if (manager != null)
            {
                manager.Register(this);
            }
        }

        /// <summary>Identifies the control in layout strings.</summary>
        public Guid Guid
        {
            get { return mGuid; }
            set { mGuid = value; }
        }

        public bool IsOpen
        {
            get { return mOpen; }
        }

        /// <summary>Raised by Close, after the control has left the screen.</summary>
        public event EventHandler Closed;

        public void Open()
        {
            Open(WindowOpenMethod.OnScreenSelect);
        }

        public virtual void Open(WindowOpenMethod openMethod)
        {
            if (mManager != null)
            {
                mManager.OpenControl(this, openMethod);
            }
            else
            {
                mOpen = true;
                Visible = true;
            }
        }

        /// <summary>Hides the control (a document loses its tab) and raises Closed; does nothing if it is not open.</summary>
        public virtual void Close()
        {
            if (!mOpen)
            {
                return;
            }
            if (mManager != null)
            {
                mManager.CloseControl(this);
            }
            else
            {
                mOpen = false;
                Visible = false;
            }
            OnClosed(EventArgs.Empty);
        }

        /// <summary>Opens the control if needed, selects its tab and gives it the focus.</summary>
        public void Activate()
        {
            Open(WindowOpenMethod.OnScreenActivate);
        }

        internal void RaiseClosed()
        {
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (mManager != null)
            {
                mManager.OnDockControlTextChanged(this);
            }
        }

        internal void FocusContent()
        {
            if (!ContainsFocus && !SelectNextControl(null, true, true, true, false))
            {
                Focus();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && mManager != null)
            {
                mManager.Unregister(this);
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A tool window. It starts closed unless a DockContainer holds it (designer-placed windows start open);
    /// it docks at the side named by its layout entry or, without one, by DockLocation (default Right).
    /// </summary>
    public class DockableWindow : DockControl
    {
        private ContainerDockLocation mDockLocation = ContainerDockLocation.Right;

        public DockableWindow()
        {
            Visible = false;
        }

        public DockableWindow(SandDockManager manager, Control content, string text)
            : base(manager, content, text)
        {
            if (!mOpen)
            {
                Visible = false;
            }
        }

        /// <summary>The side the window docks to; setting it moves the window there (Center means Right).</summary>
        public ContainerDockLocation DockLocation
        {
            get { return mDockLocation; }
            set
            {
                mDockLocation = value;
                if (mManager != null)
                {
                    mManager.MoveWindow(this, value);
                }
            }
        }

        /// <summary>Windows never float here.</summary>
        public bool IsFloating
        {
            get { return false; }
        }
    }

    /// <summary>A document shown as a tab in the centre; its tab caption follows Text.</summary>
    public class TabbedDocument : DockControl
    {
        internal System.Windows.Forms.TabPage mPage;

        public TabbedDocument()
        {
        }

        public TabbedDocument(SandDockManager manager, Control content, string text)
            : base(manager, content, text)
        {
        }
    }
}
