/*
 * Reads XML into object graphs by combining XmlSerializer with reflection-driven reading for
 * objects that call back into this reader. Deserialize sets the thread-static current reader,
 * pushes the caller's parent and runs an XmlSerializer obtained from AppXmlWriter.GetSerializer.
 * IXmlSerializable objects read inside that call use ReadXml, which maps attributes and child
 * elements onto properties through the cached ClassTypeInfo of the object's type. A stack of
 * parents tracks the object being filled, so each new object is given its enclosing object. An Id
 * map lets reference attributes and RefId values point back to objects already read.
 */
namespace Common.Framework.Serialisation
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;

    using Common.Framework;
    
    public class AppXmlReader : XmlTextReader
    {
        /// <summary>
        /// Underlying stream, kept so CurrentStream can expose it to code running inside
        /// Deserialize.
        /// </summary>
        private Stream mBaseStream;

        /// <summary>
        /// Reader of the Deserialize call running on this thread, or null when none is running.
        /// </summary>
        public static AppXmlReader CurrentReader
        {
            get { return mCurrentReader; }
        }

        public static Stream CurrentStream
        {
            get
            {
                if (mCurrentReader == null)
                    return null;

                return mCurrentReader.mBaseStream;
            }
        }

        /// <summary>
        /// ThreadStatic gives each thread its own slot, so deserializations on different threads do
        /// not see each other's reader.
        /// </summary>
        [ThreadStatic]
        static AppXmlReader mCurrentReader;

        /// <summary>
        /// Objects whose content is being read, innermost on top; the bottom entry is the parent
        /// passed to Deserialize, and Peek in ReadXml supplies the enclosing object.
        /// </summary>
        Stack                              mParents = new Stack();
        /// <summary>
        /// Maps each Id attribute value to its object for the reader's lifetime; entries are added
        /// while reading, so a reference resolves from here only if its target appeared earlier in
        /// the document.
        /// </summary>
        Dictionary<string, object>         mObjectsMap = new Dictionary<string, object>();

        public AppXmlReader(Stream input) :
            base(input)
        {
            mBaseStream             = input;
            // With whitespace not reported, the loops over NodeType == Element step from one child
            // element straight to the next or to the end tag; whitespace nodes would end them
            // early.
            WhitespaceHandling      = WhitespaceHandling.None;
            // With no resolver, external DTDs or entities referenced by the document are not
            // fetched.
            XmlResolver             = null;
        }

        public object Deserialize(Type type, object parent)
        {
            object returnValue = null;

            List<Type> extraTypes = new List<Type>();

            try
            {
                // Every type TypeHelper reports with XmlTypeAttribute is passed to the serializer
                // as an extra known type.
                foreach (TypeHelper.Pair<XmlTypeAttribute> typePair in TypeHelper.ForEachType<XmlTypeAttribute>(false))
                {
                    extraTypes.Add(typePair.Type);
                }

                // Set before deserializing so IXmlSerializable implementations called by the
                // serializer can reach this reader through CurrentReader; the finally resets it
                // even on exception.
                mCurrentReader = this;
                mParents.Push(parent);
                try
                {
                    XmlSerializer xmlSerializer = AppXmlWriter.GetSerializer(type, extraTypes);
                    returnValue = xmlSerializer.Deserialize(this);
                }
                finally
                {
                    mParents.Pop();
                    mCurrentReader = null;
                    extraTypes.Clear();
                }
            }
            finally
            {
                extraTypes.Clear();
                // The reader is closed whatever the outcome, so an instance supports only one
                // Deserialize call.
                this.Close();
            }

            return returnValue;
        }

        /// <summary>
        /// For use with objects that implement the IXmlSerializable interface
        /// </summary>
        /// <param name="theReader">The reader that manages the deserialization process</param>
        /// <param name="deserializeObject">The object that is to be imported (must implement XML serialization)</param>
        public static void ReadXml(XmlReader theReader, object deserializeObject)
        {
            ((AppXmlReader)theReader).ReadXml(deserializeObject);
        }

        /// <summary>
        /// deserializes the object currently being read.  Generally called from within ReadXml implementation
        /// </summary>
        /// <param name="deserializeObject">the object to deserialize</param>
        public void ReadXml(object deserializeObject)
        {
            // The object's parent is set from the top of the stack, then the object is pushed so
            // objects read from its child elements get it as their parent.
            ClassTypeInfo classTypeInfo = ClassTypeInfos.GetTypeInfo(deserializeObject.GetType());
            classTypeInfo.SetParent(deserializeObject, mParents.Peek());
            mParents.Push(deserializeObject);

            if (HasAttributes)
            {
                // Attributes are handled in document order: an Id registers the object (a
                // duplicate Id makes Dictionary.Add throw), while names missing from the type's
                // attribute map or bound to read-only properties are ignored.
                while (MoveToNextAttribute())
                {
                    // the Id attribute
                    if (Name == "Id")
                    {
                        // Add to the objects map
                        mObjectsMap.Add(Value, deserializeObject);
                        continue;
                    }

                    ClassPropertyInfo classPropertyInfo;
                    if (!classTypeInfo.Attributes.TryGetValue(Name, out classPropertyInfo))
                    {
                        // Undefined attribute.
                        continue;
                    }

                    PropertyInfo propertyInfo = classPropertyInfo.PropertyInfo;

                    if (propertyInfo == null)
                        continue;

                    if (propertyInfo.CanWrite == false)
                    {
                        // We cannot write that property...
                        continue;
                    }
                    
                    // A reference attribute holds a key resolved through the Id map or the
                    // property's resolver instead of a converted value.
                    if (classPropertyInfo.IsReference)
                    {
                        object reference = ResolveReference(deserializeObject, classPropertyInfo, Value);

                        propertyInfo.SetValue(deserializeObject, reference, null);
                    }
                    else
                    {
                        SetPropertyValue(deserializeObject, classPropertyInfo, Value);
                    }
                }

                // Returns from the attributes to the element node so IsEmptyElement and
                // ReadStartElement act on the element itself.
                MoveToElement();
            }

            if (IsEmptyElement)
            {
                // <Element />
                ReadStartElement();
            }
            else
            {
                // <Element>...</Element>
                ReadStartElement();
                // Each branch consumes exactly one child element, so the loop advances until the
                // end tag is reached.
                while (NodeType == XmlNodeType.Element)
                {
                    ClassPropertyInfo classPropertyInfo;

                    if (!classTypeInfo.Elements.TryGetValue(Name, out classPropertyInfo))
                    {
                        // Element ignored
                        Skip();
                        continue;
                    }

                    PropertyInfo propertyInfo = classPropertyInfo.PropertyInfo;
                    Type propertyType = propertyInfo.PropertyType;

                    // A read-only list property is filled in place through its getter rather than
                    // replaced.
                    if ((!propertyInfo.CanWrite && typeof(IList).IsAssignableFrom(propertyType)) ||
                        (!propertyInfo.CanWrite && propertyType.IsGenericType && typeof(IList<>).IsAssignableFrom(propertyType.GetGenericTypeDefinition())))
                    {
                        // A read-only property which is a list
                        ReadXmlList(deserializeObject, classPropertyInfo, propertyInfo.GetValue(deserializeObject, null) as IList);
                    }
                    else if (propertyInfo.CanWrite && propertyInfo.PropertyType.IsArray)
                    {
                        // A read /write property which is an array
                        ReadXmlArray(deserializeObject, classPropertyInfo);
                    }
                    else if ((propertyType == typeof(object) && propertyInfo.CanWrite)|| (typeof(IXmlSerializable).IsAssignableFrom(propertyType) && propertyInfo.CanWrite))
                    {
                        // A read /write property which is an interface
                        object o = ReadXmlObject(deserializeObject, classPropertyInfo, GetAttribute("type") ?? Name);
                        // The object read from the element, whose type name came from its type
                        // attribute or else from the element name, replaces the property value,
                        // with null when no type was found.
                        propertyInfo.SetValue(deserializeObject, o, null);
                    }
                    else if (propertyInfo.CanWrite)
                    {
                        // A read/write property
                        SetPropertyValue(deserializeObject, classPropertyInfo, ReadElementContentAsString());
                    }
                    else
                    {
                        // Elements mapped to a read-only property that is not a list are skipped.
                        Skip();
                        continue;
                    }
                }
                ReadEndElement();
            }

            // Pops this object and clears its parent again through SetParent, so the parent link
            // is set only while the object's content is read.
            mParents.Pop();
            classTypeInfo.SetParent(deserializeObject, null);
        }

        /// <summary>
        /// Reads each child element as one item through ReadXmlObject, with the element name as the
        /// type name; items that come back null are left out, and an empty element leaves the list
        /// unchanged.
        /// </summary>
        private void ReadXmlList(object parent, ClassPropertyInfo classPropertyInfo, IList List)
        {
            if (IsEmptyElement)
            {
                // <List />
                ReadStartElement();
                return;
            }

            ReadStartElement();

            while (NodeType == XmlNodeType.Element)
            {
                object o = ReadXmlObject(parent, classPropertyInfo, Name);

                if (o != null)
                {
                    List.Add(o);
                }
            }

            ReadEndElement();
        }

        private void ReadXmlArray(object parent, ClassPropertyInfo classPropertyInfo)
        {
            // Items are gathered first because their count is unknown until the end tag; 32 is
            // only the starting capacity.
            ArrayList arrayList = new ArrayList(32);

            ReadXmlList(parent, classPropertyInfo, arrayList);

            // An exact-length array of the element type is built; three children give a length-3
            // array, and an empty element gives a zero-length array, not null.
            Array arrayValue = Array.CreateInstance(classPropertyInfo.PropertyInfo.PropertyType.GetElementType(), arrayList.Count);

            arrayList.CopyTo(arrayValue);

            classPropertyInfo.PropertyInfo.SetValue(parent, arrayValue, null);
        }

        private object ReadXmlObject(object parent, ClassPropertyInfo classPropertyInfo, string typeName)
        {
            // if its a reference then we get the reference
            if (classPropertyInfo.IsReference)
            {
                // A reference item carries its key in the RefId attribute, and the element's
                // content is skipped.
                object o = ResolveReference(parent, classPropertyInfo, GetAttribute("RefId"));

                Skip();

                return o;
            }

            // Instanciate and read an IXmlSerializable object

            Type type = TypeHelper.GetType(typeName, typeof(IXmlSerializable));

            object itemValue = null;

            if (type != null)
            {
                // Only a public parameterless constructor is used; for a type without one the
                // element is skipped and null is returned.
                ConstructorInfo defaultConstructor = type.GetConstructor(Type.EmptyTypes);

                if (defaultConstructor != null)
                {
                    // The new object reads its own content from this same reader, so it shares the
                    // parent stack and the Id map.
                    itemValue = defaultConstructor.Invoke(null);

                    (itemValue as IXmlSerializable).ReadXml(this);
                }
                else
                {
                    Skip();
                }
            }
            else
            {
                // A name not found as an IXmlSerializable type is looked up again without that
                // restriction and read with a new XmlSerializer; an unknown name skips the element
                // and returns null.
                type = TypeHelper.GetType(typeName);

                if (type != null)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(type);

                    itemValue = xmlSerializer.Deserialize(this);
                }
                else
                {
                    Skip();
                }
            }

            return itemValue;
        }

        private object ResolveReference(object parent, ClassPropertyInfo classPropertyInfo, string refKey)
        {
            object reference;

            // Only the first key part is tried against the Id map; a key such as "a;b" not found
            // there passes both parts to the property's ResolveReferenceKey, while a single
            // unknown key gives null.
            string[] refKeys = refKey.Split(';');

            if (!mObjectsMap.TryGetValue(refKeys[0], out reference))
            {
                if (refKeys.Length >= 2)
                {
                    reference = classPropertyInfo.ResolveReferenceKey(parent, refKeys);
                }
                else
                {
                    reference = null;
                }
            }

            return reference;
        }

        private void SetPropertyValue(object theObject, ClassPropertyInfo classPropertyInfo, string text)
        {
            object o;

            // Non-empty text is converted with the en-US culture; empty text goes to the converter
            // without a culture, and with no converter the DefaultValue attribute value, or null,
            // is stored.
            if (text != String.Empty)
            {
                o = classPropertyInfo.ConvertFromString(text);
            }
            else if (classPropertyInfo.Converter != null)
            {
                o = classPropertyInfo.Converter.ConvertFromString(text);
            }
            else
            {
                o = classPropertyInfo.DefaultValue;
            }

            classPropertyInfo.PropertyInfo.SetValue(theObject, o, null);
        }

        private TypeConverter GetConverter(Type type)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(type, true);

            if (converter.GetType() == typeof(TypeConverter))
            {
                converter = TypeDescriptor.GetConverter(type);
            }
            return converter;
        }
    }
}
