/*
 * Stands in for the missing type converter of DataProvider properties in the property grid: a
 * provider is shown by its Name, and a name is turned back into the provider of that name in the
 * data provider domain (workbook) of the edited object. The standard values are the providers of
 * that domain.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MAT.Document
{
    public class DataProviderConverter : TypeConverter
    {
        /// <summary>
        /// The domain of the edited object; of the first one when several are edited
        /// </summary>
        internal static IDataProviderDomain GetDomain(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null)
                return null;
            object instance = context.Instance;
            if (instance is object[])
            {
                object[] instances = (object[])instance;
                instance = instances.Length > 0 ? instances[0] : null;
            }
            return DataProvider.FindDomain(instance);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            if (name == null)
                return base.ConvertFrom(context, culture, value);
            if (name.Length == 0)
                return null;
            IDataProviderDomain domain = GetDomain(context);
            if (domain != null)
            {
                foreach (DataProvider dataProvider in domain.DataProviders.ToArray())
                {
                    if (dataProvider.Name == name)
                        return dataProvider;
                }
            }
            throw new FormatException(name);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                DataProvider dataProvider = value as DataProvider;
                return dataProvider != null ? dataProvider.Name : string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IDataProviderDomain domain = GetDomain(context);
            return new StandardValuesCollection(domain != null ? domain.DataProviders.ToArray() : new DataProvider[0]);
        }
    }
}
