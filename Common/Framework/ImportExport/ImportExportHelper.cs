/*
 * Answers reflection questions for import and export. It finds which classes carry
 * ExportToFileAttribute, which properties carry ImportFromFileAttribute, and which export formats
 * a type and its importable child types offer. Export attributes are collected by walking from a
 * type's import properties to the types those properties accept, then on to those types' own
 * import properties, with a visited set that stops cycles. InsertImportedObject uses the same
 * property search to place an imported object into a parent, either by adding it to a list or by
 * assigning the property.
 */
using System;
using System.Collections.Generic;

namespace Common.Framework.ImportExport
{
    /// <summary>
    /// This class
    /// </summary>
    public static class ImportExportHelper
    {
        #region public static bool CanExport(object item)
        /// <summary>
        /// CanExport
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool CanExport(object item)
        {
            return CanExport(item.GetType());
        }
        #endregion

        #region public static bool CanImport(Type classType)
        /// <summary>
        /// CanImport
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public static bool CanImport(Type classType)
        {
            // All public properties are examined, and the first one carrying
            // ImportFromFileAttribute makes the type importable.
            System.Reflection.PropertyInfo[] properties = classType.GetProperties();
            foreach (System.Reflection.PropertyInfo property in properties)
            {
                if (GetImportAttribute(property) != null)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region public static bool CanImport(object item)
        /// <summary>
        /// CanImport
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool CanImport(object item)
        {
            return CanImport(item.GetType());
        }
        #endregion

        #region public static bool CanExport(Type classType)
        /// <summary>
        /// CanExport
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public static bool CanExport(Type classType)
        {
            // Interfaces and value types are never exportable. An ExportToFileAttribute inherited
            // from a base class counts, because Attribute.GetCustomAttributes searches base
            // classes.
            return classType.IsClass && Attribute.GetCustomAttributes(classType, typeof(ExportToFileAttribute)).Length > 0;
        }
        #endregion

        #region public static ExportToFileAttribute GetExportAttribute(object item)
        /// <summary>
        /// GetExportAttribute
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static ExportToFileAttribute GetExportAttribute(object item)
        {
            return GetExportAttribute(item.GetType());
        }
        #endregion

        #region public static ExportToFileAttribute GetExportAttribute(Type classType)
        /// <summary>
        /// GetExportAttribute
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public static ExportToFileAttribute GetExportAttribute(Type classType)
        {
            // The lookup includes inherited attributes, property exporters among them.
            Attribute[] attribs = Attribute.GetCustomAttributes(classType, typeof(ExportToFileAttribute));
            if (classType.IsClass)
            {
                for (int i = 0; i < attribs.Length; i++)
                {
                    // Property exporters are skipped, so the result is the first attribute that
                    // exports the whole object; a class with only property exporters gives null.
                    if (!((attribs[i] as ExportToFileAttribute).IsPropertyExporter))
                    {
                        return attribs[i] as ExportToFileAttribute;
                    }
                }
            }
            return null;
        }
        #endregion

        #region public static ImportFromFileAttribute GetImportAttribute(System.Reflection.PropertyInfo propertyInfo)
        /// <summary>
        /// GetImportAttribute
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <returns></returns>
        public static ImportFromFileAttribute GetImportAttribute(System.Reflection.PropertyInfo propertyInfo)
        {
            // Attribute.GetCustomAttribute throws AmbiguousMatchException when a property carries
            // more than one ImportFromFileAttribute, which AllowMultiple permits.
            return Attribute.GetCustomAttribute(propertyInfo, typeof(ImportFromFileAttribute)) as ImportFromFileAttribute;
        }
        #endregion

        #region public static IEnumerable<ExportToFileAttribute> EnumExportAttributes(Type itemType, bool recursiv)
        /// <summary>
        /// Enumerates the export attributes of the importable types
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="recursiv"></param>
        /// <returns></returns>
        public static IEnumerable<ExportToFileAttribute> EnumExportAttributes(Type itemType, bool recursiv)
        {
            // Each top-level call starts with a fresh visited set, so nothing is remembered
            // between calls.
            Dictionary<Type, bool> examinedTypes = new Dictionary<Type,bool>();
            return EnumExportAttributes(itemType, recursiv, examinedTypes);
        }

        private static IEnumerable<ExportToFileAttribute> EnumExportAttributes(Type itemType, bool recursiv, Dictionary<Type, bool> examinedTypes)
        {
            // A type already visited yields nothing. This stops endless recursion when types refer
            // to each other, for example when A has a property importing B and B has one importing
            // A.
            if (!examinedTypes.ContainsKey(itemType))
            {
                examinedTypes[itemType] = true;
                // Passing null collects every property marked with ImportFromFileAttribute,
                // whatever type it accepts.
                System.Reflection.PropertyInfo[] importableProperties = GetImportProperties(itemType, null);
                if (importableProperties != null && importableProperties.Length > 0)
                {
                    for (int i = 0; i < importableProperties.Length; i++)
                    {
                        // The walk continues with the type named in the property's attribute, not
                        // with the property's own type.
                        Type importableType = GetImportAttribute(importableProperties[i]).ImportableType;
                        ExportToFileAttribute exportAttribute = GetExportAttribute(importableType);
                        if (exportAttribute != null)
                        {
                            // Each attribute is yielded before descending, giving depth-first
                            // order. A type whose only export attributes are property exporters is
                            // neither yielded nor descended into.
                            yield return exportAttribute;

                            // The shared visited set expands each type at most once, although its
                            // attribute can be yielded again when several properties accept it;
                            // GetExportAttributes drops such repeats.
                            foreach (ExportToFileAttribute attr in EnumExportAttributes(importableType, true, examinedTypes))
                            {
                                if (attr != null)
                                {
                                    yield return attr;
                                }
                                else
                                {
                                    yield break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// GetExportAttributes
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static IEnumerable<ExportToFileAttribute> EnumExportAttributes(Type itemType)
        {
            return EnumExportAttributes(itemType, true);
        }
        #endregion

        #region public static SmartList<ExportToFileAttribute> GetExportAttributes(Type parentType, bool recursiv)
        /// <summary>
        /// GetExportAttributes
        /// </summary>
        /// <param name="parentType"></param>
        /// <param name="recursiv"></param>
        /// <returns></returns>
        public static SmartList<ExportToFileAttribute> GetExportAttributes(Type parentType, bool recursiv)
        {
            // The dictionary serves as a set. Attribute equality compares field values, so two
            // attributes with the same settings count as one.
            Dictionary<ExportToFileAttribute, ExportToFileAttribute> duplicateTest = new Dictionary<ExportToFileAttribute, ExportToFileAttribute>();
            SmartList<ExportToFileAttribute> returnList = new SmartList<ExportToFileAttribute>();
            // The type's own attributes come first, including inherited ones and property
            // exporters.
            ExportToFileAttribute[] attributes = Attribute.GetCustomAttributes(parentType, typeof(ExportToFileAttribute)) as ExportToFileAttribute[];
            if (attributes != null)
            {
                foreach (ExportToFileAttribute attribute in attributes)
                {
                    if (!duplicateTest.ContainsKey(attribute))
                    {
                        returnList.Add(attribute);
                        duplicateTest[attribute] = attribute;
                    }
                }
            }            
            // The formats of importable child types come next. For example, class A with its own
            // attribute and a property importing B, which has an attribute, yields A's entry
            // followed by B's.
            if (recursiv)
            {
                foreach(ExportToFileAttribute exportAttribute in EnumExportAttributes(parentType, recursiv))
                {
                    if (!duplicateTest.ContainsKey(exportAttribute))
                    {
                        returnList.Add(exportAttribute);
                        duplicateTest[exportAttribute] = exportAttribute;
                    }
                }
            }
            return returnList;
        }
        #endregion

        #region internal static System.Reflection.PropertyInfo[] GetImportProperties(object parent, Type importableType)
        /// <summary>
        /// GetImportProperties
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="importableType"></param>
        /// <returns></returns>
        internal static System.Reflection.PropertyInfo[] GetImportProperties(object parent, Type importableType)
        {
            System.Collections.Generic.List<System.Reflection.PropertyInfo> returnList = new List<System.Reflection.PropertyInfo>();
            // This is the same search as the Type overload below, but it runs over the runtime
            // type of parent.
            System.Reflection.PropertyInfo[] properties = parent.GetType().GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                object[] attributes = properties[i].GetCustomAttributes(false);
                foreach (Attribute attribute in attributes)
                {
                    // The test holds only for an attribute whose class is exactly
                    // ImportFromFileAttribute, not for a class derived from it. With a null
                    // importableType, a property is added once per such attribute.
                    if (attribute.GetType().IsAssignableFrom(typeof(ImportFromFileAttribute)))
                    {
                        if (importableType == null)
                        {
                            returnList.Add(properties[i]);
                        }
                        else
                        {
                            ImportFromFileAttribute importAttrib = GetImportAttribute(properties[i]);
                            // A property is kept when the type its attribute accepts is the
                            // requested type or a base or interface of it; for example, a property
                            // accepting object takes any child.
                            if (importAttrib != null && importAttrib.ImportableType != null && importAttrib.ImportableType.IsAssignableFrom(importableType))
                            {
                                returnList.Add(properties[i]);
                            }
                        }
                    }
                }
            }
            // When nothing matches, the result is an empty array, not null.
            return returnList.ToArray();
        }
        #endregion

        #region internal static System.Reflection.PropertyInfo[] GetImportProperties(Type parentType, Type importableType)
        /// <summary>
        /// GetImportProperties
        /// </summary>
        /// <param name="parentType"></param>
        /// <param name="importableType"></param>
        /// <returns></returns>
        internal static System.Reflection.PropertyInfo[] GetImportProperties(Type parentType, Type importableType)
        {
            System.Collections.Generic.List<System.Reflection.PropertyInfo> returnList = new List<System.Reflection.PropertyInfo>();
            System.Reflection.PropertyInfo[] properties = parentType.GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                object[] attributes = properties[i].GetCustomAttributes(false);
                foreach (Attribute attribute in attributes)
                {
                    // Same exact-class test as in the object overload above.
                    if (attribute.GetType().IsAssignableFrom(typeof(ImportFromFileAttribute)))
                    {
                        if (importableType == null)
                        {
                            returnList.Add(properties[i]);
                        }
                        else
                        {
                            ImportFromFileAttribute importAttrib = GetImportAttribute(properties[i]);
                            if (importAttrib != null && importAttrib.ImportableType != null && importAttrib.ImportableType.IsAssignableFrom(importableType))
                            {
                                returnList.Add(properties[i]);
                            }
                        }
                    }
                }
            }
            return returnList.ToArray();
        }
        #endregion

        #region internal static Type GetGenericListType(Type genericType)
        /// <summary>
        /// GetGenericListType
        /// </summary>
        /// <param name="genericType"></param>
        /// <returns></returns>
        internal static Type GetGenericListType(Type genericType)
        {
            // A non-generic type has no element type, so the result is null; for List<Foo> the
            // first type argument, Foo, is returned.
            if(!genericType.IsGenericType)
            {
                return null;
            }
            return genericType.GetGenericArguments()[0];
        }
        #endregion

        #region internal static System.Reflection.PropertyInfo GetImportProperty(object parent, Type importType)
        /// <summary>
        /// GetImportProperty
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="importType"></param>
        /// <returns></returns>
        internal static System.Reflection.PropertyInfo GetImportProperty(object parent, Type importType)
        {
            System.Reflection.PropertyInfo[] properties = GetImportProperties(parent, importType);
            if(properties.Length > 0)
            {
                // When several properties accept the child's type, the first in reflection order
                // wins.
                return properties[0];
            }
            return null;
        }
        #endregion

        #region internal static bool InsertImportedObject(object parent, object child)
        /// <summary>
        /// InsertImportedObject
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="child"></param>
        internal static bool InsertImportedObject(object parent, object child)
        {
            // A null parent or child means nothing can be inserted.
            if(parent == null || child == null)
            {
                return false;
            }
            System.Reflection.PropertyInfo property = GetImportProperty(parent, child.GetType());
            if (property == null)
            {
                return false;
            }
			// A generic property is treated as a collection. When its current value is an IList,
			// the child is appended, for example into a List<Item> property.
			if (property.PropertyType.IsGenericType)
			{
				System.Collections.IList list = property.GetValue(parent, null) as System.Collections.IList;
				if (list != null)
				{
					list.Add(child);
				}
				else if (property.PropertyType.IsInstanceOfType(child) && property.CanWrite)
				{
					// Otherwise, a generic property whose value is null or not a list is assigned
					// directly, but only if it accepts the child and has a setter.
					property.SetValue(parent, child, null);
				}
				else
				{
					return false;
				}
			}
			else
			{
				// A non-generic property is assigned with no CanWrite or type check, so SetValue
				// throws ArgumentException when there is no setter or the value does not fit.
				property.SetValue(parent, child, null);
			}
			return true;
        }
        #endregion
    }
}
