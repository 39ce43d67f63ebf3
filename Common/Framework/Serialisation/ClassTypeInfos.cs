/*
 * Builds and caches, per type, the reflection data the XML reader uses to map attribute and
 * element names onto properties. ClassTypeInfos.GetTypeInfo hands out one ClassTypeInfo per type,
 * created on first request under a lock. Each ClassTypeInfo scans its type's readable properties
 * once and wraps each in a ClassPropertyInfo holding the converter, default value and
 * reference-key handling. ClassTypeInfo also finds optional SetParent and XmlDynamicIgnore methods
 * on the type and calls them on request.
 */
namespace Common.Framework.Serialisation
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml.Serialization;
    using System.ComponentModel;


    static class ClassTypeInfos
    {
        #region Fields

        /// <summary>
        /// Shared by all threads; every access goes through the lock in GetTypeInfo.
        /// </summary>
        static Dictionary<Type, ClassTypeInfo> m_ClassTypeInfos = new Dictionary<Type, ClassTypeInfo>();

        #endregion

        #region Methods

        public static ClassTypeInfo GetTypeInfo(Type type)
        {
            ClassTypeInfo classTypeInfo;

            lock (m_ClassTypeInfos)
            {
                // The first request for a type builds its info inside the lock; if the constructor
                // throws, for example on a duplicate XML name, nothing is cached and the next call
                // tries again.
                if (!m_ClassTypeInfos.TryGetValue(type, out classTypeInfo))
                {
                    classTypeInfo = new ClassTypeInfo(type);
                    m_ClassTypeInfos.Add(type, classTypeInfo);
                }
            }

            return classTypeInfo;
        }

        #endregion
    }

    /// <summary>
    /// Per-property data: how to convert its text, its default value and, for properties marked
    /// with XmlReferenceAttribute, how to make and resolve reference keys.
    /// </summary>
    class ClassPropertyInfo
    {
        #region Fields

        public readonly PropertyInfo   PropertyInfo;
        /// <summary>
        /// Null when no converter beyond the base TypeConverter or a CollectionConverter is found.
        /// </summary>
        public readonly TypeConverter  Converter;

        /// <summary>
        /// The XML name from the first mapping found for the property, and whether that mapping is
        /// an attribute; both are set by ClassTypeInfo.
        /// </summary>
        internal string WriteKey;
        internal bool   WriteAttribute;

        DefaultValueAttribute   mDefaultValueAttribute;
        XmlReferenceAttribute   mXmlReferenceAttribute;

        MethodInfo mGetReferenceKey;
        MethodInfo mResolveReferenceKey;

        #endregion

        #region Constructors

        internal ClassPropertyInfo(PropertyInfo propertyInfo)
        {
            PropertyInfo = propertyInfo;

            if (propertyInfo.IsDefined(typeof(XmlReferenceAttribute), true))
            {
                mXmlReferenceAttribute = (XmlReferenceAttribute)propertyInfo.GetCustomAttributes(typeof(XmlReferenceAttribute), true)[0];

                // Static GetReferenceKey(object, object) and ResolveReferenceKey(object, string[])
                // on the property's type, public or not, take precedence over the attribute's
                // methods; either may be null.
                mGetReferenceKey       = propertyInfo.PropertyType.GetMethod("GetReferenceKey",     BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(object), typeof(object)  }, null);
                mResolveReferenceKey   = propertyInfo.PropertyType.GetMethod("ResolveReferenceKey", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(object), typeof(string[]) }, null);
            }
            else
            {
                mXmlReferenceAttribute = null;

                mGetReferenceKey       = null;
                mResolveReferenceKey   = null;
            }

            // The converter is first looked up ignoring custom type descriptors; only if that
            // yields the base TypeConverter is the lookup repeated with them, and a result that is
            // still the base or a CollectionConverter counts as none.
            Converter = TypeDescriptor.GetConverter(propertyInfo.PropertyType, true);

            if (Converter.GetType() == typeof(TypeConverter))
            {
                Converter = TypeDescriptor.GetConverter(propertyInfo.PropertyType);

                if (Converter.GetType() == typeof(TypeConverter) ||
                    Converter.GetType() == typeof(CollectionConverter))
                {
                    Converter = null;
                }
            }

            if (propertyInfo.IsDefined(typeof(DefaultValueAttribute), true))
            {
                mDefaultValueAttribute = (DefaultValueAttribute)propertyInfo.GetCustomAttributes(typeof(DefaultValueAttribute), true)[0];
            }
            else
            {
                mDefaultValueAttribute = null;
            }
        }

        #endregion

        #region Properties

        public bool IsReference
        {
            get { return mXmlReferenceAttribute != null; }
        }

        /// <summary>
        /// Value of the property's DefaultValueAttribute, or null when it has none.
        /// </summary>
        public object DefaultValue
        {
            get
            {
                if (mDefaultValueAttribute == null)
                    return null;

                return mDefaultValueAttribute.Value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Conversions use the fixed en-US culture so the text does not depend on the machine: a
        /// double 1.5 is written and read as "1.5" even where the current culture would use "1,5".
        /// </summary>
        public string ConvertToString(object value)
        {
            return Converter.ConvertToString(null, mEnglishCulture, value);
        }

        public object ConvertFromString(string value)
        {
            return Converter.ConvertFromString(null, mEnglishCulture, value);
        }

      
        /// <summary>
        /// Requires IsReference: without a static method on the property type this calls through
        /// mXmlReferenceAttribute, which is null for other properties.
        /// </summary>
        public string GetReferenceKey(object parent, object o)
        {
            if (mGetReferenceKey != null)
            {
                return mGetReferenceKey.Invoke(null, new object[] { parent, o }) as string;
            }

            return mXmlReferenceAttribute.GetReferenceKey(parent, o);
        }

        /// <summary>
        /// Receives all key parts including the first, with the same lookup order as
        /// GetReferenceKey.
        /// </summary>
        public object ResolveReferenceKey(object parent, string[] refKey)
        {
            if (mResolveReferenceKey != null)
            {
                return mResolveReferenceKey.Invoke(null, new object[] { parent, refKey });
            }

            return mXmlReferenceAttribute.ResolveReferenceKey(parent, refKey);
        }

        #endregion        

        #region Statics

        /// <summary>
        /// GetCultureInfo returns a cached read-only culture, so one instance serves every
        /// conversion.
        /// </summary>
        static System.Globalization.CultureInfo mEnglishCulture = System.Globalization.CultureInfo.GetCultureInfo("en-us");

        #endregion
    }

    class ClassTypeInfo
    {
        #region Constructors

        internal ClassTypeInfo(Type classType)
        {
            mType = classType;

            // Optional instance methods SetParent(object) and XmlDynamicIgnore(PropertyInfo),
            // public or not; null when the type lacks them.
            mSetParent     = mType.GetMethod("SetParent",         BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(object         ) }, null);
            mDynamicIgnore = mType.GetMethod("XmlDynamicIgnore",  BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { typeof(PropertyInfo  ) }, null);

            foreach (PropertyInfo propertyInfo in mType.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                // Properties with XmlIgnore declared directly on them, without a getter, or hidden
                // by a same-named property of a subclass are left out.
                if (propertyInfo.IsDefined(typeof(XmlIgnoreAttribute), false) ||propertyInfo.CanRead == false || IsHiddenProperty(mType, propertyInfo))
                    continue;

                ClassPropertyInfo classPropertyInfo = new ClassPropertyInfo(propertyInfo);
                {
                    // Stays true until the first XmlAttribute or XmlElement mapping, which sets
                    // WriteKey; later mappings only add more names that can be read.
                    bool isDefault = true;

                    foreach (Attribute propertyAttribute in propertyInfo.GetCustomAttributes(true))
                    {
                        XmlAttributeAttribute xmlAttributeAttribute = propertyAttribute as XmlAttributeAttribute;
                        XmlElementAttribute   xmlElementAttribute   = propertyAttribute as XmlElementAttribute;

                        if (xmlAttributeAttribute != null)
                        {
                            string attributeName = string.IsNullOrEmpty(xmlAttributeAttribute.AttributeName) ? propertyInfo.Name : xmlAttributeAttribute.AttributeName;

                            if (isDefault)
                            {
                                classPropertyInfo.WriteKey       = attributeName;
                                classPropertyInfo.WriteAttribute = true;
                                isDefault                        = false;
                            }

                            // One property may be listed under several names, but Dictionary.Add
                            // throws if two properties claim the same attribute name, which aborts
                            // building the type info.
                            mAttributes.Add(attributeName, classPropertyInfo);
                        }
                        else if (xmlElementAttribute != null)
                        {
                            string elementName = string.IsNullOrEmpty(xmlElementAttribute.ElementName) ? propertyInfo.Name : xmlElementAttribute.ElementName;

                            if (isDefault)
                            {
                                classPropertyInfo.WriteKey = elementName;
                                isDefault                  = false;
                            }

                            mElements.Add(elementName, classPropertyInfo);
                        }
                    }

                    // Without any mapping attribute the property is read as an element named after
                    // it; an unmarked Size property matches a Size element.
                    if (isDefault)
                    {
                        classPropertyInfo.WriteKey = propertyInfo.Name;

                        mElements.Add(propertyInfo.Name, classPropertyInfo);
                    }
                }
            }
        }

        #endregion

        #region Fields

        Type                 mType;

        MethodInfo           mSetParent;
        MethodInfo           mDynamicIgnore;

        Dictionary<string, ClassPropertyInfo> mAttributes = new Dictionary<string, ClassPropertyInfo>();
        Dictionary<string, ClassPropertyInfo> mElements   = new Dictionary<string, ClassPropertyInfo>();

        #endregion

        #region Methods

        internal void SetParent(object o, object parent)
        {
            if (mSetParent != null)
            {
                // Does nothing for types without a SetParent method.
                mSetParent.Invoke(o, new object[] { parent });
            }
        }

        static bool DefaultDynamicIgnore(PropertyInfo propertyInfo)
        {
            return false;
        }

        /// <summary>
        /// When GetProperties lists a property together with a same-named one declared in a
        /// subclass, the base one is skipped so only one entry goes into the name maps; if the
        /// subclass one has XmlIgnore, the base one is kept.
        /// </summary>
        static bool IsHiddenProperty(Type type, PropertyInfo propertyInfo)
        {
            foreach (PropertyInfo other in type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (other.Name == propertyInfo.Name && other.DeclaringType != propertyInfo.DeclaringType && other.DeclaringType.IsSubclassOf(propertyInfo.DeclaringType) && !other.IsDefined(typeof(XmlIgnoreAttribute), false))
                    return true;
            }

            return false;
        }

        internal delegate bool XmlDynamicIgnoreDelegate(PropertyInfo properyInfo);

        /// <summary>
        /// Binds the type's XmlDynamicIgnore method to the given instance; types without it get
        /// DefaultDynamicIgnore, which ignores nothing.
        /// </summary>
        internal XmlDynamicIgnoreDelegate DynamicIgnore(object o)
        {
            if (mDynamicIgnore != null)
            {
                return (XmlDynamicIgnoreDelegate)Delegate.CreateDelegate(typeof(XmlDynamicIgnoreDelegate), o, mDynamicIgnore);
            }

            return new XmlDynamicIgnoreDelegate(DefaultDynamicIgnore);
        }

        /// <summary>
        /// Keyed by XML name with the default ordinal comparison, so lookups are case-sensitive.
        /// </summary>
        internal Dictionary<string, ClassPropertyInfo> Attributes
        {
            get { return mAttributes;  }
        }

        internal Dictionary<string, ClassPropertyInfo> Elements
        {
            get { return mElements;  }
        }

        #endregion
    }
}
