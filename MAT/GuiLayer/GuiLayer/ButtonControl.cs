/*
 * Draws a button with a path gradient that runs from a center color out to an edge color. It
 * places the image and text inside a centered inner box. It swaps the two colors between mouse
 * down and mouse up so the button looks pressed. It also shows a hint string at the mouse position
 * after the pointer has rested for three seconds. Color setters and resizing only set a dirty flag
 * and invalidate; OnPaint rebuilds the brush when needed. The hint uses state shared across
 * handlers: mouse enter attaches the timer's Tick handler, and hover records position and start
 * time and starts the timer. Tick then sets the show flag and repaints, while mouse leave stops
 * the timer, detaches it and hides the hint.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;



using MAT.GuiLayer;


using Common.Framework;
using Common.Framework.Document;




namespace MAT.GuiLayer.GuiLayer
{
        public class ButtonControl : System.Windows.Forms.Button
        {
                #region fields

                /// <summary>
                /// Defaults follow the system control colors; color 1 becomes the center color and
                /// color 2 the edge color of the path gradient.
                /// </summary>
                private Color mGradientColor_1 = SystemColors.Control;
                private Color mGradientColor_2 = SystemColors.ControlDark;
                private eGradPointLocations mGradientFirstPoint;
                private eGradPointLocations mGradientSecondPoint = eGradPointLocations.BottomRight;
                /// <summary>
                /// Cached gradient brush, valid only while bUpdateBrush is false; OnPaint casts it
                /// to PathGradientBrush.
                /// </summary>
                private Brush backgroundBrush;
                private bool bUpdateBrush = true;
                private string mHint;
                /// <summary>
                /// The timer is started only on hover; mHintTimerRegistered ensures its Tick
                /// handler is attached only once until the next mouse leave.
                /// </summary>
                private Timer mHintTimer = new Timer();
                private bool mHintTimerRegistered = false;
                /// <summary>
                /// Start of the current hover, compared in Tick against a three-second delay.
                /// </summary>
                private DateTime mHintBegin = DateTime.Now;
                /// <summary>
                /// Last hover position in screen coordinates, as Control.MousePosition returns it;
                /// it is converted to client coordinates only when the hint is drawn.
                /// </summary>
                private Point mMouseLocation = Point.Empty;
                /// <summary>
                /// Set by Tick and cleared by mouse leave; OnPaint draws the hint only while it is
                /// true.
                /// </summary>
                private bool mShowHint = false;

                #endregion

                #region code

                public ButtonControl() : base()
                {
                        InitializeComponent();
                }

			
                /// <summary>
                /// The color setters act only on a real change; OnMouseDown and OnMouseUp rely on
                /// them to trigger the pressed repaint.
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

                private void UpdateBackgroundBrush()
                {
                        if (backgroundBrush != null)
                        {
                                backgroundBrush.Dispose();
                        }

                        // The rectangle starts at (-1, -1) and is one pixel larger than the
                        // control, so its boundary, where the edge color is reached, lies just
                        // outside the visible pixels on all four sides. For a 100 x 40 button it
                        // spans x from -1 to 100 and y from -1 to 40.
                        GraphicsPath path = new GraphicsPath();
                        path.AddRectangle(new Rectangle(-1, -1, this.Width + 1, this.Height + 1));

                        PathGradientBrush pathGradientBrush = new PathGradientBrush(path);
                        pathGradientBrush.CenterColor = GradientColor_1;
                        // A single surround color applies to the whole boundary.
                        pathGradientBrush.SurroundColors = new Color[] { GradientColor_2 };

                        backgroundBrush = pathGradientBrush;
                }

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
                        SetBackgroundBrushInvalid();
                }

                //goal: reduce flickering:
                protected override void OnPaintBackground(PaintEventArgs pevent)
                {
                }

                protected override void OnPaint(PaintEventArgs e)
                {
                        if (bUpdateBrush == true)
                        {
                                UpdateBackgroundBrush();
                                bUpdateBrush = false;
                        }

                        // The first fill paints the plain gradient over the clip rectangle.
                        e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);

                        // FocusScales of (0.8, 0.7) spread the center color over an inner area of
                        // 80 percent of the width and 70 percent of the height, pushing the blend
                        // toward the edges. The old value is restored afterwards so the cached
                        // brush stays as built.
                        PointF oldFocusScale = (backgroundBrush as PathGradientBrush).FocusScales;
                        (backgroundBrush as PathGradientBrush).FocusScales = new PointF(0.8f, 0.7f);
                        e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
                        (backgroundBrush as PathGradientBrush).FocusScales = oldFocusScale;

                        // The inner layout box uses the same 80 and 70 percent; for a 100 x 40
                        // button it is 80 x 28 after truncation, offset by (10, 6) to center it.
                        Size imgSize = new Size((int)(this.Size.Width * 0.8), (int)(this.Size.Height * 0.7));
                        Point imgOffset = new Point((Width - imgSize.Width) / 2, (Height - imgSize.Height) / 2);

                        //draw image
                        if (this.Image != null)
                        {
                                // MakeTransparent changes the bitmap itself, turning its white
                                // pixels transparent; it runs on every paint that has a bitmap
                                // image.
                                if (this.Image is Bitmap)
                                {
                                        (this.Image as Bitmap).MakeTransparent(Color.White);
                                }

                                e.Graphics.SmoothingMode = SmoothingMode.None;

                                // The position is worked out within the inner box, rounded to
                                // whole pixels, then shifted by the offset into client
                                // coordinates.
                                PointF imageLocation = (PointF)VSFormHelpers.GetObjectLocation(imgSize, this.Image.Size, this.ImageAlign);
                                imageLocation.X = (float)Math.Round(imageLocation.X) + imgOffset.X;
                                imageLocation.Y = (float)Math.Round(imageLocation.Y) + imgOffset.Y;

                                e.Graphics.DrawImage(this.Image, imageLocation);
                        }

                        //draw text
                        SizeF textSize = e.Graphics.MeasureString(this.Text, this.Font);
                        // The text is placed the same way as the image, using TextAlign and the
                        // measured text size.
                        PointF textLocation = (PointF)VSFormHelpers.GetObjectLocation(imgSize, textSize, this.TextAlign);
                        textLocation.X = (float)Math.Round(textLocation.X) + imgOffset.X;
                        textLocation.Y = (float)Math.Round(textLocation.Y) + imgOffset.Y;

                        // One brush serves both the caption and the hint and is disposed after
                        // both are drawn.
                        SolidBrush textBrush = new SolidBrush(this.ForeColor);
                        e.Graphics.DrawString(this.Text, this.Font, textBrush, textLocation);

                        if (mShowHint == true)
                        {
                                // The stored location is in screen coordinates, so it is converted
                                // to client coordinates before drawing.
                                e.Graphics.DrawString(mHint, this.Font, textBrush, this.PointToClient(mMouseLocation));
                        }
                        textBrush.Dispose();
                }

                /// <summary>
                /// Setting a hint has no immediate visual effect; it is only checked on the next
                /// mouse enter.
                /// </summary>
                public string Hint
                {
                        set
                        {
                                if (mHint != value)
                                {
                                        mHint = value;
                                }
                        }
			
                        get
                        {
                                return mHint;
                        }
                }

                protected override void OnMouseEnter(EventArgs e)
                {
                        base.OnMouseEnter(e);
			
                        // The timer is not started here; hovering starts it, so entering only
                        // prepares the Tick handler.
                        if (Hint != "" && mHintTimerRegistered == false)
                        {
                                mHintTimer.Tick += new EventHandler(mHintTimer_Tick);
                                mHintTimerRegistered = true;
                        }
                }

                protected override void OnMouseLeave(EventArgs e)
                {
                        // Stopping and detaching here means the next enter attaches the handler
                        // again cleanly.
                        if (mHintTimerRegistered == true)
                        {
                                mHintTimer.Stop();
                                mHintTimer.Tick -= new EventHandler(mHintTimer_Tick);
                                mHintTimerRegistered = false;
                        }

                        // The invalidation makes the next paint drop a hint that was on screen.
                        mShowHint = false;
                        this.Invalidate();
                        base.OnMouseLeave (e);
                }

                /// <summary>
                /// The timer ticks repeatedly until three seconds have passed since mHintBegin,
                /// then stops itself. Refresh repaints at once instead of waiting for the message
                /// queue. For example, if hovering began at 10.0 s, every tick before 13.0 s does
                /// nothing.
                /// </summary>
                void mHintTimer_Tick(object sender, EventArgs e)
                {
                        DateTime compareTime = mHintBegin.AddSeconds(3);

                        //compareTime has passed
                        if (compareTime.Ticks <= DateTime.Now.Ticks)
                        {
                                mShowHint = true;
                                mHintTimer.Stop();
                                this.Refresh();
                        }
                }

                protected override void OnMouseHover(EventArgs e)
                {
                        // Control.MousePosition gives screen coordinates, matching what OnPaint
                        // later converts.
                        Point hoverLocation = Control.MousePosition;
			
                        // Only a new position restarts the three-second wait; a hover at the same
                        // spot leaves the running timer and start time as they are.
                        if (mMouseLocation.Equals(hoverLocation) == false)
                        {
                                mMouseLocation = hoverLocation;
                                mHintBegin = DateTime.Now;
                                mHintTimer.Start();
                        }

                        base.OnMouseHover(e);
                }

                /// <summary>
                /// Swapping through the setters marks the brush dirty and invalidates, so the
                /// pressed button repaints with center and edge colors exchanged. The second setter
                /// finds the flag already set and adds no extra repaint request.
                /// </summary>
                protected override void OnMouseDown (System.Windows.Forms.MouseEventArgs mevent)
                {
                        Color oldColor = GradientColor_1;

                        GradientColor_1 = GradientColor_2;
                        GradientColor_2 = oldColor;
			
                        base.OnMouseDown (mevent);
                }

                /// <summary>
                /// The same swap puts the colors back, so each down followed by an up leaves them
                /// in their original order.
                /// </summary>
                protected override void OnMouseUp (System.Windows.Forms.MouseEventArgs mevent)
                {
                        Color oldColor = GradientColor_1;

                        GradientColor_1 = GradientColor_2;
                        GradientColor_2 = oldColor;
			
                        base.OnMouseUp (mevent);
                }

                #endregion

                #region Windows Form Designer generated code
                private System.ComponentModel.IContainer components;

                /// <summary>
                /// The timer is disposed along with the container and the cached brush.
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
                                }
                                mHintTimer.Dispose();
                        }
                        base.Dispose( disposing );
                }

                #region Component Designer generated code
                private void InitializeComponent()
                {
                        this.components = new System.ComponentModel.Container();
                }
                #endregion
                #endregion
        }
}
