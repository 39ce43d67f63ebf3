/*
 * Extends the display element with a caption and a link to a named data element of the owning
 * display. The link is held as a name, serialised under the attribute Name, and resolved lazily
 * into a cached DisplayDataElement. The cache is cleared on create, on destroy and whenever the
 * name changes, so the next read of Label looks the name up again.
 */
using System;
using System.ComponentModel;
using Common.Framework.Localisation;
using MAT.Gauges;
using Common.Framework.Document;
using System.Xml.Serialization;
using Common;

namespace MAT.Document
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayElementLabel))]
    public class DisplayElementLabel : DisplayElement
    {
        private string mLabelName = String.Empty;
        /// <summary>
        /// Cache filled by the Label getter; null means the name has not been resolved yet.
        /// </summary>
        private DisplayDataElement mLabel;
        private byte mCaptionHeight = 16;
        private string mCaption = String.Empty;

        #region Constructors
        static DisplayElementLabel()
        { }

        public DisplayElementLabel()
        { }

        protected override void OnCreate()
        {
            mLabel = null;
            base.OnCreate();
        }

        protected override void OnDestroy()
        {
            mLabel = null;
            base.OnDestroy();
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public DisplayPageBase DisplayPage
        {
            // Returns null when the parent is not a DisplayPageBase.
            get { return Parent as DisplayPageBase; }
            set { Parent = value; }
        }

        [XmlAttribute("Name")]
        [RuntimeProperty]
        [DefaultValue("")]
        [Category("Output")]
        public string LabelName
        {
            get { return mLabelName; }
            set
            {
                if (mLabelName == value) return;
                using (CreateCommandStackFrame("LabelName", mLabelName, "TODO:Text"))
                {
                    mLabelName = value;
                    // Dropping the cache and announcing Label in the same frame keeps Label
                    // consistent with the new name.
                    mLabel = null;
                    OnPropertyChanged("LabelName", mLabelName);
                    OnPropertyChanged("Label", mLabel);
                }
            }
        }

        [XmlIgnore]
        public DisplayDataElement Label
        {
            get
            {
                // Requires DisplayPage and its Display to be non-null. When a name finds nothing,
                // the cache stays null, so every later read repeats the lookup.
                if (null == mLabel && null != DisplayPage.Display.DataElements)
                {
                    mLabel = DisplayPage.Display.DataElements[mLabelName] as DisplayDataElement;
                    // When the element found has a FullName different from the stored name, the
                    // stored name is rewritten to that FullName outside any command-stack frame.
                    if (null != mLabel && mLabelName != mLabel.FullName)
                    {
                        mLabelName = mLabel.FullName;
                        OnPropertyChanged("LabelName", mLabelName);
                    }
                }
                return mLabel;
            }
            set
            {
                // Routing through LabelName gives the same command frame and cache reset; a null
                // value sets the name to an empty string.
                LabelName = (null != value) ? value.FullName : string.Empty;
            }
        }

        [XmlAttribute]
        [RuntimeProperty]
        [DefaultValue(16)]
        [Category("Caption")]
        public byte CaptionHeight
        {
            get { return mCaptionHeight; }
            set
            {
                if (mCaptionHeight == value) return;
                using (CreateCommandStackFrame("CaptionHeight", mCaptionHeight, "TODO:Text"))
                {
                    mCaptionHeight = value;
                    OnPropertyChanged("CaptionHeight", mCaptionHeight);
                }
            }
        }

        [XmlAttribute]
        [RuntimeProperty]
        [DefaultValue("")]
        [Category("Caption")]
        public string Caption
        {
            get { return mCaption; }
            set
            {
                if (mCaption == value) return;
                using (CreateCommandStackFrame("Caption", mCaption, "TODO:Text"))
                {
                    mCaption = value;
                    OnPropertyChanged("Caption", mCaption);
                }
            }
        }

        public override void Select()
        {
            // The page is selected before the element, so the element's own selection, which sets
            // the worksheet's selected item, runs last.
            DisplayPage.Select();
            base.Select();
        }

        #endregion
    }
}
