/*
 * Binds one double property of an object by name through reflection and exposes it as text.
 * Reading the text formats the current value with the IFormatter, and writing it parses with the
 * same formatter and stores the result back. Replacing Formatter changes both directions at once.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace MAT.Data
{
    public sealed class FormattedValue : System.ComponentModel.Component
    {
        private Common.IFormatter mFormatter;
        private object mObject;
        private PropertyInfo mPropertyInfo;

        public FormattedValue(Common.IFormatter formatter, object o, string PropertyName)
            : base()
        {
            mFormatter = formatter;
            mObject = o;
            // The named property must exist and have type double; otherwise the lookup yields
            // null.
            mPropertyInfo = mObject.GetType().GetProperty(PropertyName, typeof(double));
        }

        /// <summary>
        /// The IFormatter where this value is formatted to and from a string
        /// </summary>
        [Common.RuntimeProperty]
        public Common.IFormatter Formatter
        {
            get { return mFormatter; }
            set { mFormatter = value; }
        }

        /// <summary>
        /// The double Value formatted as text
        /// </summary>
        [Common.RuntimeProperty]
        public string Text
        {
            get
            {
                if (mPropertyInfo.CanRead)
                {
                    // The boxed value is unboxed straight to double, which matches the property
                    // type required at construction.
                    double value = (double)mPropertyInfo.GetValue(mObject, null);
                    return mFormatter.ToString(value);
                }
                else
                {
                    return String.Empty;
                }
            }
            set 
            {
                // On a read-only property the assignment is ignored; parsing behaviour is up to
                // the formatter's FromString.
                if (mPropertyInfo.CanWrite)
                {
                    double doubleValue = mFormatter.FromString(value);
                    mPropertyInfo.SetValue(mObject, doubleValue, null);
                }
            }
        }
    }
}
