/*
 * A message page of a display that is shown when a condition holds: a left data element is
 * compared with a second data element or with a number, or watched for change, and the message has
 * a visible time. Each condition setter returns early on an equal value; otherwise it opens a
 * command stack frame with the old value, writes the field and raises PropertyChanged inside that
 * frame. Names are resolved to an element's FullName through Display.DataElements, both in the
 * setters and again in OnCreate. The right-hand operand lives in one string, and a flag records
 * whether that string parses as a number. Comparer folds that flag into the stored comparison
 * kind.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;

using Common;
using Common.Framework.CommandStack;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;
using Common.Controls;
using App.Properties;

using MAT.Gauges;

namespace MAT.Document
{
    /// ----------------------------------------------------------------------------
    [ExportToFile(typeof(DisplayMessage), "MAT.FileType_DisplayMessage", "*.matdmx")]
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayMessage))]
    public class DisplayMessage
        : DisplayPageBase
        , IGridItem
    {
        /// ------------------------------------------------------------------------
        public DisplayMessage()
        {
        }

        /// ------------------------------------------------------------------------
        protected override void OnCreate()
        {
            base.OnCreate();

            // Names loaded from a file may be short, so once the item is created each name that
            // resolves to a DisplayDataElement is replaced by that element's FullName. A name that
            // resolves to nothing is kept as it is.
            DisplayDataElement Element = CompareLabel1;
            if (Element != null)
            {
                mCompareLabel1Name = Element.FullName;
            }
            Element = CompareLabel2;
            if (Element != null)
            {
                // This goes through the internal setter, so the flag that marks a number is
                // recomputed along with the name.
                CompareLabel2NameInternal = Element.FullName;
            }
        }

        /// ------------------------------------------------------------------------
        public override void Select()
        {
            base.Select();
            // The display records which message is selected, and this happens after the base
            // selection has run.
            Display.SelectedMessage = this;
        }

        /// ------------------------------------------------------------------------
        private Byte mVisibleTime = 10;
        /// <summary>
        /// Byte keeps the time within 0 to 255, and the default of 10 matches the field's initial
        /// value.
        /// </summary>
        [DefaultValue(10)]
        [RuntimeProperty]
        [Category("Condition")]
        [XmlAttribute]
        [PropertyValueHelperIgnore]
        public Byte VisibleTime
        {
            get 
            { 
                return mVisibleTime;
            }
            set
            {
                // Setting the same value returns early, so it produces no command frame and no
                // change event.
                if (mVisibleTime == value)
                {
                    return;
                }

                // The frame is created with the old value before the field changes, and the change
                // event is raised before the frame is disposed, so both happen inside one frame.
                using (CommandFrame Frame = CreateCommandStackFrame("VisibleTime", mVisibleTime, "TODO:Text"))
                {
                    mVisibleTime = value;

                    OnPropertyChanged("VisibleTime", mVisibleTime);
                }
            }
        }
        
        /// ------------------------------------------------------------------------
        public enum UserCompareKind : byte
        {
            /// <summary>
            /// left label compared to the right label/value
            /// </summary>
            Left_Equals_Right       = (byte)CompareKind.EqualsValue,
            /// <summary>
            /// left label compared to the right label/value
            /// </summary>
            Left_IsGreater_Right    = (byte)CompareKind.GreaterAsValue,
            /// <summary>
            /// left label compared to the right label/value
            /// </summary>
            Left_IsLess_Right       = (byte)CompareKind.LessThanValue,
            /// <summary>
            /// left label compared to the right label/value
            /// </summary>
            Left_UnEqual_Right      = (byte)CompareKind.UneqalsValue,

            //-----------------------------------------------------------------------
            /// <summary>
            /// left label OnChange
            /// </summary>
            Left_OnChange           = (byte)CompareKind.OnChange,
        }

        //--------------------------------------------------------------------------------
        private UserCompareKind                               mUserComparer = UserCompareKind.Left_Equals_Right;
        /// <summary>
        /// Only the user-facing kind is stored and written as an attribute. Whether the right side
        /// is a label or a number is not part of it; Comparer derives that.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(UserCompareKind.Left_Equals_Right)]
        [PropertyValueHelperIgnore]
        [RuntimeProperty]
        [Category("Condition")]
        public UserCompareKind       UserComparer
        {
            get 
            {
                return mUserComparer;
            }
            set
            {
                if (mUserComparer == value)
                {
                    return;
                }

                using (CommandFrame Frame = CreateCommandStackFrame("UserComparer", mUserComparer, "TODO:Text"))
                {
                    mUserComparer = value;

                    OnPropertyChanged("UserComparer", mUserComparer);
                }
            }
        }

        /// <summary>
        /// The compared kind for the drawing
        /// </summary>
        public enum CompareKind : byte
        {
            /// <summary>
            /// compare the labels with equals and value chained as right item
            /// </summary>
            EqualsValue,
            /// <summary>
            /// compare the labels with greater and value chained as right item
            /// </summary>
            GreaterAsValue,
            /// <summary>
            /// compare the labels with less than and value chained as right item
            /// </summary>
            LessThanValue,
            /// <summary>
            /// compare the labels with uneqals and value chained as right item
            /// </summary>
            UneqalsValue,

            //-----------------------------------------------------------------------
            /// <summary>
            /// compare the labels with equals and label chained as right item
            /// </summary>
            EqualsLabel = EqualsValue | 16,
            /// <summary>
            /// compare the labels with greater and label chained as right item
            /// </summary>
            GreaterAsLabel = GreaterAsValue | 16,
            /// <summary>
            /// compare the labels with less than and label chained as right item
            /// </summary>
            LessThanLabel = LessThanValue | 16,
            /// <summary>
            /// compare the labels with uneqals and label chained as right item
            /// </summary>
            UneqalsLabel = UneqalsValue | 16,

            //-----------------------------------------------------------------------
            /// <summary>
            /// left label OnChange
            /// </summary>
            OnChange = 32,
        }

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        public CompareKind Comparer
        {
            get
            {
                // The UserCompareKind values equal the lower CompareKind values, so the cast keeps
                // the comparison. For example, Left_IsLess_Right, which is 2, becomes
                // LessThanValue, also 2.
                CompareKind Kind = (CompareKind)mUserComparer;
                switch (mUserComparer)
                {
                    case UserCompareKind.Left_Equals_Right:
                    case UserCompareKind.Left_IsGreater_Right:
                    case UserCompareKind.Left_IsLess_Right:
                    case UserCompareKind.Left_UnEqual_Right:
                        // When the right side is a label, bit 16 is added, because EqualsLabel is
                        // EqualsValue (0) with 16. For example, Left_IsGreater_Right (1) with a
                        // label name gives 17, which is GreaterAsLabel. Left_OnChange (32) is not
                        // among these cases and stays OnChange.
                        if (!mCompareLabel2IsValue)
                        {
                            Kind |= CompareKind.EqualsLabel;
                        }
                        break;
                }
                return Kind;
            }
        }

        //--------------------------------------------------------------------------------
        private String mCompareLabel1Name = String.Empty;
        /// <summary>
        /// The field starts empty, and the setter stores what it is given unless that name resolves
        /// to an element.
        /// </summary>
        [XmlAttribute]
        [DefaultValue("")]
        [PropertyValueHelperIgnore]
        [RuntimeProperty]
        [Category("Condition")]
        public String CompareLabel1Name
        {
            get
            {
                return mCompareLabel1Name;
            }
            set
            {
                if (mCompareLabel1Name == value)
                {
                    return;
                }

                using (CommandFrame Frame = CreateCommandStackFrame("CompareLabel1Name", mCompareLabel1Name, "TODO:Text"))
                {
                    mCompareLabel1Name = value;

                    // After the new name is stored it is looked up; if it resolves, the element's
                    // FullName replaces it, so the change event reports the resolved name. An
                    // unresolved name is kept as typed.
                    DisplayDataElement Element = CompareLabel1;
                    if (Element != null)
                    {
                        mCompareLabel1Name = Element.FullName;
                    }

                    OnPropertyChanged("CompareLabel1Name", mCompareLabel1Name);
                }
            }
        }

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        public DisplayDataElement CompareLabel1 
        {
            get
            {
                // Resolves the stored name through the display's data elements. The result is null
                // when there is no Display or when the lookup does not yield a DisplayDataElement.
                return (Display == null) ? null : Display.DataElements[mCompareLabel1Name] as DisplayDataElement;
            }
        }

        //--------------------------------------------------------------------------------
        private Boolean mCompareLabel2IsValue;
        /// <summary>
        /// mCompareLabel2IsValue is true when this text parses as a number. Only the
        /// CompareLabel2NameInternal setter sets it, and Comparer and that property's getter read
        /// it.
        /// </summary>
        private String mCompareLabel2Name = String.Empty;
        /// <summary>
        /// This property is not serialized itself; the file attribute of the same name comes from
        /// CompareLabel2NameInternal. The string holds either a data element name or a number in
        /// the current culture.
        /// </summary>
        [XmlIgnore]
        [DefaultValue("")]
        [PropertyValueHelperIgnore]
        [RuntimeProperty]
        [Category("Condition")]
        public String CompareLabel2Name
        {
            get
            {
                return mCompareLabel2Name;
            }
            set
            {
                if (mCompareLabel2Name == value)
                {
                    return;
                }

                using (CommandFrame Frame = CreateCommandStackFrame("CompareLabel2Name", mCompareLabel2Name, "TODO:Text"))
                {
                    // The private setter decides whether the text is a number and restates an
                    // invariant-culture number in the current culture before storing it.
                    CompareLabel2NameInternal = value;

                    // update to full name
                    DisplayDataElement Element = CompareLabel2;
                    // The lookup also runs for numeric text. If it yields an element, that
                    // element's FullName replaces the stored text and the numeric flag is
                    // recomputed for it.
                    if (Element != null)
                    {
                        CompareLabel2NameInternal = Element.FullName;
                    }

                    OnPropertyChanged("CompareLabel2Name", mCompareLabel2Name);
                }
            }
        }

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        public DisplayDataElement CompareLabel2
        {
            get
            {
                // This is the same lookup as CompareLabel1, but it uses the right-hand text, which
                // may hold a number.
                return (Display == null) ? null : Display.DataElements[mCompareLabel2Name] as DisplayDataElement;
            }
        }

        //--------------------------------------------------------------------------------
        [XmlIgnore]
        public Single CompareValue
        {
            get
            {
                Single Value;
                // Parses with the current culture, which matches how the setter stores numbers.
                // Text that is not a number, such as a label name, gives 0.
                if (!Single.TryParse(mCompareLabel2Name, out Value))
                {
                    Value = 0.0f;
                }
                return Value;
            }
        }

        /// <summary>
        /// Carries the operand under the CompareLabel2Name attribute name. Numbers are written in
        /// the invariant culture and read back into the current culture, so the stored file form
        /// does not depend on the culture.
        /// </summary>
        [XmlAttribute("CompareLabel2Name")]
        [PropertyValueHelperIgnore]
        [DefaultValue("")]
        private String CompareLabel2NameInternal
        {
            get
            {
                if (mCompareLabel2IsValue)
                {
                    // Round trip example: in a culture with a decimal comma, the stored "2,5"
                    // parses as 2.5 and is written as "2.5".
                    return CompareValue.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    return mCompareLabel2Name;
                }
            }
            set
            {
                Single Temp;
                // The invariant culture is tried first because it is the file form. A match is
                // restated in the current culture, so "2.5" read in a decimal-comma culture is
                // stored as "2,5".
                mCompareLabel2IsValue = Single.TryParse(value, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out Temp);
                if (mCompareLabel2IsValue)
                {
                    value = Temp.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    // Otherwise the text may be a number already typed in the current culture, and
                    // it is kept as typed. Anything else, such as a label name, leaves the flag
                    // false.
                    mCompareLabel2IsValue = Single.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out Temp);
                }

                // The field is written after the flag, so both describe the same text.
                mCompareLabel2Name = value;
            }
        }
    }
}
