/*
 * Displays an image gauge's picture on a worksheet and keeps the drawing in step with the gauge's
 * properties. Property notifications from the gauge, and firmware changes on its workbook, drive
 * loading. The picture is read from the firmware package's Images folder, or else from disk and
 * then added to the package. It is kept as a working copy plus an untouched original, and the
 * original is cloned again on every transparency colour change so MakeTransparent never works on
 * already processed pixels. Image location and size live on the gauge; the setters here clamp them
 * to the padded client area and invalidate both the old and the new rectangle.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Common;
using Common.Framework.Document;
using Common.Framework;
using Common.Controls;
using MAT.Gauges;
using System.IO;

namespace MAT.GuiLayer
{
	[ToolListItemImage("MAT", "Toolbox_Category_Gauges", "ImageGaugeToolItem", "Toolbox_ImageGauge", typeof(ImageGaugeVisualizer), typeof(WorksheetControl))]
	[ControlShapeRectangular]
	[Visualizer(typeof(Gauges.ImageGauge))]
	public class ImageGaugeVisualizer : UserControl, IGridItemControl, IControlShape
	{
		/// <summary>
		/// Toolbox factory: builds a new gauge with 100 by 100 bounds at the drop point and
		/// registers it with the worksheet through AddGauge. It returns the gauge, not a
		/// visualizer.
		/// </summary>
		public static object CreateInstance(object parent, IToolListItem item, Point location)
		{
			ImageGauge ImageGauge = new ImageGauge();
			ImageGauge.Bounds = new Rectangle(location, new Size(100, 100));
			WorksheetControl.AddGauge(parent, ImageGauge);

			return ImageGauge;
		}

		/// <summary>
		/// Leaves mGauge unset, so members that read the gauge, such as Workbook, cannot be used on
		/// an instance built this way.
		/// </summary>
		public ImageGaugeVisualizer()
		{
			InitializeComponent();

			this.BackColor = System.Drawing.SystemColors.Control;
			// ResizeRedraw repaints the whole control on every resize, since stretched and aligned
			// images depend on the client size.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public ImageGaugeVisualizer(ImageGauge imageGauge)
		{
			mGauge = imageGauge;

			//watch properties from ImageGauge
			mGauge.PropertyChanged += new PropertyChangedEventHandler(mGauge_PropertyChanged);
			new PropertyValueHelper(this, mGauge);

			InitializeComponent();

			this.BackColor = System.Drawing.SystemColors.Control;
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			// Selectable lets the control take focus on the worksheet.
			this.SetStyle(ControlStyles.Selectable, true);

			// Because the firmware package is the first place LoadImage looks, a change of package
			// reloads the picture.
			mGauge.Workbook.CurrentFirmwareInformationChanged += new EventHandler(Workbook_CurrentFirmwareInformationChanged);
		}

		void Workbook_CurrentFirmwareInformationChanged(object sender, EventArgs e)
		{
			this.OnImageFileNameChanged();
		}

		/// <summary>
		/// Only these three property names are acted on here; any other name is ignored.
		/// </summary>
		private void mGauge_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ImageAlign":

					this.OnImageAlignChanged();
					break;

				case "ImageFileName":
                    
					this.OnImageFileNameChanged();
					break;
				case "ImageTransparencyColor":

					this.OnTransparencyColorChanged();
					break;
			}
		}

		/// <summary>
		/// Does nothing unless there is a non-empty name, a workbook and a current firmware
		/// package, so Image keeps its previous value. The package key uses only the file name
		/// part, e.g. C:\pics\logo.png is looked up as Images/logo.png, while the disk fallback
		/// uses the full path.
		/// </summary>
		void LoadImage(string fullFileName)
		{
			if (!string.IsNullOrEmpty(fullFileName) && (this.Workbook != null))
			{
				FirmwareInformation FirmwareInformation = this.Workbook.CurrentFirmwareInformation;

				if (FirmwareInformation != null)
				{
					string FileName = System.IO.Path.GetFileName(this.mGauge.ImageFileName);
					Stream imageStream = FirmwareInformation.OpenStream("Images/" + FileName);
					if (imageStream == null)
					{
						// if we can't find it in the zip, then look for the standard locations
						if (System.IO.File.Exists(fullFileName))
						{
							// One stream is handed to the package under the same key, and a second
							// one is opened for decoding here; closing the local stream further
							// down does not touch the one given to the package.
							FileStream fs = new System.IO.FileStream(fullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Write);
							FirmwareInformation.AddStream("Images/" + FileName, fs);

							imageStream = new FileStream(fullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Write);
						}
					}

					if (imageStream != null)
					{
						// Assigning through the Image property disposes the previous pictures and
						// keeps a clone as the original.
						this.Image = System.Drawing.Image.FromStream(imageStream);
						imageStream.Close();
						imageStream.Dispose();
					}
				}
			}
		}

		public Workbook Workbook
		{
			get
			{
				return (this.mGauge.Workbook);
			}
		}

		/// <summary>
		/// After loading, ImageSize takes the picture's natural size and then the stretch layout is
		/// applied. An empty name clears the picture.
		/// </summary>
		void OnImageFileNameChanged()
		{
			if (!string.IsNullOrEmpty(this.mGauge.ImageFileName))
			{
				LoadImage(this.mGauge.ImageFileName);
				if (this.Image != null)
				{
					this.ImageSize = this.Image.Size;
				}
				OnStretchImageChange();
			}
			else
			{
				this.Image = null;
			}
			// The gauge always ends up holding the bare file name, so later package lookups use
			// the same key.
			mGauge.ImageFileName = Path.GetFileName(mGauge.ImageFileName);
		}

		/// <summary>
		/// Alignment applies only when not stretching. The computed point is written straight to
		/// the gauge, bypassing the clamping ImageLocation setter.
		/// </summary>
		void OnImageAlignChanged()
		{
			if (!this.mGauge.StretchImage && (this.Image != null))
			{
				Point pt = VSFormHelpers.GetObjectLocation(this.ClientRectangle.Size, this.Image.Size,
					this.mGauge.ImageAlign);
				this.mGauge.ImageLocation = pt;
			}
		}

		/// <summary>
		/// Resets position to the padding's top-left corner and size to the natural size through
		/// the clamping setters, then decides whether the background must show through.
		/// </summary>
		void OnImageChanged()
		{
			if (this.Image != null)
			{
				ImageLocation = new Point(this.Padding.Left, this.Padding.Top);
				ImageSize = this.Image.Size;
			}
			else
			{
				ImageLocation = Point.Empty;
				ImageSize = Size.Empty;
			}

			// Transparency comes from a set transparency colour or from an alpha channel in the
			// pixel format.
			mIsTransparent = !mGauge.ImageTransparencyColor.IsEmpty || (mImage != null && (mImage.PixelFormat & PixelFormat.Alpha) != 0);

			//test the palette colors for transparency
			if (!mIsTransparent && mImage != null)
			{
				// Indexed images can carry transparency only in their palette; any entry with
				// alpha 0 counts. For formats without a palette the loop finds no entries.
				foreach (Color color in mImage.Palette.Entries)
				{
					if (color.A == 0)
					{
						mIsTransparent = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Always rebuilds mImage from mOriginalImage, so switching from one colour to another does
		/// not leave the first colour transparent. Color.Empty means no colour is made transparent.
		/// </summary>
		void OnTransparencyColorChanged()
		{
			if (mImage != null)
			{
				mImage.Dispose();
				mImage = null;
			}

			if (mOriginalImage != null)
			{
				mImage = mOriginalImage.Clone() as Image;
				if (mGauge.ImageTransparencyColor != Color.Empty)
					(mImage as Bitmap).MakeTransparent(mGauge.ImageTransparencyColor);
				OnImageChanged();
			}
		}

		/// <summary>
		/// Stretching fills the padded client area: a 200 by 150 control with padding 5 on every
		/// side gets location (5,5) and size 190 by 140. Otherwise the natural size is placed at
		/// the padding corner. Refresh repaints at once.
		/// </summary>
		void OnStretchImageChange()
		{
			if (this.Image == null) return;

			if (this.mGauge.StretchImage)
			{
				mGauge.ImageLocation = new Point(this.Padding.Left, this.Padding.Top);
				mGauge.ImageSize = new Size(this.Width - this.Padding.Horizontal, this.Height - this.Padding.Vertical);
			}
			else
			{
				mGauge.ImageLocation = new Point(this.Padding.Left, this.Padding.Top);
				mGauge.ImageSize = this.mImage.Size;
			}

			this.Refresh();
		}

		//paint the whole background except under image if its opaque
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// An opaque stretched image skips background painting entirely.
			if (!mIsTransparent && mGauge.StretchImage) return;

			// A transparent image needs the full background behind it.
			if (mIsTransparent)
			{
				base.OnPaintBackground(e);
				return;
			}

			//exclude the image bounds from being drawn...
			System.Drawing.Drawing2D.GraphicsState gs = e.Graphics.Save();

			// For an opaque unstretched image, the clip becomes the current clip minus
			// ImageBounds, so the area under the image is not painted and then overdrawn.
			using (Region region = new Region(mGauge.ImageBounds))
			using (Region clip = e.Graphics.Clip)
			{
				region.Complement(clip);
				e.Graphics.Clip = region;
			}

			base.OnPaintBackground(e);

			// Restoring the saved state gives OnPaint the original clip back.
			e.Graphics.Restore(gs);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (this.Image != null)
			{
				// The working copy is scaled into the gauge's ImageBounds, so the gauge's size,
				// not the bitmap's, decides the drawn size.
				e.Graphics.DrawImage(this.mImage, mGauge.ImageBounds);
			}
			if (!mGauge.BorderColor.IsEmpty)
			{
				// Width minus 1 and Height minus 1 keep the one-pixel pen's right and bottom edges
				// inside the control.
				Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				using (Pen pen = new Pen(mGauge.BorderColor))
					e.Graphics.DrawRectangle(pen, rect);
			}

			if (!mGauge.BorderColor.IsEmpty)
			{
				Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				using (Pen pen = new Pen(mGauge.BorderColor))
					e.Graphics.DrawRectangle(pen, rect);
			}
		}

		/// <summary>
		/// Realignment is skipped once mUserHasMovedImage is set; the ImageAlign setter clears that
		/// flag.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (this.Image != null)
			{
				//realign location on resize unless the user has manualy changed the image location...
				if (!mUserHasMovedImage)
				{
					OnImageAlignChanged();
				}

				//stretch?
				if (mGauge.StretchImage)
				{
					//we need to handle invalidation here
					this.Invalidate(mGauge.ImageBounds);	//old rectangle

					mGauge.ImageLocation = new Point(this.Padding.Left, this.Padding.Top);
					mGauge.ImageSize = new Size(this.Width - this.Padding.Horizontal, this.Height - this.Padding.Vertical);

					this.Invalidate(mGauge.ImageBounds);	//new rectangle
				}
			}
			// The base call comes after the bounds are recomputed, so Resize handlers see the
			// updated image bounds.
			base.OnResize(e);
		}

		Color mBorderColor;
		public Color BorderColor
		{
			set
			{
				mBorderColor = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// The setter keeps the image inside the padded client area. Right and bottom overflow are
		/// pulled back first, then the left and top limits win, so an image wider than the area
		/// starts at the left edge. Example: client width 100, no padding, image width 40, X 80
		/// becomes 60.
		/// </summary>
		public Point ImageLocation
		{
			get
			{
				return this.mGauge.ImageLocation;
			}
			set
			{
				//invalidate the image rect before we move it
				Rectangle rcImage = new Rectangle(this.mGauge.ImageLocation, this.mImageSize);
				this.Invalidate(rcImage);

				Rectangle rect = ClientRectangle;
				Rectangle rcClient = Rectangle.FromLTRB(rect.Left + Padding.Left, this.ClientRectangle.Top + this.Padding.Top,
				this.ClientRectangle.Right - this.Padding.Right, this.ClientRectangle.Bottom - this.Padding.Bottom);


				if (value.X + ImageSize.Width > rcClient.Right)
				{
					value.X = rcClient.Right - ImageSize.Width;
				}
				if (value.X < rcClient.Left) value.X = rcClient.Left;

				if (value.Y + ImageSize.Height > rcClient.Bottom)
				{
					value.Y = rcClient.Bottom - mGauge.ImageSize.Height;
				}
				if (value.Y < rcClient.Top) value.Y = rcClient.Top;

				this.imageLocation = value;
				// The gauge is written only on a real change, avoiding a redundant notification.
				if (this.mGauge.ImageLocation != value)
				{
					this.mGauge.ImageLocation = value;
				}
			}
		}

		/// <summary>
		/// The field keeps the uncapped natural size, while the gauge receives it capped to the
		/// client size. For example, a 300 by 80 picture in a 200 by 100 control stores 300 by 80
		/// here and 200 by 80 on the gauge. Setting an equal size does nothing.
		/// </summary>
		public Size ImageSize
		{
			get
			{
				return this.mImageSize;
			}
			set
			{
				if (this.mImageSize != value)
				{
					//invalidate the image rect before we size it
					Rectangle rcImage = new Rectangle(this.mGauge.ImageLocation, this.mImageSize);
					this.Invalidate(rcImage);

					this.mImageSize = value;
					if (value.Width > this.ClientSize.Width)
					{
						value.Width = this.ClientSize.Width;
					}
					if (value.Height > this.ClientSize.Height)
					{
						value.Height = this.ClientSize.Height;
					}
					if (value != this.mGauge.ImageSize)
					{
						this.mGauge.ImageSize = value;
						this.Invalidate(this.mGauge.ImageBounds);
					}
				}
			}
		}

		/// <summary>
		/// OnTransparencyColorChanged reads the gauge's colour, not this field; the field only
		/// detects a change.
		/// </summary>
		public Color ImageTransparencyColor
		{
			set
			{
				if (this.mImageTransparencyColor != value)
				{
					this.mImageTransparencyColor = value;
					OnTransparencyColorChanged();
					this.Invalidate(mGauge.ImageBounds);
				}
			}
		}

		Image mImage;
		Image mOriginalImage;
		bool mIsTransparent;
		/// <summary>
		/// Setting a picture disposes both the working copy and the original before taking the new
		/// one. Setting null clears both, and OnImageChanged then empties the location and size.
		/// </summary>
		protected Image Image
		{
			get
			{
				return (this.mImage);
			}
			set
			{
				if (this.mImage != value)
				{
					//dispose current image if its not null
					if (this.mImage != null)
					{
						this.mImage.Dispose();
						this.mImage = null;
					}

					if (this.mOriginalImage != null)
					{
						this.mOriginalImage.Dispose();
						this.mOriginalImage = null;
					}

					this.mImage = value;

					if (this.mImage != null)
					{
						//keep original for reprocessing...
						this.mOriginalImage = value.Clone() as Image;
						// The location is first reset directly on the gauge; OnImageChanged then
						// moves it to the padding corner.
						this.mGauge.ImageLocation = new Point(0, 0);
						this.mGauge.ImageSize = value.Size;
					}
					OnImageChanged();
				}
			}
		}

		string mImageFileName;
		public string ImageFileName
		{
			set
			{
				if (mImageFileName != value)
				{
					mImageFileName = value;
					OnImageFileNameChanged();
				}
			}
		}

		ContentAlignment mImageAlign;
		/// <summary>
		/// Clearing mUserHasMovedImage makes the next resize realign the picture. This setter only
		/// invalidates and does not move it.
		/// </summary>
		public ContentAlignment ImageAlign
		{
			set
			{
				if (this.mImageAlign != value)
				{
					this.mImageAlign = value;
					this.mUserHasMovedImage = false;
					this.Invalidate();
				}
			}
		}

		bool mStretchImage;
		[RuntimeProperty]
		public bool StretchImage
		{
			set
			{
				if (mStretchImage != value)
				{
					mStretchImage = value;
					OnStretchImageChange();
				}
			}
		}

		public ImageGauge Gauge
		{
			get
			{
				return (this.mGauge);
			}
		}

		bool mUserHasMovedImage;


		Point imageLocation = Point.Empty;
		Size mImageSize = Size.Empty;
		Color mImageTransparencyColor = Color.Transparent;
		readonly ImageGauge mGauge;

		#region IGridItemControl Members

		IGridItem IGridItemControl.GridItem
		{
			get
			{
				return (this.mGauge);
			}
		}

		#endregion

		#region IControlShape Members

		/// <summary>
		/// Clicks on the content area go to the control itself; every other hit-test result passes
		/// through unchanged.
		/// </summary>
		eHitTest IControlShape.HitTest(Point mouseLocation, eHitTest hitTest)
		{
			if (hitTest == eHitTest.Content)
				return eHitTest.HTCLIENT;
			return hitTest;
		}

		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
				if (mGauge != null && mGauge.Workbook != null)
				{
					mGauge.Workbook.CurrentFirmwareInformationChanged -= new EventHandler(Workbook_CurrentFirmwareInformationChanged);
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
