/*
 * Adds number formatting to a label-bound display element: a format kind plus an optional total
 * length and decimal count. All three are stored in XML as one NumberFormat attribute, either a
 * kind name or a "length.decimals" string. Length and decimals fall back to the bound label's
 * values while unset (-1), and setting either one adjusts the other so the length keeps room for
 * the decimals plus two characters. GetProperties swaps the length and decimals descriptors for
 * cached wrappers, and the NumberFormat setter makes those wrappers read-only for every kind
 * except Decimal.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System;
using Common.A2L;
using Common;
using System.Collections.Generic;
using System.Threading;
using Common.Framework.Document;
using Common.Framework.Localisation;

namespace MAT.Document
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DisplayElementValue))]
    public class DisplayElementValue : DisplayElementLabel
    {
        static string[] DynamicPropertyNames = new string[] { "NumberLength", "NumberDecimals" };
        /// <summary>
        /// Created on the first GetProperties call and null until then, which is why the
        /// NumberFormat setter checks slot 0 before touching either wrapper.
        /// </summary>
        LocalizedObjectAttribute.PropertyDescriptorWrapper[] DynamicProperties = new LocalizedObjectAttribute.PropertyDescriptorWrapper[2];

        protected override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection collection = base.GetProperties(attributes);
            for (int i = 0; i < DynamicPropertyNames.Length; ++i)
            {
                PropertyDescriptor property = collection.Find(DynamicPropertyNames[i], true);
                if (DynamicProperties[i] == null)
                {
                    // Later calls reuse the existing wrapper, so the read-only state set by
                    // NumberFormat survives each property refresh.
                    DynamicProperties[i] = new LocalizedObjectAttribute.PropertyDescriptorWrapper(property);
                    DynamicProperties[i].SetReadOnly(NumberFormat != NumberFormatKind.Decimal);
                }
                else
                {
                    if (DynamicProperties[i].InnerPropertyDescriptor != property)
                        DynamicProperties[i].InnerPropertyDescriptor = property;
                }
                collection.Remove(property);
                collection.Add(DynamicProperties[i]);
            }
            return collection;
        }

        public enum NumberFormatKind
        {
            Decimal,
            Time_sshh,
            Time_mmsshh
        }

        [XmlAttribute("NumberFormat")]
        [DefaultValue("Decimal")]
        public string NumberFormatXml
        {
            get
            {
                // For example, Time_sshh gives "Time_sshh", Decimal with both fields unset gives
                // "Decimal", and length 6 with decimals unset gives "6.".
                if (NumberFormat != NumberFormatKind.Decimal)
                    return string.Format("{0}", NumberFormat);
                if (mNumberLength == -1 && mNumberDecimals == -1)
                    return string.Format("{0}", NumberFormat);
                return string.Format("{0}.{1}", mNumberLength >= 0 ? mNumberLength.ToString() : "", mNumberDecimals >= 0 ? mNumberDecimals.ToString() : "");
            }
            set
            {
                NumberFormatKind kind = NumberFormatKind.Decimal;
                // A value containing a dot is taken as a length/decimals pair with kind Decimal.
                // An unknown name also ends up as Decimal because the parse exception is
                // swallowed.
                if (value.IndexOf('.') == -1)
                {
                    try
                    {
                        kind = (NumberFormatKind)Enum.Parse(typeof(NumberFormatKind), value);
                    }
                    catch
                    {
                    }
                }
                NumberFormat = kind;
                if (kind == NumberFormatKind.Decimal)
                {
                    // Parses straight into the backing fields, so the cross-adjustment in the
                    // property setters does not run. For example, "8.3" gives length 8 and
                    // decimals 3, ".2" gives length -1 and decimals 2, and "Decimal" gives -1 for
                    // both.
                    string[] sides = value.Split('.');
                    if (sides.Length < 2 || string.IsNullOrEmpty(sides[1]) || !int.TryParse(sides[1], out mNumberDecimals))
                        mNumberDecimals = -1;
                    if (sides.Length < 1 || string.IsNullOrEmpty(sides[0]) || !int.TryParse(sides[0], out mNumberLength))
                        mNumberLength = -1;
                }
            }
        }

        NumberFormatKind mNumberFormat = NumberFormatKind.Decimal;
        [DefaultValue(NumberFormatKind.Decimal)]
        [Category("OutputFormat")]
        [RuntimeProperty]
        public NumberFormatKind NumberFormat
        {
            get
            { return mNumberFormat; }
            set
            {
                if (mNumberFormat == value)
                    return;
                using (CreateCommandStackFrame("NumberFormat", mNumberFormat, "TODO:Text"))
                {
                    mNumberFormat = value;
                    if (DynamicProperties[0] != null)
                    {
                        DynamicProperties[0].SetReadOnly(mNumberFormat != NumberFormatKind.Decimal);
                        DynamicProperties[1].SetReadOnly(mNumberFormat != NumberFormatKind.Decimal);
                    }
                    OnPropertyChanged("NumberFormat", mNumberFormat);
                }

            }
        }

        int mNumberLength = -1;
        [Category("OutputFormat")]
        [RuntimeProperty]
        [XmlIgnore]
        public int NumberDecimals
        {
            get
            {
                // An explicit value wins; otherwise the bound label's decimals are used, or 0 when
                // there is no label.
                if (mNumberDecimals >= 0)
                    return mNumberDecimals;
                if (Label == null)
                    return 0;
                return Label.NumberDecimals;
            }
            set
            {
                if (mNumberDecimals == value)
                    return;
                using (CreateCommandStackFrame("NumberDecimals", mNumberDecimals, "TODO:Text"))
                {
                    mNumberDecimals = value;
                    // Compares against the raw field, so an unset length (-1) also triggers this.
                    // For example, setting decimals to 2 posts length 4. The raise is posted to
                    // the synchronization context rather than done inline.
                    if (mNumberLength < mNumberDecimals + 2)
                    {
                        SynchronizationContext.Current.Post(delegate { NumberLength = mNumberDecimals + 2; }, null);
                    }
                    OnPropertyChanged("NumberDecimals", mNumberDecimals);
                }
            }
        }

        int mNumberDecimals = -1;
        [Category("OutputFormat")]
        [RuntimeProperty]
        [XmlIgnore]
        public int NumberLength
        {
            get
            {
                if (mNumberLength >= 0)
                    return mNumberLength;
                if (Label == null)
                    return 0;
                return Label.NumberLength;
            }
            set
            {
                if (mNumberLength == value)
                    return;
                using (CreateCommandStackFrame("NumberLength", mNumberLength, "TODO:Text"))
                {
                    mNumberLength = value;
                    // Shrinks decimals to length minus two, never below zero. Length 5 with
                    // decimals 4 sets decimals to 3, and no further change follows. Length 1 sets
                    // decimals to 0, whose setter then posts length back up to 2.
                    if (mNumberLength < mNumberDecimals + 2)
                    {
                        NumberDecimals = Math.Max(0, mNumberLength - 2);
                    }
                    OnPropertyChanged("NumberLength", mNumberLength);
                }
            }
        }
    }
}
