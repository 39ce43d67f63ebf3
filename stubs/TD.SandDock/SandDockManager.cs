// Stand-in for TD.SandDock's SandDockManager: lays out the DockControls it owns inside DockSystemContainer.
// Tool windows (DockableWindow) dock in four side areas (Left, Right, Top, Bottom), each with a splitter to
// resize it, a caption with a close box and, when more than one window is open there, a row of tabs.
// Tabbed documents fill the centre as the pages of a TabControl. GetLayout/SetLayout save and restore the
// tool windows in this stand-in's own text format (see GetLayout).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace TD.SandDock
{
    public class SandDockManager : Component
    {
        private const string LayoutPrefix = "layout:";
        private static readonly ContainerDockLocation[] SideOrder =
        {
            ContainerDockLocation.Left, ContainerDockLocation.Right, ContainerDockLocation.Top, ContainerDockLocation.Bottom
        };

        private Control mDockSystemContainer;
        private Form mOwnerForm;
        private readonly List<DockControl> mDockControls = new List<DockControl>();
        private readonly Dictionary<ContainerDockLocation, DockSide> mSides = new Dictionary<ContainerDockLocation, DockSide>();
        private readonly Panel mDocumentArea;
        private readonly TabControl mDocumentTabs;
        private readonly CloseBox mCloseDocumentButton;
        private DockControl mLastActiveTabbedDocument;

        public SandDockManager()
        {
            foreach (ContainerDockLocation location in SideOrder)
            {
                mSides[location] = new DockSide(this, location);
            }

            mDocumentArea = new Panel();
            mDocumentArea.Dock = DockStyle.Fill;
            mDocumentArea.BackColor = SystemColors.AppWorkspace;
            mDocumentArea.Resize += delegate { PlaceCloseDocumentButton(); };

            mDocumentTabs = new TabControl();
            mDocumentTabs.Dock = DockStyle.Fill;
            mDocumentTabs.Visible = false;
            mDocumentTabs.SelectedIndexChanged += delegate { CheckActiveTabbedDocument(); };
            mDocumentTabs.MouseUp += DocumentTabs_MouseUp;

            mCloseDocumentButton = new CloseBox();
            mCloseDocumentButton.Size = new Size(18, 18);
            mCloseDocumentButton.Visible = false;
            mCloseDocumentButton.Click += delegate
            {
                DockControl active = ActiveTabbedDocument;
                if (active != null)
                {
                    active.Close();
                }
            };

            // The close button is added first so that it lies on top of the tab headers.
            mDocumentArea.Controls.Add(mCloseDocumentButton);
            mDocumentArea.Controls.Add(mDocumentTabs);
        }

        /// <summary>
        /// The control that hosts the docking: side areas and splitters are docked to its edges and the
        /// document area fills the rest.
        /// </summary>
        public Control DockSystemContainer
        {
            get { return mDockSystemContainer; }
            set
            {
                if (mDockSystemContainer == value)
                {
                    return;
                }
                if (mDockSystemContainer != null)
                {
                    mDockSystemContainer.Controls.Remove(mDocumentArea);
                    foreach (DockSide side in mSides.Values)
                    {
                        mDockSystemContainer.Controls.Remove(side.Splitter);
                        mDockSystemContainer.Controls.Remove(side);
                    }
                }
                mDockSystemContainer = value;
                if (mDockSystemContainer != null)
                {
                    // The last control added docks first: Left and Right get the full height, Top and
                    // Bottom lie between them, each splitter lies inside its area, the documents fill the rest.
                    mDockSystemContainer.SuspendLayout();
                    mDockSystemContainer.Controls.Add(mDocumentArea);
                    for (int i = SideOrder.Length - 1; i >= 0; i--)
                    {
                        DockSide side = mSides[SideOrder[i]];
                        mDockSystemContainer.Controls.Add(side.Splitter);
                        mDockSystemContainer.Controls.Add(side);
                    }
                    mDocumentArea.BringToFront();
                    mDockSystemContainer.ResumeLayout(true);
                }
            }
        }

        public Form OwnerForm
        {
            get { return mOwnerForm; }
            set { mOwnerForm = value; }
        }

        /// <summary>Raised whenever the selected document tab changes, by the user or by code.</summary>
        public event EventHandler ActiveTabbedDocumentChanged;

        /// <summary>The document whose tab is selected, or null when no document is open.</summary>
        public DockControl ActiveTabbedDocument
        {
            get
            {
                System.Windows.Forms.TabPage page = mDocumentTabs.SelectedTab;
                return page != null ? page.Tag as DockControl : null;
            }
            set
            {
                TabbedDocument document = value as TabbedDocument;
                if (document == null || document.mManager != this || document == ActiveTabbedDocument)
                {
                    return;
                }
                OpenControl(document, WindowOpenMethod.OnScreenSelect);
            }
        }

        /// <summary>The open tabbed documents in tab order.</summary>
        public DockControl[] Documents
        {
            get
            {
                List<DockControl> documents = new List<DockControl>();
                foreach (System.Windows.Forms.TabPage page in mDocumentTabs.TabPages)
                {
                    DockControl document = page.Tag as DockControl;
                    if (document != null)
                    {
                        documents.Add(document);
                    }
                }
                return documents.ToArray();
            }
        }

        /// <summary>All tool windows and documents of this manager, open or not.</summary>
        public DockControl[] GetDockControls()
        {
            return mDockControls.ToArray();
        }

        /// <summary>
        /// "layout:" followed by one entry per tool window, separated by ';': guid,side,open,size. The guid
        /// is DockControl.Guid ("D" format), side is Left, Right, Top or Bottom, open is 1 or 0 and size is
        /// the width (Left, Right) or height (Top, Bottom) of that side's area in pixels. Entries of one
        /// side are in tab order.
        /// </summary>
        public string GetLayout()
        {
            // SandDock's GetLayout returns the layout as XML, but this stub writes its own short
            // text instead, and its SetLayout ignores any string that does not start with
            // "layout:", such as saved XML.
            StringBuilder layout = new StringBuilder(LayoutPrefix);
            bool first = true;
            foreach (ContainerDockLocation location in SideOrder)
            {
                DockSide side = mSides[location];
                foreach (DockableWindow window in side.Windows)
                {
                    if (!first)
                    {
                        layout.Append(';');
                    }
                    first = false;
                    layout.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                        window.Guid.ToString("D"), location, window.IsOpen ? 1 : 0, side.Extent);
                }
            }
            return layout.ToString();
        }

        /// <summary>
        /// Applies a string made by GetLayout: each named window moves to its side (in entry order), is
        /// opened or closed, and the side sizes are set. Windows not named keep their state. Null, empty
        /// or foreign strings (anything not starting with "layout:") and entries that cannot be read or
        /// name no window of this manager are ignored.
        /// </summary>
        public void SetLayout(string layout)
        {
            if (layout == null)
            {
                return;
            }
            layout = layout.Trim();
            if (!layout.StartsWith(LayoutPrefix, StringComparison.Ordinal))
            {
                return;
            }

            List<DockableWindow> usedWindows = new List<DockableWindow>();
            List<DockableWindow> closedWindows = new List<DockableWindow>();
            if (mDockSystemContainer != null)
            {
                mDockSystemContainer.SuspendLayout();
            }
            try
            {
                foreach (string entry in layout.Substring(LayoutPrefix.Length).Split(';'))
                {
                    string[] parts = entry.Split(',');
                    Guid guid;
                    ContainerDockLocation location;
                    int size;
                    if (parts.Length != 4
                        || !Guid.TryParse(parts[0].Trim(), out guid)
                        || !TryParseSide(parts[1].Trim(), out location)
                        || (parts[2].Trim() != "0" && parts[2].Trim() != "1")
                        || !int.TryParse(parts[3].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
                    {
                        continue;
                    }

                    DockSide side = mSides[location];
                    if (size > 0)
                    {
                        side.Extent = size;
                    }

                    // Two windows with the same Guid take the entries in turn, so the string round-trips.
                    DockableWindow window = null;
                    foreach (DockControl dockControl in mDockControls)
                    {
                        DockableWindow candidate = dockControl as DockableWindow;
                        if (candidate != null && candidate.Guid == guid && !usedWindows.Contains(candidate))
                        {
                            window = candidate;
                            break;
                        }
                    }
                    if (window == null)
                    {
                        continue;
                    }
                    usedWindows.Add(window);

                    bool open = parts[2].Trim() == "1";
                    if (window.mOpen && !open)
                    {
                        closedWindows.Add(window);
                    }
                    PutWindow(window, location);
                    window.mOpen = open;
                }
            }
            finally
            {
                foreach (DockSide side in mSides.Values)
                {
                    side.UpdateView();
                }
                if (mDockSystemContainer != null)
                {
                    mDockSystemContainer.ResumeLayout(true);
                }
            }

            foreach (DockableWindow window in closedWindows)
            {
                window.RaiseClosed();
            }
        }

        private static bool TryParseSide(string text, out ContainerDockLocation location)
        {
            foreach (ContainerDockLocation side in SideOrder)
            {
                if (string.Equals(text, side.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    location = side;
                    return true;
                }
            }
            location = ContainerDockLocation.Right;
            return false;
        }

        private static ContainerDockLocation SideFor(ContainerDockLocation location)
        {
            return location == ContainerDockLocation.Center ? ContainerDockLocation.Right : location;
        }

        internal void Register(DockControl dockControl)
        {
            if (dockControl.mManager == this && mDockControls.Contains(dockControl))
            {
                return;
            }
            if (dockControl.mManager != null)
            {
                dockControl.mManager.Unregister(dockControl);
            }
            dockControl.mManager = this;
            mDockControls.Add(dockControl);

            DockableWindow window = dockControl as DockableWindow;
            if (window != null)
            {
                PutWindow(window, SideFor(window.DockLocation));
                mSides[SideFor(window.DockLocation)].UpdateView();
            }
        }

        /// <summary>A window a DockContainer holds: it joins this manager, open, at the container's side.</summary>
        internal void AddContainerWindow(DockableWindow window, ContainerDockLocation location, int extent)
        {
            Register(window);
            DockSide side = mSides[SideFor(location)];
            if (extent > 0)
            {
                side.Extent = extent;
            }
            PutWindow(window, side.Side);
            window.mOpen = true;
            side.UpdateView();
        }

        internal void Unregister(DockControl dockControl)
        {
            mDockControls.Remove(dockControl);

            DockableWindow window = dockControl as DockableWindow;
            if (window != null)
            {
                foreach (DockSide side in mSides.Values)
                {
                    if (side.Windows.Contains(window))
                    {
                        side.RemoveWindow(window);
                        side.UpdateView();
                    }
                }
            }

            TabbedDocument document = dockControl as TabbedDocument;
            if (document != null && document.mPage != null)
            {
                System.Windows.Forms.TabPage page = document.mPage;
                document.mPage = null;
                document.mOpen = false;
                RemoveDocumentPage(page);
                page.Controls.Remove(document);
                page.Dispose();
                UpdateDocumentArea();
                CheckActiveTabbedDocument();
            }
            dockControl.mManager = null;
        }

        internal void MoveWindow(DockableWindow window, ContainerDockLocation location)
        {
            DockSide oldSide = SideOf(window);
            PutWindow(window, SideFor(location));
            if (oldSide != null)
            {
                oldSide.UpdateView();
            }
            mSides[SideFor(location)].UpdateView();
        }

        /// <summary>Moves the window to the end of the side's tab order (no view update).</summary>
        private void PutWindow(DockableWindow window, ContainerDockLocation location)
        {
            DockSide oldSide = SideOf(window);
            if (oldSide != null && oldSide.Side != location)
            {
                oldSide.RemoveWindow(window);
            }
            mSides[location].AddWindow(window);
        }

        private DockSide SideOf(DockableWindow window)
        {
            foreach (DockSide side in mSides.Values)
            {
                if (side.Windows.Contains(window))
                {
                    return side;
                }
            }
            return null;
        }

        internal void OpenControl(DockControl dockControl, WindowOpenMethod openMethod)
        {
            DockableWindow window = dockControl as DockableWindow;
            if (window != null)
            {
                DockSide side = SideOf(window);
                if (side == null)
                {
                    PutWindow(window, SideFor(window.DockLocation));
                    side = SideOf(window);
                }
                window.mOpen = true;
                side.Selected = window;
                side.UpdateView();
            }

            TabbedDocument document = dockControl as TabbedDocument;
            if (document != null)
            {
                if (!document.mOpen)
                {
                    document.mOpen = true;
                    if (document.mPage == null)
                    {
                        document.mPage = new System.Windows.Forms.TabPage();
                        document.mPage.Tag = document;
                    }
                    document.mPage.Text = document.Text;
                    document.Dock = DockStyle.Fill;
                    if (document.Parent != document.mPage)
                    {
                        document.mPage.Controls.Add(document);
                    }
                    mDocumentTabs.TabPages.Add(document.mPage);
                    UpdateDocumentArea();
                }
                mDocumentTabs.SelectedTab = document.mPage;
                CheckActiveTabbedDocument();
            }

            if (openMethod == WindowOpenMethod.OnScreenActivate)
            {
                dockControl.FocusContent();
            }
        }

        internal void CloseControl(DockControl dockControl)
        {
            dockControl.mOpen = false;

            DockableWindow window = dockControl as DockableWindow;
            if (window != null)
            {
                DockSide side = SideOf(window);
                if (side != null)
                {
                    side.UpdateView();
                }
            }

            TabbedDocument document = dockControl as TabbedDocument;
            if (document != null && document.mPage != null)
            {
                RemoveDocumentPage(document.mPage);
                UpdateDocumentArea();
                CheckActiveTabbedDocument();
            }
        }

        /// <summary>Removes a page; if it was selected, its right neighbour (or else the last page) is selected.</summary>
        private void RemoveDocumentPage(System.Windows.Forms.TabPage page)
        {
            int index = mDocumentTabs.TabPages.IndexOf(page);
            if (index < 0)
            {
                return;
            }
            bool selected = mDocumentTabs.SelectedTab == page;
            // Mono's TabControl reads a stale selection when the focus is in the page that goes,
            // so another page is selected first, or the focus leaves the last one.
            if (selected && mDocumentTabs.TabPages.Count > 1)
            {
                mDocumentTabs.SelectedIndex = index == 0 ? 1 : index - 1;
            }
            else if (selected)
            {
                mDocumentTabs.SelectedIndex = -1;
            }
            mDocumentTabs.TabPages.Remove(page);
            int count = mDocumentTabs.TabPages.Count;
            if (selected && count > 0)
            {
                mDocumentTabs.SelectedIndex = Math.Min(index, count - 1);
            }
        }

        internal void OnDockControlTextChanged(DockControl dockControl)
        {
            TabbedDocument document = dockControl as TabbedDocument;
            if (document != null && document.mPage != null)
            {
                document.mPage.Text = document.Text;
            }
            DockableWindow window = dockControl as DockableWindow;
            if (window != null)
            {
                DockSide side = SideOf(window);
                if (side != null)
                {
                    side.UpdateView();
                }
            }
        }

        private void UpdateDocumentArea()
        {
            bool any = mDocumentTabs.TabPages.Count > 0;
            mDocumentTabs.Visible = any;
            mCloseDocumentButton.Visible = any;
            PlaceCloseDocumentButton();
        }

        private void PlaceCloseDocumentButton()
        {
            mCloseDocumentButton.Location = new Point(Math.Max(0, mDocumentArea.ClientSize.Width - mCloseDocumentButton.Width - 2), 1);
            mCloseDocumentButton.BringToFront();
        }

        private void DocumentTabs_MouseUp(object sender, MouseEventArgs e)
        {
            // A middle click on a tab closes that document.
            if (e.Button != MouseButtons.Middle)
            {
                return;
            }
            for (int i = 0; i < mDocumentTabs.TabCount; i++)
            {
                if (mDocumentTabs.GetTabRect(i).Contains(e.Location))
                {
                    DockControl document = mDocumentTabs.TabPages[i].Tag as DockControl;
                    if (document != null)
                    {
                        document.Close();
                    }
                    return;
                }
            }
        }

        private void CheckActiveTabbedDocument()
        {
            // Pages that go away while the host is being disposed change nothing the program should hear of.
            if (mDocumentTabs.Disposing || mDocumentTabs.IsDisposed || mDocumentArea.Disposing || mDocumentArea.IsDisposed)
            {
                return;
            }
            DockControl active = ActiveTabbedDocument;
            if (active == mLastActiveTabbedDocument)
            {
                return;
            }
            mLastActiveTabbedDocument = active;
            if (ActiveTabbedDocumentChanged != null)
            {
                ActiveTabbedDocumentChanged(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DockSystemContainer = null;
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// One side area: a caption with the selected window's text and a close box, the open windows stacked
    /// in a body panel (the selected one in front), and a row of tabs when more than one is open.
    /// </summary>
    internal class DockSide : Panel
    {
        internal readonly ContainerDockLocation Side;
        internal readonly Splitter Splitter;
        internal readonly List<DockableWindow> Windows = new List<DockableWindow>();
        internal DockableWindow Selected;
        private readonly Panel mBody;
        private readonly ToolStrip mTabs;
        private readonly DockCaption mCaption;

        internal DockSide(SandDockManager manager, ContainerDockLocation location)
        {
            Side = location;
            DockStyle dock = ToDockStyle(location);
            Dock = dock;
            Visible = false;
            Extent = IsVertical ? 220 : 160;

            mBody = new Panel();
            mBody.Dock = DockStyle.Fill;

            mTabs = new ToolStrip();
            mTabs.Dock = DockStyle.Bottom;
            mTabs.GripStyle = ToolStripGripStyle.Hidden;
            mTabs.CanOverflow = true;
            mTabs.Visible = false;

            mCaption = new DockCaption(this);
            mCaption.Dock = DockStyle.Top;

            Controls.Add(mBody);
            Controls.Add(mTabs);
            Controls.Add(mCaption);

            Splitter = new Splitter();
            Splitter.Dock = dock;
            Splitter.MinSize = 30;
            Splitter.MinExtra = 30;
            Splitter.Visible = false;
        }

        private bool IsVertical
        {
            get { return Side == ContainerDockLocation.Left || Side == ContainerDockLocation.Right; }
        }

        /// <summary>Width (Left, Right) or height (Top, Bottom) of the area.</summary>
        internal int Extent
        {
            get { return IsVertical ? Width : Height; }
            set
            {
                if (IsVertical)
                {
                    Width = value;
                }
                else
                {
                    Height = value;
                }
            }
        }

        private static DockStyle ToDockStyle(ContainerDockLocation location)
        {
            switch (location)
            {
                case ContainerDockLocation.Left: return DockStyle.Left;
                case ContainerDockLocation.Top: return DockStyle.Top;
                case ContainerDockLocation.Bottom: return DockStyle.Bottom;
                default: return DockStyle.Right;
            }
        }

        internal void AddWindow(DockableWindow window)
        {
            Windows.Remove(window);
            Windows.Add(window);
            window.Dock = DockStyle.Fill;
            if (window.Parent != mBody)
            {
                window.Visible = window.mOpen;
                mBody.Controls.Add(window);
            }
        }

        internal void RemoveWindow(DockableWindow window)
        {
            Windows.Remove(window);
            if (Selected == window)
            {
                Selected = null;
            }
            if (window.Parent == mBody)
            {
                mBody.Controls.Remove(window);
            }
        }

        /// <summary>Brings the controls in line with the windows' open state, the selection and their texts.</summary>
        internal void UpdateView()
        {
            List<DockableWindow> open = new List<DockableWindow>();
            foreach (DockableWindow window in Windows)
            {
                if (window.mOpen)
                {
                    open.Add(window);
                }
            }
            if (Selected == null || !Selected.mOpen || !Windows.Contains(Selected))
            {
                Selected = open.Count > 0 ? open[0] : null;
            }

            foreach (DockableWindow window in Windows)
            {
                window.Visible = window.mOpen;
            }
            if (Selected != null)
            {
                Selected.BringToFront();
            }

            mTabs.SuspendLayout();
            List<ToolStripItem> oldItems = new List<ToolStripItem>();
            foreach (ToolStripItem item in mTabs.Items)
            {
                oldItems.Add(item);
            }
            mTabs.Items.Clear();
            foreach (ToolStripItem item in oldItems)
            {
                item.Dispose();
            }
            foreach (DockableWindow window in open)
            {
                ToolStripButton tab = new ToolStripButton(window.Text);
                tab.Tag = window;
                tab.Checked = window == Selected;
                tab.Click += Tab_Click;
                mTabs.Items.Add(tab);
            }
            mTabs.ResumeLayout(true);
            mTabs.Visible = open.Count > 1;

            mCaption.Text = Selected != null ? Selected.Text : string.Empty;
            mCaption.Invalidate();

            bool show = open.Count > 0;
            Visible = show;
            Splitter.Visible = show;
        }

        private void Tab_Click(object sender, EventArgs e)
        {
            DockableWindow window = ((ToolStripItem)sender).Tag as DockableWindow;
            if (window != null)
            {
                window.Activate();
            }
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            mCaption.Invalidate();
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            mCaption.Invalidate();
        }

        internal void CloseSelected()
        {
            if (Selected != null)
            {
                Selected.Close();
            }
        }

        internal void ActivateSelected()
        {
            if (Selected != null)
            {
                Selected.Activate();
            }
        }
    }

    /// <summary>The caption bar of a side area; clicking the cross closes the selected window.</summary>
    internal class DockCaption : Control
    {
        private readonly DockSide mSide;

        internal DockCaption(DockSide side)
        {
            mSide = side;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Height = Font.Height + 6;
        }

        private Rectangle CloseBox
        {
            get { return new Rectangle(ClientSize.Width - Height, 0, Height, Height); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            bool focused = mSide.ContainsFocus;
            Color back = focused ? SystemColors.ActiveCaption : SystemColors.InactiveCaption;
            Color fore = focused ? SystemColors.ActiveCaptionText : SystemColors.InactiveCaptionText;
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            Rectangle textBounds = new Rectangle(4, 0, Math.Max(0, ClientSize.Width - Height - 4), ClientSize.Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, textBounds, fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            Rectangle box = CloseBox;
            box.Inflate(-5, -5);
            using (Pen pen = new Pen(fore, 1.6f))
            {
                e.Graphics.DrawLine(pen, box.Left, box.Top, box.Right, box.Bottom);
                e.Graphics.DrawLine(pen, box.Left, box.Bottom, box.Right, box.Top);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            if (CloseBox.Contains(e.Location))
            {
                mSide.CloseSelected();
            }
            else
            {
                mSide.ActivateSelected();
            }
        }
    }

    /// <summary>A small cross that closes the active document when clicked.</summary>
    internal class CloseBox : Control
    {
        internal CloseBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
            Rectangle box = ClientRectangle;
            box.Inflate(-5, -5);
            using (Pen pen = new Pen(SystemColors.ControlText, 1.6f))
            {
                e.Graphics.DrawLine(pen, box.Left, box.Top, box.Right - 1, box.Bottom - 1);
                e.Graphics.DrawLine(pen, box.Left, box.Bottom - 1, box.Right - 1, box.Top);
            }
        }
    }
}
