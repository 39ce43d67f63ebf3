// Stand-in for Messir.Windows.Forms' TabStrip and TabStripButton: a ToolStrip whose TabStripButtons look and
// act as tabs. Clicking a tab selects it (drawn open towards the content, in the button's BackColor) and
// raises SelectedTabChanged; the first tab added to a strip without selection is selected the same way.
// With AllowItemReorder the user drags tabs to new places; the strip lays out again afterwards, which
// raises ToolStrip.LayoutCompleted. FlipButtons draws the tabs for a strip that lies below its content.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Messir.Windows.Forms
{
    public class SelectedTabChangedEventArgs : EventArgs
    {
        private readonly TabStripButton mSelectedTab;

        public SelectedTabChangedEventArgs(TabStripButton selectedTab)
        {
            mSelectedTab = selectedTab;
        }

        public TabStripButton SelectedTab
        {
            get { return mSelectedTab; }
        }
    }

    public class TabStripButton : ToolStripButton
    {
        public TabStripButton()
        {
            Padding = new Padding(6, 1, 6, 1);
            Margin = new Padding(0, 0, 1, 0);
        }

        public TabStripButton(string text)
            : this()
        {
            Text = text;
        }
    }

    public class TabStrip : ToolStrip
    {
        private TabStripButton mSelectedTab;
        private bool mFlipButtons;
        private bool mUseVisualStyles = true;
        private bool mAllowItemReorder;
        private ToolStripRenderMode mRenderStyle = ToolStripRenderMode.ManagerRenderMode;
        // Drag state of a tab being reordered.
        private TabStripButton mDragTab;
        private Point mDragStart;
        private bool mDragging;
        private bool mReordering;

        public TabStrip()
        {
            GripStyle = ToolStripGripStyle.Hidden;
            Renderer = new TabStripRenderer(this);
        }

        public event EventHandler<SelectedTabChangedEventArgs> SelectedTabChanged;

        /// <summary>The selected tab; setting another one raises SelectedTabChanged (null clears the selection quietly).</summary>
        public TabStripButton SelectedTab
        {
            get { return mSelectedTab; }
            set
            {
                if (value == mSelectedTab)
                {
                    return;
                }
                if (mSelectedTab != null)
                {
                    mSelectedTab.Checked = false;
                }
                mSelectedTab = value;
                if (mSelectedTab != null)
                {
                    mSelectedTab.Checked = true;
                }
                Invalidate();
                if (mSelectedTab != null)
                {
                    OnSelectedTabChanged(new SelectedTabChangedEventArgs(mSelectedTab));
                }
            }
        }

        /// <summary>True when the strip lies below its content: the tabs then open upwards.</summary>
        public bool FlipButtons
        {
            get { return mFlipButtons; }
            set
            {
                mFlipButtons = value;
                Invalidate();
            }
        }

        /// <summary>Kept for the callers; the tabs are always drawn by this strip's own renderer.</summary>
        public bool UseVisualStyles
        {
            get { return mUseVisualStyles; }
            set { mUseVisualStyles = value; }
        }

        /// <summary>Kept for the callers; the tabs are always drawn by this strip's own renderer.</summary>
        public ToolStripRenderMode RenderStyle
        {
            get { return mRenderStyle; }
            set { mRenderStyle = value; }
        }

        /// <summary>Lets the user drag tabs to reorder them (plain drag, no Alt key).</summary>
        public new bool AllowItemReorder
        {
            get { return mAllowItemReorder; }
            set { mAllowItemReorder = value; }
        }

        protected virtual void OnSelectedTabChanged(SelectedTabChangedEventArgs e)
        {
            if (SelectedTabChanged != null)
            {
                SelectedTabChanged(this, e);
            }
        }

        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            TabStripButton tab = e.ClickedItem as TabStripButton;
            if (tab != null)
            {
                SelectedTab = tab;
            }
            base.OnItemClicked(e);
        }

        protected override void OnItemAdded(ToolStripItemEventArgs e)
        {
            base.OnItemAdded(e);
            TabStripButton tab = e.Item as TabStripButton;
            if (tab == null || mReordering)
            {
                return;
            }
            tab.Checked = false;
            if (mSelectedTab == null)
            {
                SelectedTab = tab;
            }
        }

        protected override void OnItemRemoved(ToolStripItemEventArgs e)
        {
            base.OnItemRemoved(e);
            if (!mReordering && e.Item == mSelectedTab)
            {
                mSelectedTab.Checked = false;
                mSelectedTab = null;
            }
        }

        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);
            mDragging = false;
            mDragTab = null;
            if (mAllowItemReorder && mea.Button == MouseButtons.Left)
            {
                mDragTab = GetItemAt(mea.Location) as TabStripButton;
                mDragStart = mea.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);
            if (mDragTab == null || (mea.Button & MouseButtons.Left) == 0)
            {
                return;
            }
            if (!mDragging)
            {
                Size dragSize = SystemInformation.DragSize;
                if (Math.Abs(mea.X - mDragStart.X) <= dragSize.Width / 2 && Math.Abs(mea.Y - mDragStart.Y) <= dragSize.Height / 2)
                {
                    return;
                }
                mDragging = true;
                Cursor = Cursors.SizeWE;
            }

            TabStripButton target = GetItemAt(mea.Location) as TabStripButton;
            if (target == null || target == mDragTab)
            {
                return;
            }
            int from = Items.IndexOf(mDragTab);
            int to = Items.IndexOf(target);
            if (from < 0 || to < 0)
            {
                return;
            }
            // Only move once the pointer has gone far enough into the target that, after the swap, it lies
            // over the dragged tab; otherwise tabs of different widths would swap back and forth.
            Rectangle bounds = target.Bounds;
            bool sameRow = mea.Y >= bounds.Top && mea.Y < bounds.Bottom;
            if (sameRow && to > from && mea.X < bounds.Right - mDragTab.Width)
            {
                return;
            }
            if (sameRow && to < from && mea.X >= bounds.Left + mDragTab.Width)
            {
                return;
            }

            mReordering = true;
            try
            {
                SuspendLayout();
                Items.Remove(mDragTab);
                Items.Insert(to, mDragTab);
            }
            finally
            {
                mReordering = false;
                ResumeLayout(true);
            }
        }

        protected override void OnMouseUp(MouseEventArgs mea)
        {
            bool dragged = mDragging;
            mDragTab = null;
            mDragging = false;
            if (dragged)
            {
                Cursor = Cursors.Default;
                // Lay out once more so LayoutCompleted follows the finished drag.
                PerformLayout();
            }
            base.OnMouseUp(mea);
        }
    }

    /// <summary>Draws the TabStripButtons of a TabStrip as tabs; anything else as the professional renderer does.</summary>
    internal class TabStripRenderer : ToolStripProfessionalRenderer
    {
        private readonly TabStrip mStrip;

        internal TabStripRenderer(TabStrip strip)
        {
            mStrip = strip;
            RoundedEdges = false;
        }

        private static Color Blend(Color color, Color other, float amount)
        {
            return Color.FromArgb(
                (int)(color.R + (other.R - color.R) * amount),
                (int)(color.G + (other.G - color.G) * amount),
                (int)(color.B + (other.B - color.B) * amount));
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // The line along the content side of the strip, which the selected tab breaks through.
            Rectangle bounds = new Rectangle(Point.Empty, e.ToolStrip.Size);
            int y = mStrip.FlipButtons ? bounds.Top : bounds.Bottom - 1;
            e.Graphics.DrawLine(SystemPens.ControlDark, bounds.Left, y, bounds.Right, y);
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            TabStripButton tab = e.Item as TabStripButton;
            if (tab == null)
            {
                base.OnRenderButtonBackground(e);
                return;
            }

            bool selected = tab == mStrip.SelectedTab;
            bool flip = mStrip.FlipButtons;
            Rectangle r = new Rectangle(0, 0, tab.Width - 1, tab.Height - 1);
            if (!selected)
            {
                // Unselected tabs are a little shorter, away from the content.
                if (flip)
                {
                    r.Height -= 2;
                }
                else
                {
                    r.Y += 2;
                    r.Height -= 2;
                }
            }

            // Unselected tabs are shaded towards ControlDark, a little less under the mouse.
            Color back = tab.BackColor;
            if (!selected)
            {
                back = Blend(back, SystemColors.ControlDark, tab.Selected ? 0.15f : 0.3f);
            }
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, r.Left, flip ? r.Top - 1 : r.Top, r.Width + 1, r.Height + 2);
            }

            // Sides and the edge away from the content; the edge towards the content stays open for the
            // selected tab.
            Pen pen = SystemPens.ControlDark;
            e.Graphics.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom);
            e.Graphics.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom);
            if (flip)
            {
                e.Graphics.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
                if (!selected)
                {
                    e.Graphics.DrawLine(pen, r.Left, 0, r.Right, 0);
                }
            }
            else
            {
                e.Graphics.DrawLine(pen, r.Left, r.Top, r.Right, r.Top);
                if (!selected)
                {
                    e.Graphics.DrawLine(pen, r.Left, tab.Height - 1, r.Right, tab.Height - 1);
                }
            }
        }
    }
}
