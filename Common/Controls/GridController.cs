/*
 * Turns a WinForms panel into an editable grid surface, where the user selects child items with
 * clicks or a rubber-band rectangle and then moves or resizes them with snapping. Setting Owner
 * hooks the panel's mouse and layout events and walks its control tree, so every nested grid
 * control and grid item is tracked and wired. Mouse handlers turn gestures into ItemSelected
 * requests and live bound changes, and a shared SelectionFrame draws the selection. Frame
 * refreshes are coalesced by posting to the UI SynchronizationContext. When a drag ends, the new
 * bounds are written back to the grid items inside one command frame and ItemMoved is raised.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualBasic.Devices;

using Common.Framework;
using Common.Framework.CommandStack;
using Common.Framework.Document;
using System.Threading;

namespace Common.Controls
{
    #region GridController
    [DesignTimeVisible(true)]
    public class GridController : Component
    {
        #region Constructors
        /// <summary>
        /// Both constructors run the generated initializer first and then wire the selection
        /// frame's move events.
        /// </summary>
        public GridController()
        {
            InitializeComponent();
            InitializeComponent2();
        }
        /// <summary>
        /// Adding the component to the container ties its disposal to the container's lifetime.
        /// </summary>
        public GridController(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
            InitializeComponent2();
        }
        /// <summary>
        /// MoveSelection fires while the user drags the frame's grip and MoveSelectionEnd fires
        /// when the drag stops. Between them they give live feedback first and then one committed
        /// change.
        /// </summary>
        private void InitializeComponent2()
        {
            this.mSelectionFrame.MoveSelection +=
                new System.EventHandler<MoveSelectionEventArgs>(mSelectionFrame_MoveSelection);
            this.mSelectionFrame.MoveSelectionEnd +=
                new System.EventHandler(mSelectionFrame_MoveSelectionEnd);
        }
        #endregion //Constructors

        #region Events
        /// <summary>
        /// Event factory; Sent back when a grid item is either selected or
        /// unselected.
        /// </summary>
        public event EventHandler<GridEventArgs> ItemSelected;

        /// <summary>
        /// Event factory; Sent when a grid item has been moved or sized in
        /// the grid via the mouse
        /// </summary>
        public event EventHandler<GridEventArgs> ItemMoved;
        #endregion //Events

        #region Context menu functions
        /// <summary>
        /// Event factory; sent when a grid item control has been added to one
        /// of the grid controls.
        /// </summary>
        public event ControlEventHandler GridItemControlAdded;

        /// <summary>
        /// Event factory; sent when a grid item control has been removed from one
        /// of the grid controls.
        /// </summary>
        public event ControlEventHandler GridItemControlRemoved;

        #endregion //Context menu functions

        #region Private fields
        /// <summary>
        /// Grid item controls found anywhere under the owner, including inside nested grid
        /// controls. Panel_ControlAdded and Panel_ControlRemoved keep this list current, and it
        /// drives rubber-band hit testing.
        /// </summary>
        private List<Control> mChildren = new List<Control>();
        /// <summary>
        /// A single frame drawn over the owner. It shows the union of the selection, per-item
        /// rectangles when several items are selected, and the resize grip.
        /// </summary>
        private SelectionFrame mSelectionFrame = new SelectionFrame();
        private Control mOwner;
        /// <summary>
        /// True while a posted UpdateSelectionFrame is still pending, so bursts of change
        /// notifications cause one refresh.
        /// </summary>
        private bool bUpdatePosted;
        #endregion //Private fields

        #region Public properties
        /// <summary>
        /// Changing the owner first unhooks everything tied to the previous owner and hides the
        /// frame, then hooks the new one. Assigning the current value does nothing, and assigning
        /// null just detaches.
        /// </summary>
        public Control Owner
        {
            get { return this.mOwner; }
            set
            {
                if (mOwner == value) return;

                if (mOwner != null)
                {
                    // Checked before any unhooking, so a previous owner without IGridOwnerControl
                    // stops the switch and leaves all of its handlers in place.
                    if (GridOwnerControl == null)
                        throw new InvalidOperationException("The grid owner must implement IGridOwnerControl interface");
                    RemoveGridControl(mOwner as IGridControl);

                    mOwner.MouseDown -= new MouseEventHandler(Panel_MouseDown);
                    mOwner.MouseMove -= new MouseEventHandler(Panel_MouseMove);
                    mOwner.MouseUp -= new MouseEventHandler(Panel_MouseUp);

                    mOwner.Disposed -= new EventHandler(Owner_Disposed);
                    GridOwnerControl.SelectedItemsChanged -= new EventHandler<SmartListEventArgs>(Owner_SelectedItemsChanged);

                    mSelectionFrame.Hide();
                }

                this.mOwner = value;

                if (mOwner != null)
                {
                    // The frame starts hidden and is attached to the new owner. Its contents come
                    // later from UpdateSelectionFrame.
                    mSelectionFrame.Visible = false;
                    mSelectionFrame.Show(this.mOwner);

                    mOwner.Disposed += new EventHandler(Owner_Disposed);
                    mOwner.MouseDown += new MouseEventHandler(Panel_MouseDown);
                    mOwner.MouseMove += new MouseEventHandler(Panel_MouseMove);
                    mOwner.MouseUp += new MouseEventHandler(Panel_MouseUp);

                    // The selection-change hook is skipped in the designer, so no frame refreshes
                    // are posted at design time.
                    if (!DesignMode)
                        GridOwnerControl.SelectedItemsChanged += new EventHandler<SmartListEventArgs>(Owner_SelectedItemsChanged);

                    // Registers the owner itself as a grid control, which recursively registers
                    // its nested grid controls and grid items.
                    AddGridControl(mOwner as IGridControl);
                }
            }
        }
        /// <summary>
        /// Null when the owner does not implement IGridOwnerControl. Most handlers below read the
        /// selection through this property.
        /// </summary>
        public IGridOwnerControl GridOwnerControl
        {
            get { return mOwner as IGridOwnerControl; }
        }
        /// <summary>
        /// Returns the tracked list itself rather than a copy, so callers see later additions and
        /// removals.
        /// </summary>
        public List<Control> Controls
        {
            get { return mChildren; }
        }
        #endregion //Public properties

        #region Association with the grid items
        /// <summary>
        /// Nested controls that are grid owners in their own right are skipped because they manage
        /// their own grids. Only the current owner passes that test.
        /// </summary>
        private void AddGridControl(IGridControl gridControl)
        {
            if (gridControl == null)
                return;
            if (gridControl != mOwner && gridControl as IGridOwnerControl != null)
                return;

            Control ctrl = gridControl as Control;
            ctrl.ControlAdded += new ControlEventHandler(Panel_ControlAdded);
            ctrl.ControlRemoved += new ControlEventHandler(Panel_ControlRemoved);

            ctrl.Layout += new LayoutEventHandler(Panel_Layout);
            ctrl.SizeChanged += new EventHandler(Panel_SizeChanged);

            // Points the grid's back-reference at this controller. RemoveGridControl clears it
            // again.
            gridControl.Grid.GridController = this;

            // Replays ControlAdded for children that already exist, so items and nested grids
            // present before attachment get the same wiring as ones added later.
            foreach (Control child in ctrl.Controls)
                Panel_ControlAdded(ctrl, new ControlEventArgs(child));

            if (gridControl.Grid.Visible)
                ctrl.Invalidate();
        }
        /// <summary>
        /// Mirrors AddGridControl: it clears the grid's back-reference, unhooks the panel events
        /// and replays ControlRemoved for each existing child, which also unwires nested grids.
        /// </summary>
        private void RemoveGridControl(IGridControl gridControl)
        {
            if (gridControl == null)
                return;
            if (gridControl != mOwner && gridControl as IGridOwnerControl != null)
                return;

            gridControl.Grid.GridController = null;

            Control ctrl = gridControl as Control;
            ctrl.ControlAdded -= new ControlEventHandler(Panel_ControlAdded);
            ctrl.ControlRemoved -= new ControlEventHandler(Panel_ControlRemoved);

            ctrl.Layout -= new LayoutEventHandler(Panel_Layout);
            ctrl.SizeChanged -= new EventHandler(Panel_SizeChanged);

            foreach (Control child in ctrl.Controls)
                Panel_ControlRemoved(ctrl, new ControlEventArgs(child));

            if (gridControl.Grid.Visible)
                ctrl.Invalidate();
        }
        #endregion //Association with the grid items

        #region Association to the grid owner
        /// <summary>
        /// Detaching on disposal releases the frame and the event hooks along with the owner.
        /// </summary>
        void Owner_Disposed(object sender, EventArgs e)
        {
            Owner = null;
        }
        /// <summary>
        /// The refresh is posted rather than run at once, so a move that changes many items' bounds
        /// yields one frame update. This needs a SynchronizationContext on the calling thread, such
        /// as the WinForms UI thread.
        /// </summary>
        void Owner_SelectedItemsChanged(object sender, SmartListEventArgs e)
        {
            if (!bUpdatePosted)
            {
                bUpdatePosted = true;
                SynchronizationContext.Current.Post(UpdateSelectionFrame, null);
            }
        }
        /// <summary>
        /// Clears the pending flag first, so changes raised during this refresh can post a new one.
        /// </summary>
        internal void UpdateSelectionFrame(object state)
        {
            bUpdatePosted = false;

            if (GridOwnerControl == null)
                return;

            Rectangle bounds;
            List<Rectangle> children = new List<Rectangle>();

            // Compute the bounds for the selection frame
            bool bLockedItem = false;
            bounds = Rectangle.Empty;
            // Each selected item's bounds are converted into owner coordinates and merged into one
            // rectangle. For example, (10,10,20,20) and (50,5,10,10) give the union (10,5,50,25).
            foreach (IGridItemControl grdZone in GridOwnerControl.SelectedGridItemControls)
            {
                children.Add(RectToOwner(grdZone, grdZone.Bounds));
                
                if (bounds.IsEmpty)
                    bounds = children[children.Count - 1];
                else
                {
                    bounds = Rectangle.Union(bounds, children[children.Count - 1]);
                }
                // One locked item in the selection is enough to hide the resize grip.
                if (grdZone.GridItem.IsLocked)
                    bLockedItem = true;
            }

            mSelectionFrame.ShowFrame = true;

            // Do not show the children if there is only one selected item
            // or no selected items, unless a selection is in progress
            if (children.Count <= 1 && !mIsMoving)
                mSelectionFrame.SelectedItemsBounds = null;
            else
            {
                mSelectionFrame.SelectedItemsBounds = children.ToArray();
            }

            // During a rubber-band drag the frame bounds belong to the drag rectangle that
            // Panel_MouseMove sets, so they are not overwritten here.
            if (!mIsMoving)
            {
                mSelectionFrame.ShowGrip = !bLockedItem;
                mSelectionFrame.SelectionBounds = bounds;
            }
        }
        #endregion //Association to the grid owner

        #region Forward from the panel to the children
        /// <summary>
        /// Only grid items are tracked and given mouse handlers. Any added control that is also a
        /// grid control is then registered recursively, so one control can be both an item and a
        /// container.
        /// </summary>
        private void Panel_ControlAdded(object sender, ControlEventArgs e)
        {
            if (e.Control as IGridItemControl != null)
            {
                mChildren.Add(e.Control);

                e.Control.MouseLeave += new EventHandler(Child_MouseLeave);
                e.Control.MouseDown += new MouseEventHandler(Child_MouseDown);
                e.Control.MouseMove += new MouseEventHandler(Child_MouseMove);
                e.Control.MouseUp += new MouseEventHandler(Child_MouseUp);

                // Mono raises the Layout for an added control without naming it (Panel_Layout)
                (sender as IGridControl).Grid.SnapToGrid((e.Control as IGridItemControl).GridItem, true);

                if (GridItemControlAdded != null)
                    GridItemControlAdded(sender, e);
            }
            // Runs for every added control. AddGridControl ignores controls that are not grid
            // controls.
            AddGridControl(e.Control as IGridControl);
        }
        /// <summary>
        /// Nested grid wiring is removed before the item itself is handled, which is the reverse of
        /// the order in Panel_ControlAdded.
        /// </summary>
        private void Panel_ControlRemoved(object sender, ControlEventArgs e)
        {
            this.RemoveGridControl(e.Control as IGridControl);

            IGridItemControl grdCtrl = e.Control as IGridItemControl;

            if (grdCtrl != null)
            {
                // A removed item is deselected and the frame is refreshed at once, so the frame
                // never outlines a control that is gone.
                if (grdCtrl.GridItem.Selected)
                {
                    grdCtrl.GridItem.Selected = false;
                    UpdateSelectionFrame(null);
                }

                mChildren.Remove(e.Control);

                e.Control.MouseLeave -= new EventHandler(Child_MouseLeave);
                e.Control.MouseDown -= new MouseEventHandler(Child_MouseDown);
                e.Control.MouseMove -= new MouseEventHandler(Child_MouseMove);
                e.Control.MouseUp -= new MouseEventHandler(Child_MouseUp);

                if (GridItemControlRemoved != null)
                    GridItemControlRemoved(sender, e);
            }
        }
        /// <summary>
        /// A panel's layout pass caused by the panel itself is ignored. Only child changes matter
        /// here.
        /// </summary>
        private void Panel_Layout(object sender, LayoutEventArgs e)
        {
            IGridItemControl gridItem = e.AffectedControl as IGridItemControl;
            if (sender == e.AffectedControl)
                return;

            if (gridItem != null)
            {
                // A change of "Parent" means the item was just placed in this grid, so it is
                // snapped. A "Bounds" change to a selected item schedules a frame refresh.
                if (e.AffectedProperty == "Parent" && e.AffectedControl.Parent != null)
                {
                    IGridControl gridControl = sender as IGridControl;
                    gridControl.Grid.SnapToGrid(gridItem.GridItem, true);
                }
                else if (e.AffectedProperty == "Bounds" && gridItem.GridItem.Selected)
                    Owner_SelectedItemsChanged(null, null);
            }
            // Mono names no control in its layout events: the frame follows any moved child
            else if (e.AffectedControl == null && e.AffectedProperty == "Bounds")
                Owner_SelectedItemsChanged(null, null);
        }
        /// <summary>
        /// The frame geometry depends on the panel size, so it is refreshed after any resize.
        /// </summary>
        private void Panel_SizeChanged(object sender, EventArgs e)
        {
            Owner_SelectedItemsChanged(null, null);
        }

        /// <summary>
        /// Maps a point from the sender's client space to the owner's through screen coordinates.
        /// This lets events from nested panels share one coordinate space.
        /// </summary>
        private Point PointToOwner(object sender, Point p)
        {
            if (sender == mOwner) return p;
            p = (sender as System.Windows.Forms.Control).PointToScreen(p);
            p = mOwner.PointToClient(p);
            return p;
        }
        /// <summary>
        /// Control.Bounds are in the parent's client space, so the parent is used for the
        /// conversion. For example, an item at (5,5) in a nested panel whose client origin sits at
        /// owner point (100,40) maps to (105,45).
        /// </summary>
        private Rectangle RectToOwner(object sender, Rectangle r)
        {
            Control ctrl = sender as Control;
            if (ctrl == null || ctrl.Parent == mOwner) return r;
            r.Location = ctrl.Parent.PointToScreen(r.Location);
            r.Location = mOwner.PointToClient(r.Location);
            return r;
        }
        #endregion //Forward from the panel to the children

        #region Handle the panel moving (user is creating a selection)
        /// <summary>
        /// Drag start point and last mouse position. Panel drags store them in owner coordinates
        /// and item drags in screen coordinates. The two drags never run together, because
        /// mIsMoving gates both.
        /// </summary>
        Point mDragStartLocation = Point.Empty;
        Point mLastMousePos = Point.Empty;
        /// <summary>
        /// A dead zone around the press point. Movement inside it is still treated as a click.
        /// </summary>
        Rectangle mDragStartZone = Rectangle.Empty;

        void Panel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                mDragStartLocation = PointToOwner(sender, e.Location);
                mLastMousePos = mDragStartLocation;
                // Inflating an empty rectangle by DragSize (dx,dy) gives (x-dx, y-dy, 2dx, 2dy),
                // which is centred on the press point.
                mDragStartZone = new Rectangle(mDragStartLocation.X, mDragStartLocation.Y, 0, 0);
                mDragStartZone.Inflate(SystemInformation.DragSize);
            }
        }
        void Panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point p = PointToOwner(sender, e.Location);
                // Repeated move events at the same position are dropped before any selection work
                // is done.
                if (mLastMousePos == p)
                    return;
                mLastMousePos = p;

                // The rubber-band drag starts only once the pointer leaves the dead zone.
                if (!mIsMoving && !mDragStartZone.Contains(p))
                {
                    mIsMoving = true;

                    // A non-null SelectedItemsBounds means several items were shown as selected.
                    // They are cleared once as the band starts, so the band rebuilds the
                    // selection.
                    if (mSelectionFrame.SelectedItemsBounds != null && ItemSelected != null)
                    {
                        // We need to clear the child selection rectangles
                        // Send a fake removal event
                        ItemSelected(this,
                            new GridEventArgs(
                                true, // Clear selection
                                false, // Do not select
                                null // no target for now
                            ));
                    }
                }

                if (mIsMoving)
                {
                    mSelectionFrame.ShowGrip = false;
                    mSelectionFrame.ShowFrame = true;

                    // FromLTRB can give a negative size when the drag goes up or left. For
                    // example, start (100,80) and pointer (60,120) give X=100 and Width=-40, which
                    // becomes X=60 and Width=40.
                    Rectangle selection = Rectangle.FromLTRB(
                        mDragStartLocation.X, mDragStartLocation.Y,
                        p.X, p.Y);
                    if (selection.Width < 0)
                    {
                        selection.X = selection.Right;
                        selection.Width = -selection.Width;
                    }
                    if (selection.Height < 0)
                    {
                        selection.Y = selection.Bottom;
                        selection.Height = -selection.Height;
                    }

                    // Update the item selection
                    if (this.ItemSelected != null)
                    {
                        // The selection change is computed as a difference. outly starts as the
                        // whole current selection, and each item found fully inside the band is
                        // either kept (removed from outly) or, if it was not selected, added to
                        // newly.
                        IGridOwnerControl gridOwner = GridOwnerControl;

                        // No longer selected items
                        List<IGridItemControl> outly = new List<IGridItemControl>(16);
                        // Newly selected items
                        List<IGridItemControl> newly = new List<IGridItemControl>(16);

                        // First compute the items that need updating
                        foreach (IGridItemControl item in gridOwner.SelectedGridItemControls)
                            outly.Add(item);

                        // Child bounds are converted to owner coordinates so that items in nested
                        // grids compare correctly with the band. Only items wholly inside the band
                        // count.
                        foreach (Control child in mChildren)
                        {
                            IGridItemControl grdZone = child as IGridItemControl;
                            if (
                                grdZone != null && // This is a grid item
                                selection.Contains(RectToOwner(child, child.Bounds))) // Inside the selection rectangle
                            {
                                if (outly.Contains(grdZone))
                                    outly.Remove(grdZone);
                                else
                                    newly.Add(grdZone);
                            }
                        }

                        // Items that left the selection rectangle
                        foreach (IGridItemControl grdZone in outly)
                            ItemSelected(this,
                                new GridEventArgs(
                                    false, // Do not clear selection
                                    false, // Deselect the target
                                    grdZone // The target
                                ));
                        // Deselections are raised before selections, and the frame is refreshed
                        // only when something changed.
                        foreach (IGridItemControl grdZone in newly)
                            ItemSelected(this,
                                new GridEventArgs(
                                    false, // Do not clear selection
                                    true, // Select the target
                                    grdZone // The target
                                ));

                        if (newly.Count != 0 || outly.Count != 0)
                            UpdateSelectionFrame(null);

                        newly.Clear();
                        outly.Clear();
                    }

                    // The band rectangle replaces the frame bounds on every move until mouse up.
                    mSelectionFrame.SelectionBounds = selection;
                }
            }
        }
        /// <summary>
        /// Ends a rubber-band drag, restores the grip and recomputes the frame from the resulting
        /// selection.
        /// </summary>
        void Panel_MouseUp(object sender, MouseEventArgs e)
        {
            if (mIsMoving)
            {
                mSelectionFrame.ShowGrip = true;

                mIsMoving = false;
                UpdateSelectionFrame(null);
            }
        }
        #endregion //Handle the panel moving (user is creating a selection)

        #region Handle children selection/move/size
        // Set by the selection process; the control being dragged
        Control mDragItem = null;
        /// <summary>
        /// Shared by rubber-band and item drags. It is true only after the pointer has left the
        /// dead zone.
        /// </summary>
        bool mIsMoving;
        // Flag used when control gets unselected on mouse up.
        private bool mSelectOnMouseUp;

        /// <summary>
        /// The item under the pointer and the operation its last hover test found. Child_MouseMove
        /// sets both while no button is pressed, and the result decides whether a press can start a
        /// move or a resize.
        /// </summary>
        Control mLastHitTestItem;
        eHitTest mLastHitTest = eHitTest.NoWhere;

        /// <summary>
        /// Clicking an unselected item selects it and clears the others unless Ctrl is held.
        /// Ctrl-clicking an already selected item is deferred to mouse up, so pressing it to drag
        /// the group keeps the group.
        /// </summary>
        void Child_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                IGridItemControl grdCtrl = sender as IGridItemControl;
                if (grdCtrl != null)
                {
                    // Uses the Visual Basic Keyboard helper to read the Ctrl state.
                    Keyboard kb = new Keyboard();

                    if (!grdCtrl.GridItem.Selected)
                    {
                        mSelectOnMouseUp = false;

                        (grdCtrl as Control).BringToFront();
                        if (ItemSelected != null)
                            ItemSelected(this,
                                new GridEventArgs(
                                    !kb.CtrlKeyDown, // Clear selection if the control key is not down
                                    true, // Select the target
                                    grdCtrl
                                ));
                    }
                    else
                        mSelectOnMouseUp = kb.CtrlKeyDown;

                    // A drag is prepared only when the last hover test found an operation.
                    // Positions are kept in screen coordinates so they stay valid while the item
                    // itself moves.
                    if (mLastHitTest != eHitTest.NoWhere)
                    {
                        // If the hit test message is not mistake, take note of the current position
                        mDragItem = sender as Control;
                        mDragStartLocation = mDragItem.PointToScreen(e.Location);
                        mLastMousePos = mDragStartLocation;
                        mDragStartZone = new Rectangle(mDragStartLocation.X, mDragStartLocation.Y, 0, 0);
                        mDragStartZone.Inflate(SystemInformation.DragSize);
                    }
                }
            }
        }
        /// <summary>
        /// After a drag the new bounds are committed. After a plain click with the deferred Ctrl
        /// flag set, a deselect request for the item is raised instead.
        /// </summary>
        void Child_MouseUp(object sender, MouseEventArgs e)
        {
            IGridItemControl grdZone = sender as IGridItemControl;
            if (e.Button == MouseButtons.Left)
            {
                if (mIsMoving)
                {
                    // Commits the live bounds to the grid items as one undoable step and resets
                    // the drag state.
                    this.MoveSizeSelectedItems(Common.Properties.Resources.strGridObjectsSized);
                    mIsMoving = false;

                    mDragItem = null;
                }
                else
                {
                    if (mSelectOnMouseUp && grdZone.GridItem.Selected)
                    {
                        (grdZone as Control).BringToFront();
                        if (ItemSelected != null)
                            ItemSelected(this,
                                new GridEventArgs(
                                    false, // Selection is not cleared
                                    false, // Do not select
                                    grdZone // The target
                                ));
                    }
                }
            }

        }
        /// <summary>
        /// With no button pressed this only runs the hover test: the shape attribute answers first,
        /// and an IControlShape can then refine that answer.
        /// </summary>
        void Child_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
            {
                mLastHitTestItem = sender as Control;
                ControlShapeAttribute attr = TypeHelper.GetAttribute<ControlShapeAttribute>(sender);
                if (attr != null)
                {
                    mLastHitTest = attr.HitTest(mLastHitTestItem, e.Location);
                }
                else
                {
                    mLastHitTest = eHitTest.NoWhere;
                }

                IControlShape ctrlShape = mLastHitTestItem as IControlShape;
                if (ctrlShape != null)
                    mLastHitTest = ctrlShape.HitTest(e.Location, mLastHitTest);

                // If we don't select a mouse operation, display the default arrow
                if (mLastHitTest == eHitTest.NoWhere)
                    mLastHitTestItem.Cursor = Cursors.Default;
            }

            // A left-button drag on a prepared item moves or resizes every selected item,
            // according to the operation bits of the hover test.
            if (e.Button == MouseButtons.Left && mDragItem != null)
            {
                // Started a drag and the cursor is over the initial control
                if ((mLastHitTest & eHitTest.MouseOperation) == eHitTest.MouseMove ||
                    (mLastHitTest & eHitTest.MouseOperation) == eHitTest.MouseSize)
                {
                    // Screen coordinates are used because the dragged control moves under the
                    // pointer, which would shift its client-space locations.
                    Point p = mDragItem.PointToScreen(e.Location);
                    if (mLastMousePos == p)
                        return;
                    mLastMousePos = p;

                    if (!mIsMoving && !mDragStartZone.Contains(p))
                    {
                        mIsMoving = true;
                    }

                    if (mIsMoving)
                    {
                        // Layout is suspended so the bound changes of all selected items are
                        // applied in one pass.
                        mOwner.SuspendLayout();

                        foreach (IGridItemControl grdSelCtrl in GridOwnerControl.SelectedGridItemControls)
                        {
                            IGridControl gridCtrl = (grdSelCtrl as Control).Parent as IGridControl;
                            Grid gridInfo = gridCtrl.Grid;

                            // Each step starts from the item's model bounds, which do not change
                            // until commit, plus the total offset since the press. Errors
                            // therefore do not build up across move events.
                            Rectangle originalZone = grdSelCtrl.GridItem.Bounds;
                            switch (mLastHitTest & eHitTest.MouseOperation)
                            {
                                case eHitTest.MouseMove:
                                    Rectangle moveZone = originalZone;
                                    moveZone.Offset(p.X - mDragStartLocation.X, p.Y - mDragStartLocation.Y);
                                    gridInfo.SnapToGrid(ref moveZone, false);
                                    grdSelCtrl.Bounds = moveZone;
                                    break;
                                case eHitTest.MouseSize:
                                    Rectangle sizeZone = originalZone;
                                    if ((mLastHitTest & eHitTest.SideLeft) != 0)
                                    {
                                        // The left edge snaps and the width absorbs the shift, so
                                        // the right edge stays put. For example, X=40 and
                                        // Width=100 with the edge snapped to 30 give Width=110,
                                        // and the right edge stays at 140.
                                        sizeZone.X = gridInfo.SnapToGridX(sizeZone.Left + p.X - mDragStartLocation.X);
                                        sizeZone.Width += originalZone.X - sizeZone.X;
                                    }
                                    // The right and bottom edges snap their new position and
                                    // derive the size from the unchanged left or top edge.
                                    if ((mLastHitTest & eHitTest.SideRight) != 0)
                                        sizeZone.Width = gridInfo.SnapToGridX(sizeZone.Right + p.X - mDragStartLocation.X) - sizeZone.X;
                                    if ((mLastHitTest & eHitTest.SideTop) != 0)
                                    {
                                        sizeZone.Y = gridInfo.SnapToGridY(sizeZone.Top + p.Y - mDragStartLocation.Y);
                                        sizeZone.Height += originalZone.Y - sizeZone.Y;
                                    }
                                    if ((mLastHitTest & eHitTest.SideBottom) != 0)
                                        sizeZone.Height = gridInfo.SnapToGridY(sizeZone.Bottom + p.Y - mDragStartLocation.Y) - sizeZone.Y;
                                    // Make it visible
                                    grdSelCtrl.Bounds = sizeZone;
                                    break;
                            }
                        }
                        mOwner.ResumeLayout();
                        // Schedules a frame refresh, since the frame now lags behind the moved
                        // controls.
                        Owner_SelectedItemsChanged(null, null);
                    }
                }
            }
        }
        /// <summary>
        /// Restores the default cursor that the hover test may have changed when the pointer leaves
        /// an item.
        /// </summary>
        void Child_MouseLeave(object sender, EventArgs e)
        {
            if (mLastHitTestItem != null)
            {
                mLastHitTestItem.Cursor = Cursors.Default;
                mLastHitTestItem = null;
            }
        }
        #endregion //Handle children selection/move/size

        #region External interface
        /// <summary>
        /// Reports whether the selection frame's own grip drag is in progress.
        /// </summary>
        public bool IsDragging
        {
            get { return mSelectionFrame.IsDragging; }
        }
        #endregion

        #region Move Selection

        /// <summary>
        /// Handles a drag of the selection frame. The offset is applied to each selected item whose
        /// ancestors are not selected, and bounds stay live until MoveSelectionEnd.
        /// </summary>
        void mSelectionFrame_MoveSelection(object sender, MoveSelectionEventArgs e)
        {
            IGridOwnerControl gridOwner = GridOwnerControl;
            mOwner.SuspendLayout();

            mOwner.Focus();
            Point pt = e.MoveBy;

            // Test for bounds
            // The point that we have to use to adjust the total bound of the selection
            if (!(gridOwner as ScrollableControl != null
                && (gridOwner as ScrollableControl).AutoScroll))
            {
                Rectangle bounds = (gridOwner as Control).ClientRectangle;
                Rectangle startBounds = e.StartBounds;
                if (startBounds.Left + pt.X < bounds.Left)
                    pt.X = bounds.Left - startBounds.Left;
                if (startBounds.Top + pt.Y < bounds.Top)
                    pt.Y = bounds.Top - startBounds.Top;
                if (startBounds.Right + pt.X > bounds.Right)
                    pt.X = bounds.Right - startBounds.Right;
                if (startBounds.Bottom + pt.Y > bounds.Bottom)
                    pt.Y = bounds.Bottom - startBounds.Bottom;
            }

            // The selection is measured from each item's model bounds and the start bounds, so
            // MoveBy is treated as the total displacement since the drag began.
            foreach (IGridItemControl grdSelCtrl in gridOwner.SelectedGridItemControls)
            {
                IGridControl gridCtrl = (grdSelCtrl as Control).Parent as IGridControl;
                IGridItemControl parentItem = gridCtrl as IGridItemControl;
                
                // Walks up the nested item containers. An item whose ancestor is also selected is
                // skipped, because moving the ancestor already carries it along. Reaching the
                // owner counts as having no selected ancestor.
                while (parentItem != null && !parentItem.GridItem.Selected)
                    parentItem = (parentItem as Control).Parent as IGridItemControl;
                if (parentItem == mOwner)
                    parentItem = null;

                if (parentItem == null)
                {
                    Rectangle itemBounds = grdSelCtrl.GridItem.Bounds;
                    Rectangle init = itemBounds;
                    if (e.HitTest == eHitTest.MouseMove)
                        itemBounds.Offset(pt);
                    else
                    {
                        // Right and bottom edges grow directly by the raw offset. Left and top
                        // edges are snapped and the size compensates, so the opposite edge stays
                        // fixed.
                        if ((e.HitTest & eHitTest.SideRight) != 0)
                            itemBounds.Width += e.MoveBy.X;
                        else if ((e.HitTest & eHitTest.SideLeft) != 0)
                        {
                            itemBounds.X = gridCtrl.Grid.SnapToGridX(itemBounds.X + e.MoveBy.X);
                            itemBounds.Width += init.X - itemBounds.X;
                        }
                        if ((e.HitTest & eHitTest.SideBottom) != 0)
                            itemBounds.Height += e.MoveBy.Y;
                        else if ((e.HitTest & eHitTest.SideTop) != 0)
                        {
                            itemBounds.Y = gridCtrl.Grid.SnapToGridY(itemBounds.Y + e.MoveBy.Y);
                            itemBounds.Height += init.Y - itemBounds.Y;
                        }
                    }

                    // A final snap aligns the resulting rectangle before it is shown.
                    gridCtrl.Grid.SnapToGrid(ref itemBounds, true);
                    grdSelCtrl.Bounds = itemBounds;
                }
            }

            mOwner.ResumeLayout();

            Owner_SelectedItemsChanged(null, null);
        }

        void mSelectionFrame_MoveSelectionEnd(object sender, EventArgs e)
        {
            this.MoveSizeSelectedItems(Common.Properties.Resources.strGridObjectsMoved);
        }
        /// <summary>
        /// Copies the live control bounds of every selected item into its grid item inside one
        /// command frame, which is created over the selected items that are document items.
        /// ItemMoved is raised for each item and then once with a null target to mark the end of
        /// the batch.
        /// </summary>
        private void MoveSizeSelectedItems(string UndoDescription)
        {
            List<IDocumentItem> documentItems = new List<IDocumentItem>();
            IDocumentItem docItem;
            foreach (IGridItemControl gridItem in GridOwnerControl.SelectedGridItemControls)
            {
                docItem = gridItem.GridItem as IDocumentItem;
                if (docItem != null)
                    documentItems.Add(docItem);
            }

            // Items that are not document items still get their bounds copied but are not passed
            // to the command frame.
            using (CommandFrame commandFrame = CommandSelectedDocumentItems.CreateFrame(
                FrameworkManager.CommandStack,
                documentItems.ToArray(),
                UndoDescription))
            {
                foreach (IGridItemControl grdSelCtrl in GridOwnerControl.SelectedGridItemControls)
                {
                    grdSelCtrl.GridItem.Bounds = grdSelCtrl.Bounds;
                    if (ItemMoved != null)
                        ItemMoved(this, new GridEventArgs(grdSelCtrl));
                }
            }

            if (ItemMoved != null)
                ItemMoved(this, new GridEventArgs((IGridItemControl)null));

            // Refreshes the frame at once so it matches the committed bounds.
            UpdateSelectionFrame(null);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// The selection frame belongs to this component and is disposed along with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            if (disposing)
                mSelectionFrame.Dispose();
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;		
        [System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent() 
        {
		}
		#endregion
    }
    #endregion
}
