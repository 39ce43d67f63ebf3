/*
 * Holds the settings of a gauge that shows an image: the file name, size, location, stretch flag,
 * alignment, a transparency color, and back and border colors. Every setter follows the same
 * pattern. It returns early when the value is unchanged. Otherwise it opens a command stack frame
 * with the property name, the value before the change and an undo description, then assigns the
 * field and raises a property change while that frame is open. The size and location setters also
 * rebuild a cached bounds rectangle, which is exposed read-only.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using App.Properties;
using MAT.Document;
using Common.Framework.Localisation;
using Common;

namespace MAT.Gauges
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(ImageGauge))]
    public class ImageGauge : Gauge
    {
        #region Member Fields
        #region Appearance
        private string mImageFileName;
        private bool mStretchImage;
        private Size mImageSize = Size.Empty;
        private Point mImageLocation = Point.Empty;
        /// <summary>
        /// Derived from mImageLocation and mImageSize and refreshed only by the ImageSize and
        /// ImageLocation setters, so it stays an all-zero rectangle until one of them assigns a
        /// different value.
        /// </summary>
        private Rectangle mImageBounds;
        private Color mImageTransparencyColor = Color.Empty;
        private ContentAlignment mImageAlign = ContentAlignment.TopLeft;
        #endregion
        #region Appearance2
        private Color mBackColor = SystemColors.Control;
        private Color mBorderColor = Color.Black;
        #endregion 
        #endregion
        #region Construction
        /// <summary>
        /// Returns a new gauge that carries only the field initializers above and sets no further
        /// properties.
        /// </summary>
        public static ImageGauge CreateGauge()
        {
             return new ImageGauge();
        }

        public ImageGauge()
            : base()
        {
        }
        #endregion

        #region Appearance
       

        [XmlAttribute, DefaultValue("")]
        [RuntimeProperty]
        [Category("Gauge")]
        public string ImageFileName
        {
            get { return mImageFileName; }
            set
            {
                // An unchanged name returns here, so assigning the same file name opens no frame
                // and raises no notification.
                if (mImageFileName != value)
                {
                    // The getter is read before the assignment below, so the frame receives the
                    // previous file name.
                    using (CreateCommandStackFrame("ImageFileName", ImageFileName, Resources.strUndoImageChanged))
                    {
                        mImageFileName = value;
                        OnPropertyChanged("ImageFileName", value);
                    }
                }
            }
        }

        [XmlAttribute, DefaultValue("Size.Empty")]
        [Category("Gauge")]
        public Size ImageSize
        {
            get { return mImageSize; }
            set 
            {
                if (mImageSize != value)
                {
                    using(CreateCommandStackFrame("ImageSize", mImageSize, Resources.strUndoImageSizeChanged))
                    {
                        mImageSize = value;
                        // The bounds are rebuilt from the new size and the current location. For
                        // example, location (10,20) with size (100,50) gives a rectangle whose
                        // right edge is 110 and whose bottom is 70.
                        mImageBounds = new Rectangle(mImageLocation, mImageSize);
                        OnPropertyChanged("ImageSize", value);
                    }
                }
            }
        }

        [XmlAttribute]
        [Category("Gauge")]
        [DefaultValue("Point.Empty")]
        public Point ImageLocation
        {
            get { return mImageLocation; }
            set 
            {
                if (mImageLocation != value)
                {
                    using(CreateCommandStackFrame("ImageLocation", mImageLocation, Resources.strUndoImageLocationChanged))
                    {
                        mImageLocation = value;
                        // This is the same rebuild as in ImageSize, using the new location and the
                        // current size, so after either setter ImageBounds equals
                        // Rectangle(ImageLocation, ImageSize).
                        mImageBounds = new Rectangle(mImageLocation, mImageSize);
                        OnPropertyChanged("ImageLocation", value);
                    }
                }
            }
        }

        [XmlAttribute, DefaultValue("Color.Empty")]
        [RuntimeProperty]
        [Category("Gauge")]
        public Color ImageTransparencyColor
        {
            get { return mImageTransparencyColor; }
            set 
            {
                if (mImageTransparencyColor != value)
                {
                    using(CreateCommandStackFrame("ImageTransparencyColor", mImageTransparencyColor, Resources.strUndoImageTransparencyColorChanged))
                    {
                        mImageTransparencyColor = value;
                        OnPropertyChanged("ImageTransparencyColor", value);
                    }
                }
            }
        }

        [XmlAttribute, DefaultValue(false)]
        [RuntimeProperty]
        [Category("Gauge")]
        public bool StretchImage
        {
            get { return mStretchImage; }
            set 
            {
                if (mStretchImage != value)
                {
                    using(CreateCommandStackFrame("StretchImage", mStretchImage, "<ToTranslate::StretchImage_Changed>"))
                    {
                        mStretchImage = value;
                        OnPropertyChanged("StretchImage", mStretchImage);
                    }
                }
            }
        }

        [XmlAttribute, DefaultValue(ContentAlignment.TopLeft)]
        [RuntimeProperty]
        [Category("Gauge")]
        public ContentAlignment ImageAlign
        {
            get { return mImageAlign; }
            set
            {
                if (mImageAlign != value)
                {
                    using (CreateCommandStackFrame("ImageAlign", mImageAlign, Resources.strUndoImageAlignChanged))
                    {
                        mImageAlign = value;
                        OnPropertyChanged("ImageAlign", value);
                    }
                }
            }
        }
        #endregion
        #region Appearance2
        [XmlAttribute, DefaultValue("SystemColors.Control")]
        [RuntimeProperty]
        [Category("Appearance2")]
        public Color BackColor
        {
            get { return mBackColor; }
            set 
            {
                if (mBackColor != value)
                {
                    using(CreateCommandStackFrame("BackColor", mBackColor, Resources.strUndoBackColorChanged))
                    {
                        mBackColor = value;
                        OnPropertyChanged("BackColor", value);
                    }
                }
            }
        }

        [XmlAttribute, DefaultValue("Color.Black")]
        [RuntimeProperty]
        [Category("Appearance2")]
        public Color BorderColor
        {
            get { return mBorderColor; }
            set 
            {
                if (mBorderColor != value)
                {
                    using (CreateCommandStackFrame("BorderColor", mBorderColor, "<ToTranslate::BorderColor_Changed>"))
                    {
                        mBorderColor = value;
                        OnPropertyChanged("BorderColor", mBorderColor);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// It has no setter and carries no XML attribute, so it changes only as a side effect of
        /// the ImageSize and ImageLocation setters.
        /// </summary>
        public Rectangle ImageBounds
        {
            get { return mImageBounds; }
        }

    } 
}
