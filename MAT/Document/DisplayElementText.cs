/*
 * Holds the text string of a display element. The setter ignores an unchanged value, records the
 * previous value in a command stack frame, then stores the new one and raises a property change
 * notification.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using Common.A2L;
using Common;
using Common.Framework.Document;
using Common.Framework.Localisation;

namespace MAT.Document
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayElementText))]
    public class DisplayElementText : DisplayElement
    {
        [RuntimeProperty]
        [XmlElement]
        [Category("Output")]
        [DefaultValue("")]
        public string Text
        {
            get { return mText; }
            set
            {
                if (value == mText)
                    return;
                using (CreateCommandStackFrame("Text", mText, "TODO:TEXT"))
                {
                    mText = value;
                    OnPropertyChanged("Text", mText);
                }
            }
        }
        /// <summary>
        /// Starts empty rather than null, matching the empty-string default declared on Text.
        /// </summary>
        string mText = string.Empty;
    }
}
