// Stand-in for Divelements.Navisight's NavigationBar and NavigationCategory: a vertical stack of category
// headers (the categories are the bar's only child controls, found by Name); clicking a header selects that
// category, and the selected one shows its content control below its header in the remaining space.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Divelements.Navisight
{
    public class NavigationBar : Control
    {
        private NavigationCategory mSelectedCategory;
        // Name of the last selected category, so that a category re-created under that name is selected again.
        private string mSelectedName;

        public NavigationBar()
        {
            SetStyle(ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Control;
        }

        /// <summary>The expanded category; null collapses all. Categories that are not children are ignored.</summary>
        public NavigationCategory SelectedCategory
        {
            get { return mSelectedCategory; }
            set
            {
                if (value != null && value.Parent != this)
                {
                    return;
                }
                mSelectedCategory = value;
                mSelectedName = value != null ? value.Name : null;
                PerformLayout();
                Invalidate(true);
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            NavigationCategory category = e.Control as NavigationCategory;
            if (category != null)
            {
                if (!string.IsNullOrEmpty(mSelectedName) && category.Name == mSelectedName)
                {
                    mSelectedCategory = category;
                }
                else if (mSelectedCategory == null)
                {
                    // Without a selection the first category opens, but the remembered name stays.
                    mSelectedCategory = category;
                }
            }
            PerformLayout();
            Invalidate(true);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control == mSelectedCategory)
            {
                mSelectedCategory = null;
                foreach (Control control in Controls)
                {
                    NavigationCategory category = control as NavigationCategory;
                    if (category != null)
                    {
                        mSelectedCategory = category;
                        break;
                    }
                }
            }
            PerformLayout();
            Invalidate(true);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Rectangle client = ClientRectangle;
            int headers = 0;
            foreach (Control control in Controls)
            {
                NavigationCategory category = control as NavigationCategory;
                if (category != null)
                {
                    headers += category.HeaderHeight;
                }
            }

            int top = client.Top;
            foreach (Control control in Controls)
            {
                NavigationCategory category = control as NavigationCategory;
                if (category == null)
                {
                    continue;
                }
                int height = category.HeaderHeight;
                if (category == mSelectedCategory)
                {
                    height += Math.Max(0, client.Height - headers);
                }
                category.Bounds = new Rectangle(client.Left, top, client.Width, height);
                top += height;
            }
        }
    }

    public class NavigationCategory : Control
    {
        public NavigationCategory(Control content)
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            if (content != null)
            {
                Controls.Add(content);
            }
        }

        internal int HeaderHeight
        {
            get { return Font.Height + 10; }
        }

        private bool IsSelected
        {
            get
            {
                NavigationBar bar = Parent as NavigationBar;
                return bar != null && bar.SelectedCategory == this;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Controls.Count > 0)
            {
                Controls[0].Bounds = new Rectangle(0, HeaderHeight, ClientSize.Width, Math.Max(0, ClientSize.Height - HeaderHeight));
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle header = new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
            bool selected = IsSelected;
            using (SolidBrush brush = new SolidBrush(selected ? SystemColors.ControlLight : SystemColors.Control))
            {
                e.Graphics.FillRectangle(brush, header);
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, header.Left, header.Bottom - 1, header.Right, header.Bottom - 1);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, header.Left, header.Top, header.Right, header.Top);

            // A small triangle: pointing down for the open category, right for the others.
            int size = 4;
            int cx = 10;
            int cy = header.Height / 2;
            Point[] arrow = selected
                ? new Point[] { new Point(cx - size, cy - size / 2), new Point(cx + size, cy - size / 2), new Point(cx, cy + size / 2 + 1) }
                : new Point[] { new Point(cx - size / 2, cy - size), new Point(cx - size / 2, cy + size), new Point(cx + size / 2 + 1, cy) };
            e.Graphics.FillPolygon(SystemBrushes.ControlText, arrow);

            Rectangle textBounds = new Rectangle(20, 0, Math.Max(0, header.Width - 22), header.Height);
            Font font = selected ? new Font(Font, FontStyle.Bold) : Font;
            TextRenderer.DrawText(e.Graphics, Text, font, textBounds, SystemColors.ControlText,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            if (font != Font)
            {
                font.Dispose();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            NavigationBar bar = Parent as NavigationBar;
            if (e.Button == MouseButtons.Left && e.Y < HeaderHeight && bar != null)
            {
                bar.SelectedCategory = this;
            }
        }
    }
}
