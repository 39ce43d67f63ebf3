/*
 * Builds and caches reflection metadata that maps A2L element keywords to the classes and
 * properties that store them. On its first call, Find wraps each type that TypeHelper.ForEachType
 * yields in an A2LClassInfo. It then matches a request by parent type, element type and optional
 * element name. Each A2LClassInfo records the class's parameterless constructor, a positional slot
 * table indexed by A2LParameter, and a keyword dictionary built from A2LKeyword. Several
 * properties tagged with the same array keyword share one entry in that dictionary.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Reflection;
#endregion

namespace Common.A2L
{
    internal class A2LClassInfo
    {		
		#region Nested Types
        /// <summary>
        /// Binding for one positional parameter or keyword. A scalar entry targets one property,
        /// while an array entry holds one property per value slot of the keyword.
        /// </summary>
        internal class KeyWordInfo
        {
            internal readonly A2LKeywordAttribute Attribute;
            internal readonly PropertyInfo Scalar;
            internal readonly PropertyInfo[] Array;
            internal readonly bool IsLateBinding;
            internal readonly string NullString;

            internal KeyWordInfo(A2LKeywordAttribute attr, PropertyInfo property, bool isLateBinding, string nullString)
            {
                this.Attribute = attr;
                // Positional parameters pass a null attribute, so they are always scalar. Array
                // entries force IsLateBinding to false and keep no null string.
                if (attr == null || attr.ArraySize == 0)
                {
                    this.Scalar = property;
                    this.IsLateBinding = isLateBinding;
                    this.NullString = nullString;
                }
                else
                {
                    this.Array = new PropertyInfo[attr.ArraySize];
                    this.Array[attr.ArrayIndex] = property;
                    this.IsLateBinding = false;
                }
            }
            /// <summary>
            /// Fills another slot of an existing array entry. Example: for ASAP2_VERSION with
            /// ArraySize 2, the first property seen creates Array[2] and takes its own ArrayIndex
            /// slot, and the second property then lands in the other slot. The array is sized by
            /// the first attribute seen. Scalar duplicates (ArraySize 0) are ignored, so the first
            /// property registered wins.
            /// </summary>
            public void SetProperty(A2LKeywordAttribute attr, PropertyInfo property)
            {
                if (attr.ArraySize == 0) { return; }
                this.Array[attr.ArrayIndex] = property; 
            }
        }

        #endregion

        #region Fields
        #region Static
        static List<A2LClassInfo> mA2LClassInfos = null;

        /// <summary>
        /// Returns the first cached entry, in list order, whose parent type is null or equals
        /// parentType and whose element type equals elementType, ignoring case. With no
        /// elementName, a candidate that needs a name stops the search and returns null with
        /// bNeedElementName true, so the caller can retry with a name. With a name, a candidate is
        /// taken only when its ElementName matches, ignoring case; a candidate without an
        /// ElementName never matches.
        /// </summary>
        public static A2LClassInfo Find(Type parentType, string elementType, string elementName, out bool bNeedElementName)
        {
            if (mA2LClassInfos == null)
            {
                mA2LClassInfos = new List<A2LClassInfo>();
                foreach (TypeHelper.Pair<A2LAttribute> pair in TypeHelper.ForEachType<A2LAttribute>(false))
                {
                    A2LClassInfo a2lClassType = new A2LClassInfo(pair.Attribute, pair.Type);
                    mA2LClassInfos.Add(a2lClassType);
                }
            }

            foreach (A2LClassInfo info in mA2LClassInfos)
            {
                if (info.mA2LAttribute.A2LParentType == null ||
                    info.mA2LAttribute.A2LParentType == parentType)
                {
                    if (0 == string.Compare(info.mA2LAttribute.ElementType, elementType, true))
                    {
                        if (elementName == null)
                        {
                            if (info.mA2LAttribute.ElementName != null)
                            {
                                bNeedElementName = true;
                                return null;
                            }
                            else
                            {
                                bNeedElementName = false;
                                return info;
                            }
                        }
                        else if (0 == string.Compare(info.mA2LAttribute.ElementName, elementName, true))
                        {
                            bNeedElementName = true;
                            return info;
                        }
                    }
                }
            }
            bNeedElementName = false;
            return null;
        }
        #endregion

        internal A2LAttribute mA2LAttribute;
        internal ConstructorInfo mConstructor;
        internal KeyWordInfo[] mParameters;
        internal Dictionary<string, KeyWordInfo> mKeywords;
        #endregion

        #region Constructors
        public A2LClassInfo(A2LAttribute a2LAttribute, Type classType)
        {
            this.mA2LAttribute = a2LAttribute;
            mConstructor = classType.GetConstructor(Type.EmptyTypes);
            // With ArgumentCount 0 the table stays null, so a class with A2LParameter properties
            // must declare a count above its highest index.
            if (mA2LAttribute.ArgumentCount > 0)
            {
                mParameters = new KeyWordInfo[mA2LAttribute.ArgumentCount];
            }
            
            foreach (PropertyInfo property in classType.GetProperties())
            {
                A2LParameterAttribute[] parameterAttributes = (A2LParameterAttribute[])property.GetCustomAttributes(typeof(A2LParameterAttribute), false);
                if (parameterAttributes.Length > 0)
                {
                    // Only the first attribute of each kind on a property is used.
                    A2LParameterAttribute paramAttr = parameterAttributes[0];
                    mParameters[paramAttr.ParameterIndex] = new KeyWordInfo(null, property, paramAttr.IsLateBinding, paramAttr.NullString);
                }                

                A2LKeywordAttribute[] keywordAttributes = (A2LKeywordAttribute[])property.GetCustomAttributes(typeof(A2LKeywordAttribute), false);
                if (keywordAttributes.Length > 0)
                {
                    A2LKeywordAttribute keywordAttr = keywordAttributes[0];
                    if (mKeywords == null)
                    {
                        mKeywords = new Dictionary<string, KeyWordInfo>();
                    }
                    // Keywords that name an element are keyed as keyword, tab, element name, which
                    // keeps them apart from the bare keyword.
                    if (string.IsNullOrEmpty(keywordAttr.ElementName))
                    {
                        AddKeyword(keywordAttr, keywordAttr.KeyWord, property);
                    }
                    else
                    {
                        AddKeyword(keywordAttr, string.Format("{0}\t{1}",keywordAttr.KeyWord, keywordAttr.ElementName), property);
                    }                    

                    // Every name of the given enum is also mapped to this property, so any of
                    // those words selects it.
                    if (keywordAttr.KeywordsEnum != null)
                    {
                        foreach (string name in Enum.GetNames(keywordAttr.KeywordsEnum))
                        {
                            AddKeyword(keywordAttr, name, property);
                        }
                    }
                }
            }
        }

        private void AddKeyword(A2LKeywordAttribute keywordAttr, string keyWord, PropertyInfo property)
        {                        
            // Empty keys are skipped. An existing key gets an extra array slot filled instead of a
            // second entry, which Dictionary.Add would reject.
            if (string.IsNullOrEmpty(keyWord))
            {
                return;
            }
            KeyWordInfo kwInfo;
            if (mKeywords.TryGetValue(keyWord, out kwInfo))
            {
                kwInfo.SetProperty(keywordAttr, property);
                return;
            }
            mKeywords.Add(keyWord, new KeyWordInfo(keywordAttr, property, keywordAttr.IsLateBinding, keywordAttr.NullString));
        }

        #endregion

    }
}
