/*
 * Holds the settings of a text gauge: its caption, an optional resource name, the text alignment,
 * the font and the colors. Construction draws a number from a static counter shared by all
 * instances, giving each gauge a caption of the form InfoGauge_N. Each setter returns early on an
 * unchanged value. Otherwise it opens a command stack frame with the property name, the previous
 * value and an undo description, then assigns the field and raises a property change inside that
 * frame.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using MAT.Document;
using App.Properties;
using Common.Framework.Localisation;
using Common;

namespace MAT.Gauges
{    
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(TextGauge))]
    public class TextGauge : Gauge
    {

        #region Member Fields
        /// <summary>
        /// Shared by all TextGauge instances and only ever increased; both the constructor and
        /// CreateGauge advance it.
        /// </summary>
        static int mGaugeCounter = 0;


        #region Appearance
        /// <summary>
        /// The constructor replaces this with its numbered caption whenever the two strings differ.
        /// </summary>
        private string mText = Resources.strDefaultCaption;
        private string mResourceName = string.Empty;
        private ContentAlignment mTextAlign = ContentAlignment.MiddleCenter;
        private Font mFont = SystemFonts.DefaultFont;
        private Color mForeColor = Color.Black;
        #endregion
        #region Appearance2
        private Color mBackColor = SystemColors.Control;
        private Color mBorderColor = Color.Black;
        #endregion 
        #endregion
        #region Construction

        public static TextGauge CreateGauge()
        {
            // The constructor has already assigned a caption and advanced the counter, so this
            // call names the gauge with the next number and advances the counter again. For
            // example, with the counter at 0 the caption ends as InfoGauge_1 and the counter ends
            // at 2.
            TextGauge gauge = new TextGauge();
            gauge.Text = string.Format("InfoGauge_{0}", mGaugeCounter);
            mGaugeCounter++;
            return gauge;
        }

        public TextGauge()
            : base()
        {
            // This goes through the Text setter, so the initial caption opens a command stack
            // frame like any other edit.
            Text = string.Format("InfoGauge_{0}", mGaugeCounter);
            mGaugeCounter++;

        }
        #endregion

        #region Appearance

        [RuntimeProperty]
        [Category("Gauge")]
        [DefaultValue("")]
        public string Text
        {
            get { return mText; }
            set
            {
                // Unchanged text opens no frame and raises no notification.
                if (mText != value)
                {
                    using (CreateCommandStackFrame("Text", mText, Resources.strUndoTextChanged))
                    {
                        mText = value;
                        OnPropertyChanged("Text", value);
                    }
                }
            }
        }

        
        /// <summary>
        /// If this name is set, the Text is taken from this resource
        /// </summary>
        [DefaultValue("")]
        [Category("Gauge")]
        [XmlAttribute("Name")]
        [XmlElement("GUID")]
        [RuntimeProperty(RuntimePropertyKind.ExecuteOnly)]
        public string ResourceName
        {
            get { return mResourceName; }
            set
            {
                if (mResourceName != value)
                {
                    using (CreateCommandStackFrame("ResourceName", mResourceName, "ToTranslate: ResourceName changed"))
                    { 
                        mResourceName = value;
                        OnPropertyChanged("ResourceName", mResourceName);
                    }
                }
            }
        }

        [XmlAttribute]
        [Category("Gauge")]
        [RuntimeProperty]
        [DefaultValue(ContentAlignment.MiddleCenter)]
        public ContentAlignment TextAlign
        {
            get { return mTextAlign; }
            set
            {
                if (mTextAlign != value)
                {
                    using (CreateCommandStackFrame("TextAlign", mTextAlign, Resources.strUndoTextAlignChanged))
                    {
                        mTextAlign = value;
                        OnPropertyChanged("TextAlign", value);
                    }
                }
            }
        }
        #endregion
        #region Appearance2
        [Category("Appearance2")]
        [DefaultValue(typeof(Font), "SystemFont")]
        [RuntimeProperty]
        public Font Font
        {
            get { return mFont; }
            set
            {
                // Font has no equality operator, so this compares references, and assigning an
                // equal but separate Font instance still counts as a change.
                if (mFont != value)
                {
                    using (CreateCommandStackFrame("Font", mFont, Resources.strUndoFontChanged))
                    {
                        mFont = value;
                        OnPropertyChanged("Font", value);
                    }
                }
            }
        }

        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(typeof(Color), "Black")]
        [RuntimeProperty]
        public Color ForeColor
        {
            get { return mForeColor; }
            set
            {
                if (mForeColor != value)
                {
                    using (CreateCommandStackFrame("ForeColor", mForeColor, Resources.strUndoTextColorChanged))
                    {
                        mForeColor = value;
                        // The notification is raised under the name TextColor instead of the
                        // property name, so listeners keyed on property names receive ForeColor
                        // changes as TextColor.
                        OnPropertyChanged("TextColor", value);
                    }
                }
            }
        }

        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(typeof(Color), "Control")]
        [RuntimeProperty]
        public Color BackColor
        {
            get { return mBackColor; }
            set
            {
                if (mBackColor != value)
                {
                    using (CreateCommandStackFrame("BackColor", mBackColor, Resources.strUndoBackColorChanged))
                    {
                        mBackColor = value;
                        OnPropertyChanged("BackColor", value);
                    }
                }
            }
        }

        [XmlAttribute]
        [Category("Appearance2")]
        [DefaultValue(typeof(Color), "Black")]
        [RuntimeProperty]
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
    }
}
