/*
 * Wraps an object being exported or imported so it can be serialised as a single XML root. The
 * wrapper keeps the child together with the name of the child's runtime type. Its IXmlSerializable
 * members hand reading and writing to AppXmlReader and AppXmlWriter. Exporter builds a wrapper
 * around the object to save, and Importer reads ExportImportChild back out of a deserialised
 * wrapper.
 */
using System;

namespace Common.Framework.ImportExport
{
    /// <summary>
    /// This class wraps an importable or exportable object for serialisation
    /// </summary>
    [Serializable]
    public class ExportImportWrapper : System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// No schema is provided; returning null is the usual answer for IXmlSerializable
        /// implementations.
        /// </summary>
        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            return null;
        }

        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            Common.Framework.Serialisation.AppXmlReader.ReadXml(reader, this);
        }

        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            Common.Framework.Serialisation.AppXmlWriter.WriteXml(writer, this);
        }

        private object mExportImportChild;
        private string mChildTypeName;

        #region public ExportImportWrapper()
        /// <summary>
        /// Constructor
        /// </summary>
        public ExportImportWrapper()
        {
            // The parameterless constructor leaves child and type name unset, so a wrapper can
            // exist before reading fills it.
            ExportImportChild = null;
        }
        #endregion

        #region public ExportImportWrapper(object exportImportChild)
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="exportImportChild"></param>
        public ExportImportWrapper(object exportImportChild)
        {
            ExportImportChild = exportImportChild;
            // Records the child's full type name, for example System.String for a string. A null
            // child throws NullReferenceException here.
            ChildTypeName = exportImportChild.GetType().ToString();
        }
        #endregion

        #region public object ExportImportChild
        /// <summary>
        /// ExportImportChild
        /// </summary>
        public object ExportImportChild
        {
            get
            {
                return mExportImportChild;
            }
            set
            {
                mExportImportChild = value;
            }
        }
        #endregion

        #region public string ChildTypeName
        /// <summary>
        /// ChildType
        /// </summary>
        public string ChildTypeName
        {
            get
            {
                return mChildTypeName;
            }
            set
            {
                if (mChildTypeName != value)
                {
                    mChildTypeName = value;
                }
            }
        }
        #endregion
    }
}
