using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Common.Framework.Serialisation
{
    /// <summary>
    /// Xml writer that serialises objects through the XmlSerializer
    /// and keeps the current writer in a thread static field.
    /// </summary>
    public class AppXmlWriter : XmlTextWriter
    {
        /// <summary>
        /// The current AppXmlWriter while serialising.
        /// This is thread static, so each thread has its own current writer.
        /// </summary>
        [ThreadStatic]
        private static AppXmlWriter mCurrentWriter;

        /// <summary>
        /// The current AppXmlWriter
        /// </summary>
        public static AppXmlWriter CurrentWriter
        {
            get
            {
                return mCurrentWriter;
            }
        }

        /// <summary>
        /// The current Stream
        /// </summary>
        public static Stream CurrentStream
        {
            get
            {
                if (mCurrentWriter == null)
                    return null;
                return mCurrentWriter.BaseStream;
            }
        }

        /// <summary>
        /// ObjectMapping allows a serialised Xml file to take advantage of object reference
        /// mechanisms.
        /// When this is on, the current instance of AppXmlWriter writes an Id for each
        /// of the objects that has been serialised, so that references can be written as RefId's.
        /// </summary>
        public bool ObjectMapping;

        /// <summary>
        /// ObjectsMap is constructed when serialising. ObjectsMap has a key of the actual
        /// object itself, where the dictionary's Value is the Id that was written for it.
        /// </summary>
        private Dictionary<object, string> mObjectsMap = new Dictionary<object, string>();

        /// <summary>
        /// This is the incremental Id number, used to set the Id and RefId fields
        /// when serialising XML with ObjectMapping set to true.
        /// </summary>
        private UInt32 mNextObjectId = 0x0001; // 0x0000 is null.

        /// <summary>
        /// We record the serializer so that our callbacks can
        /// use it for IXMLSerializable items...
        /// </summary>
        private XmlSerializer mSerializer;

        /// <summary>
        /// Serializers built so far, keyed by the item type and the known types.
        /// </summary>
        private static readonly Dictionary<string, XmlSerializer> mSerializerCache = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// The serializer for the type and the known types, built once; the reader takes its
        /// serializers here too.
        /// </summary>
        internal static XmlSerializer GetSerializer(Type type, List<Type> knownTypes)
        {
            string cacheKey = type.AssemblyQualifiedName + "|" +
                string.Join("|", knownTypes.Select(t => t.AssemblyQualifiedName).ToArray());
            lock (mSerializerCache)
            {
                XmlSerializer serializer;
                if (!mSerializerCache.TryGetValue(cacheKey, out serializer))
                {
                    serializer = new XmlSerializer(type, knownTypes.ToArray());
                    mSerializerCache.Add(cacheKey, serializer);
                }
                return serializer;
            }
        }

        /// <summary>
        /// The actual Serialisation method...
        /// </summary>
        /// <param name="item"></param>
        public void Serialize(object item)
        {
            // first get all the well known types...
            List<Type> knownTypes = new List<Type>();
            foreach (TypeHelper.Pair<XmlTypeAttribute> iterType in TypeHelper.ForEachType<XmlTypeAttribute>(false))
            {
                knownTypes.Add(iterType.Type);
            }

            // and serialise...
            try
            {
                mCurrentWriter = this;

                // create the serializer...
                mSerializer = GetSerializer(item.GetType(), knownTypes);

                mSerializer.Serialize(this, item);
            }
            finally
            {
                // close the writers...
                this.Close();
                if (this.BaseStream != null)
                    this.BaseStream.Close();

                // clear the current objects...
                mObjectsMap.Clear();
                mCurrentWriter = null;
            }
        }

        /// <summary>
        /// Constructs a new AppXmlWriter with an underlying Stream to use
        /// </summary>
        /// <param name="output">the stream to write to</param>
        public AppXmlWriter( Stream output )
            : base( output, null )
        {
            Formatting = System.Xml.Formatting.Indented;
            ObjectMapping = true;
        }

        /// <summary>
        /// Writes the given object through the given writer, which must be an AppXmlWriter
        /// </summary>
        /// <param name="theWriter"></param>
        /// <param name="serializeObject"></param>
        public static void WriteXml(XmlWriter theWriter, object serializeObject)
        {
            ((AppXmlWriter)theWriter).WriteXml(serializeObject);
        }

        /// <summary>
        /// Writes the attributes and elements of the given object
        /// </summary>
        /// <param name="serializeObject"></param>
        public void WriteXml(object serializeObject)
        {
            ClassTypeInfo typeInfo = ClassTypeInfos.GetTypeInfo(serializeObject.GetType());

			ClassTypeInfo.XmlDynamicIgnoreDelegate ignore = typeInfo.DynamicIgnore(serializeObject);

            // ID and ID_Ref will be invented when ObjectMapping is set to true...
            if (ObjectMapping)
            {
                // adding the object's Id here is important
                // because the owner object could be sizable compared to the sub object
                // and a cross-reference could mean the object details are stored twice
                // in the XML file, by putting the Id first, you avoid this issue...
                string objectId = mNextObjectId.ToString();
                this.WriteAttributeString("Id", objectId);
                mObjectsMap.Add(serializeObject, objectId);
                mNextObjectId++;
            }

            // write out the attributes using the several calls that have been registered
            // through reflection internally in the TypeInfos - which are safer then attempting
            // to detect using a PropertyInfo's attributes as we have a cache for properties
            // that are null on construction on the owner object...
            foreach (var item in typeInfo.Attributes)
            {
                ClassPropertyInfo setter = item.Value;
                if (!setter.WriteAttribute ||
                    item.Key != setter.WriteKey)
                {
                    continue;
                }
                if (ignore(setter.PropertyInfo))
                {
                    continue;
                }
                PropertyInfo info = setter.PropertyInfo;
                object value = info.GetValue(serializeObject, null);
                if (value != null)
                {
                    if (!value.Equals( setter.DefaultValue ))
                    {
                        if (setter.IsReference)
                        {
                            WriteReference( serializeObject, setter, item.Key, value );
                        }
                        else
                        {
                            this.WriteAttributeString(item.Key, setter.ConvertToString(value));
                        }
                    }
                }
            }

            // write out the elments using the several calls that have been registered
            // through reflection internally in the TypeInfos - which are safer then attempting
            // to detect using a PropertyInfo's attributes as we have a cache for properties
            // that are null on construction on the owner object...
            foreach (var item in typeInfo.Elements)
            {
                ClassPropertyInfo setter = item.Value;
                if (setter.WriteAttribute ||
                    item.Key != setter.WriteKey)
                {
                    continue;
                }
                if (ignore(setter.PropertyInfo))
                {
                    continue;
                }
                PropertyInfo info = setter.PropertyInfo;
                object value = info.GetValue(serializeObject, null);
                if (value != null)
                {
                    Type theType = info.PropertyType;
                    if (!value.Equals(setter.DefaultValue))  // if this is not the default value
                    {
                        if (!info.CanWrite &&
                            value != null &&
                            typeof(ISmartList).IsAssignableFrom(value.GetType()))
                        {
                            WriteXmlList(serializeObject, item.Key, value as IList, setter);
                        }
                        else
                        {
                            if (typeof(IXmlSerializable).IsAssignableFrom(theType) ||
                                setter.Converter == null)
                            {
                                if (info.CanWrite)
                                {
                                    WriteXmlObject(serializeObject, value, item.Key, setter);
                                    continue;
                                }
                            }
                            if (info.CanWrite)
                            {
                                if (setter.PropertyInfo.PropertyType.IsArray)
                                {
                                    WriteXmlArray(serializeObject, item.Key, value as Array, setter);
                                }
                                else
                                {
                                    this.WriteElementString(item.Key, setter.ConvertToString(value));
                                }
                            }
                        }
                    }                    
                }
            }
        }

        private void WriteXmlList(object parent, string elementName, IList List, ClassPropertyInfo classPropertyInfo)
        {
            bool gotOne = true;
            foreach (var item in List)
            {
                if (gotOne)
                {
                    this.WriteStartElement(elementName);
                    gotOne = false;
                }
                WriteXmlObject(parent, item, null, classPropertyInfo);
            }
            if (!gotOne)
                this.WriteEndElement();
        }

        private void WriteXmlArray(object parent, string elementName, Array array, ClassPropertyInfo classPropertyInfo)
        {
            bool gotOne = true;
            foreach (var item in array)
            {
                if (gotOne)
                {
                    this.WriteStartElement(elementName);
                    gotOne = false;
                }
                WriteXmlObject(parent, item, null, classPropertyInfo);
            }
            if (!gotOne)
                this.WriteEndElement();
        }

        private void WriteXmlObject(object parent, object serializeObject, string elementName, ClassPropertyInfo classPropertyInfo)
        {
            var ignore = ClassTypeInfos.GetTypeInfo(serializeObject.GetType()).DynamicIgnore(serializeObject)(null);
            IXmlSerializable serialiseObject = serializeObject as IXmlSerializable;

            if (!classPropertyInfo.IsReference)
            {
                if (ignore)
                {
                    return;
                }
                if (serialiseObject == null)
                {
                    XmlSerializer serialiser = new XmlSerializer(serializeObject.GetType());
                    serialiser.Serialize(this, serializeObject);
                    return;
                }
            }

            // only use the type attribute if it is not the same name as the element
            // name. This saves space in the file that gets read many times
            if (String.IsNullOrEmpty(elementName) || elementName == serializeObject.GetType().Name)
            {
                this.WriteStartElement(serializeObject.GetType().Name);                
            }
            else
            {
                this.WriteStartElement(elementName);
                this.WriteAttributeString("type", serializeObject.GetType().Name);
            }            

            if (classPropertyInfo.IsReference)
            {
                WriteReference( parent, classPropertyInfo, "RefId", serializeObject );
            }
            else
            {
                (serializeObject as IXmlSerializable).WriteXml(this);
            }

            this.WriteEndElement();
        }

        private void WriteReference(object parent, ClassPropertyInfo classPropertyInfo, string attributeName, object serializeObject)
        {
            string writeValue;
            if (!mObjectsMap.TryGetValue(serializeObject, out writeValue))
                writeValue = string.Empty;

            string referenceId = classPropertyInfo.GetReferenceKey(parent, serializeObject);
            if (referenceId != null)
                writeValue = writeValue + ";" + referenceId;
            this.WriteAttributeString(attributeName, writeValue);
		}
    }
}
