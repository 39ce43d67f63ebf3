/*
 * Paints a group box entirely by itself. It fills the whole surface with a two-color linear
 * gradient, then draws the caption text. It then draws a black frame and a white copy of it
 * shifted one pixel right and down, both leaving a gap for the caption. Last, it fills gradient
 * strips over the left and bottom margins. The color and endpoint properties, and resizing, only
 * mark the background brush dirty and request a repaint. OnPaint rebuilds the brush when the flag
 * is set, then draws fill, text, frames and strips in that order, each later layer covering the
 * earlier ones. All three brushes are owned by the control and released in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;





using Common.Framework;
using Common.Framework.Document;




namespace MAT.GuiLayer
{
        public class GroupBoxStyled : System.Windows.Forms.GroupBox
        {
                #region fields
                /// <summary>
                /// Both gradient colors feed the background brush and the two margin strip brushes;
                /// in each gradient color 1 sits at the first point and color 2 at the second.
                /// </summary>
                private Color mGradientColor_1;
                private Color mGradientColor_2;
                /// <summary>
                /// Endpoints of the background gradient, turned into pixel positions by
                /// GetGradPointLocation each time the brush is rebuilt; the first keeps the enum's
                /// default value, the second starts at the bottom-right corner.
                /// </summary>
                private eGradPointLocations mGradientFirstPoint;
                private eGradPointLocations mGradientSecondPoint = eGradPointLocations.BottomRight;
                /// <summary>
                /// Cached background brush, valid only while bUpdateBrush is false; OnPaint
                /// replaces it, disposing the old one, whenever it finds the flag set.
                /// </summary>
                private Brush backgroundBrush;
                /// <summary>
                /// Starts true so the very first paint builds the brush without any earlier
                /// invalidation.
                /// </summary>
                private bool bUpdateBrush = true;
                /// <summary>
                /// The margin strip brushes are recreated on every paint; they are kept in fields
                /// so the previous instance, and finally the last one, can be disposed.
                /// </summary>
                private Brush mBottomBorderBrush;
                private Brush mLeftBorderBrush;
                #endregion

                #region code

                public GroupBoxStyled() : base()
                {
                        // Creates the component container that Dispose releases.
                        InitializeComponent();
                        this.BackColor = Color.Gray;

                        // With UserPaint set, the control's look comes from OnPaint below rather
                        // than from the system's group box drawing.
                        this.SetStyle (ControlStyles.UserPaint, true);
                }

                /// <summary>
                /// The setters act only on a real change, so assigning the same value again neither
                /// rebuilds the brush nor repaints.
                /// </summary>
                public Color GradientColor_1
                {
                        get
                        {
                                return mGradientColor_1;
                        }
                        set
                        {
                                if (mGradientColor_1 != value)
                                {
                                        mGradientColor_1 = value;
                                        SetBackgroundBrushInvalid();
                                }
                        }
                }

                public Color GradientColor_2
                {
                        get
                        {
                                return mGradientColor_2;
                        }
                        set
                        {
                                if (mGradientColor_2 != value)
                                {
                                        mGradientColor_2 = value;
                                        SetBackgroundBrushInvalid();
                                }
                        }
                }

                /// <summary>
                /// The gradient runs from the first point to the second, so swapping the two
                /// endpoint values reverses the color direction.
                /// </summary>
                public eGradPointLocations GradientFirstPoint
                {
                        get
                        {
                                return mGradientFirstPoint;
                        }
                        set
                        {
                                if (mGradientFirstPoint != value)
                                {
                                        mGradientFirstPoint = value;
                                        SetBackgroundBrushInvalid();
                                }
                        }
                }

                public eGradPointLocations GradientSecondPoint
                {
                        get
                        {
                                return mGradientSecondPoint;
                        }
                        set
                        {
                                if (mGradientSecondPoint != value)
                                {
                                        mGradientSecondPoint = value;
                                        SetBackgroundBrushInvalid();
                                }
                        }
                }

                /// <summary>
                /// Maps a location to a pixel inside the client area, using Width - 1 and Height -
                /// 1 so that right and bottom points land on the last column and row; for a 200 x
                /// 100 box TopCenter gives (99, 0) and BottomRight gives (199, 99).
                /// </summary>
                private Point GetGradPointLocation(eGradPointLocations gradpointLocation)
                {
                        switch (gradpointLocation)
                        {
                                case eGradPointLocations.TopLeft:
                                        return new Point(0, 0);

                                case eGradPointLocations.TopCenter:
                                        return new Point((this.Width - 1) / 2, 0);

                                case eGradPointLocations.TopRight:
                                        return new Point(this.Width - 1, 0);

                                case eGradPointLocations.BottomLeft:
                                        return new Point(0, this.Height - 1);

                                case eGradPointLocations.BottomCenter:
                                        return new Point((this.Width - 1) / 2, this.Height - 1);

                                case eGradPointLocations.BottomRight:
                                        return new Point(this.Width - 1, this.Height - 1);

                                // Any value not listed above falls back to the top-left corner.
                                default:
                                        return new Point(0, 0);
                        }
                }

                private void UpdateBackgroundBrush()
                {
                        // The old brush is disposed before it is replaced, so only one background
                        // brush holds drawing resources at a time.
                        if (backgroundBrush != null)
                        {
                                backgroundBrush.Dispose();
                        }

                        Point pointA = GetGradPointLocation(this.GradientFirstPoint);
                        Point pointB = GetGradPointLocation(this.GradientSecondPoint);

                        // The brush is built in client coordinates from the current size, which is
                        // why it has to be rebuilt after a resize.
                        backgroundBrush = new LinearGradientBrush(pointA, pointB, mGradientColor_1, mGradientColor_2);
                }

                /// <summary>
                /// Marks the brush stale and requests a repaint only on the change from clean to
                /// dirty; while the flag is already set no further Invalidate is issued, because
                /// only OnPaint clears it.
                /// </summary>
                private void SetBackgroundBrushInvalid()
                {
                        if (bUpdateBrush == false)
                        {
                                bUpdateBrush = true;
                                this.Invalidate();
                        }
                }

                protected override void OnResize(EventArgs e)
                {
                        base.OnResize (e);
                        // Corner and center points depend on Width and Height, so every resize
                        // must lead to a new gradient.
                        SetBackgroundBrushInvalid();
                }

                //goal: reduce flickering:
                protected override void OnPaintBackground(PaintEventArgs pevent)
                {
                }

                /// <summary>
                /// Fills a strip along the left edge and one along the bottom edge, each a
                /// four-cornered shape between the outer control edge and the inset frame line.
                /// Each strip gets its own gradient running from the outer edge inward.
                /// </summary>
                private void PaintBorderFilled(Graphics g)
                {
                        // The caption height puts the top of the left strip's inner edge at the
                        // middle of the caption, the same height as the frame's top line.
                        SizeF textSize = g.MeasureString(Text, this.Font);

                        PointF topLeftText = new PointF(this.Margin.Left * 3, this.Margin.Top);

                        // Every corner after the first is listed twice in a row and the last point
                        // returns to the first; the repeated points add no area.
                        PointF[] leftBorderPoints = new PointF[8];
                        // The strip runs from x = 0 to x = Margin.Right; with all margins 3,
                        // Height 100 and a 13-pixel caption its corners are (0, 0), (3, 9.5), (3,
                        // 97) and (0, 100).
                        leftBorderPoints[0] = new PointF(0, 0);
                        leftBorderPoints[1] = new PointF(this.Margin.Right, this.Margin.Top + textSize.Height / 2);
                        leftBorderPoints[2] = leftBorderPoints[1];
                        leftBorderPoints[3] = new PointF(this.Margin.Right, this.Height - this.Margin.Bottom);
                        leftBorderPoints[4] = leftBorderPoints[3];
                        leftBorderPoints[5] = new PointF(0, this.Height);
                        leftBorderPoints[6] = leftBorderPoints[5];
                        leftBorderPoints[7] = leftBorderPoints[0];

                        // The gradient axis is horizontal, from x = 0 to x = Margin.Right at y =
                        // 0, so color 1 lies on the outer edge and color 2 on the inner edge.
                        Point topLeftGrad = new Point((int)leftBorderPoints[0].X, (int)leftBorderPoints[0].Y);
                        Point topRightGrad = new Point((int)leftBorderPoints[1].X, (int)leftBorderPoints[0].Y);
                        if (mLeftBorderBrush != null)
                        {
                                mLeftBorderBrush.Dispose();
                        }
                        mLeftBorderBrush = new LinearGradientBrush(topLeftGrad, topRightGrad, mGradientColor_1, mGradientColor_2);
                        g.FillPolygon(mLeftBorderBrush, leftBorderPoints);

                        // The bottom strip reuses the left strip's two bottom corners and mirrors
                        // them on the right; with the same margins and a width of 200 its corners
                        // are (0, 100), (3, 97), (197, 97) and (200, 100).
                        PointF[] bottomBorderPoints = new PointF[8];
                        bottomBorderPoints[0] = leftBorderPoints[5];
                        bottomBorderPoints[1] = leftBorderPoints[4];
                        bottomBorderPoints[2] = bottomBorderPoints[1];
                        bottomBorderPoints[3] = new PointF(this.Width - this.Margin.Right, bottomBorderPoints[1].Y);
                        bottomBorderPoints[4] = bottomBorderPoints[3];
                        bottomBorderPoints[5] = new PointF(this.Width, this.Height);
                        bottomBorderPoints[6] = bottomBorderPoints[5];
                        bottomBorderPoints[7] = bottomBorderPoints[0];

                        // Here the axis is vertical, from y = Height up to the inner bottom edge,
                        // again with color 1 on the outside.
                        topLeftGrad = new Point((int)bottomBorderPoints[0].X, (int)bottomBorderPoints[0].Y);
                        topRightGrad = new Point((int)bottomBorderPoints[0].X, (int)bottomBorderPoints[1].Y);
                        if (mBottomBorderBrush != null)
                        {
                                mBottomBorderBrush.Dispose();
                        }
                        mBottomBorderBrush = new LinearGradientBrush(topLeftGrad, topRightGrad, mGradientColor_1, mGradientColor_2);
                        g.FillPolygon(mBottomBorderBrush, bottomBorderPoints);
                }

                protected override void OnPaint(PaintEventArgs e)
                {
                        // The rebuild is done here rather than in the setters, so several property
                        // changes before one paint cost a single new brush.
                        if (bUpdateBrush == true)
                        {
                                UpdateBackgroundBrush();
                                bUpdateBrush = false;
                        }

                        // Only the clip rectangle is filled, but the gradient still lines up
                        // across partial repaints because the brush is positioned in client
                        // coordinates, not relative to the clip.
                        e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);

                        // The measured caption size sets where the frame's top line stops and
                        // restarts around the text, and its height.
                        SizeF textSize = e.Graphics.MeasureString(Text, this.Font);

                        //----------------------------------------------------------------------
                        //draw line from "Text" to right border
                        PointF topLeftText = new PointF(this.Margin.Left * 3, this.Margin.Top);
                        // The caption is drawn at three times the left margin from the edge, at
                        // the top margin.
                        using (SolidBrush textBrush = new SolidBrush(this.ForeColor))
                        {
                                e.Graphics.DrawString(this.Text, this.Font, textBrush, topLeftText);
                        }

                        // The ten points trace the frame in order. They start just right of the
                        // caption and run along the top to the right inset, down, across the
                        // bottom, up the left inset, and back along the top to just left of the
                        // caption. The gap between the first and last points keeps the caption
                        // clear; with Margin.Left of 3 the caption starts at x = 9 and the line
                        // stops at x = 6.
                        PointF[] drawVertices = new PointF[10];
                        drawVertices[0] = new PointF(topLeftText.X + textSize.Width, this.Margin.Top + textSize.Height / 2);
                        drawVertices[1] = new PointF(this.Width - this.Margin.Right, this.Margin.Top + textSize.Height / 2);
                        drawVertices[2] = new PointF(this.Width - this.Margin.Right, this.Margin.Top + textSize.Height / 2);
                        drawVertices[3] = new PointF(this.Width - this.Margin.Right, this.Height - this.Margin.Bottom);
                        drawVertices[4] = new PointF(this.Width - this.Margin.Right, this.Height - this.Margin.Bottom);
                        drawVertices[5] = new PointF(this.Margin.Left, this.Height - this.Margin.Bottom);
                        drawVertices[6] = new PointF(this.Margin.Left, this.Height - this.Margin.Bottom);
                        drawVertices[7] = new PointF(this.Margin.Left, this.Margin.Top + textSize.Height / 2);
                        drawVertices[8] = new PointF(this.Margin.Left, this.Margin.Top + textSize.Height / 2);
                        drawVertices[9] = new PointF(topLeftText.X - this.Margin.Left, this.Margin.Top + textSize.Height / 2);

                        using (Pen blackPen = new Pen(Color.Black))
                        {
                                e.Graphics.DrawLines(blackPen, drawVertices);
                        }

                        // The same path shifted one pixel right and down, drawn in white after the
                        // black one.
                        drawVertices[0] = new PointF(topLeftText.X + textSize.Width + 1, this.Margin.Top + textSize.Height / 2 + 1);
                        drawVertices[1] = new PointF(this.Width - this.Margin.Right - 1, this.Margin.Top + textSize.Height / 2 + 1);
                        drawVertices[2] = new PointF(this.Width - this.Margin.Right - 1, this.Margin.Top + textSize.Height / 2 + 1);
                        drawVertices[3] = new PointF(this.Width - this.Margin.Right - 1, this.Height - this.Margin.Bottom - 1);
                        drawVertices[4] = new PointF(this.Width - this.Margin.Right - 1, this.Height - this.Margin.Bottom - 1);
                        drawVertices[5] = new PointF(this.Margin.Left + 1, this.Height - this.Margin.Bottom - 1);
                        drawVertices[6] = new PointF(this.Margin.Left + 1, this.Height - this.Margin.Bottom - 1);
                        drawVertices[7] = new PointF(this.Margin.Left + 1, this.Margin.Top + textSize.Height / 2 + 1);
                        drawVertices[8] = new PointF(this.Margin.Left + 1, this.Margin.Top + textSize.Height / 2 + 1);
                        drawVertices[9] = new PointF(topLeftText.X - this.Margin.Left + 1, this.Margin.Top + textSize.Height / 2 + 1);

                        using (Pen whitePen = new Pen(Color.White))
                        {
                                e.Graphics.DrawLines(whitePen, drawVertices);
                        }

                        // The strips are painted last, over the gradient fill in the left and
                        // bottom margins.
                        PaintBorderFilled(e.Graphics);
                }
                #endregion

                #region Windows Form Designer generated code
                private System.ComponentModel.IContainer components;

                /// <summary>
                /// Releases the container and all three cached brushes; the brush fields are set to
                /// null so later checks see them as gone.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                        if( disposing )
                        {
						
                                if(components != null)
                                {
                                        components.Dispose();
                                }
                                if (backgroundBrush != null)
                                {
                                        backgroundBrush.Dispose();
                                        backgroundBrush = null;
                                }
                                if (mLeftBorderBrush != null)
                                {
                                        mLeftBorderBrush.Dispose();
                                        mLeftBorderBrush = null;
                                }
                                if (mBottomBorderBrush != null)
                                {
                                        mBottomBorderBrush.Dispose();
                                        mBottomBorderBrush = null;
                                }
                        }
                        base.Dispose( disposing );
                }

                #region Component Designer generated code
                /// <summary>
                /// Only creates the container; no child controls are added.
                /// </summary>
                private void InitializeComponent()
                {
                        this.components = new System.ComponentModel.Container();
                }
                #endregion
                #endregion
        }
}
