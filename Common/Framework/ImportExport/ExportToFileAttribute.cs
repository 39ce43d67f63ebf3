/*
 * Attribute placed on a class to describe one way of exporting it to a file. It records the type
 * involved, a description passed through localisation, a file mask and, optionally, the name of
 * the property to export. Several attributes can be stacked on one class, and derived classes
 * inherit them. ImportExportHelper uses IsPropertyExporter to tell whole-object exporters from
 * property exporters, and Get returns the first attribute declared directly on a type.
 */
using System;

namespace Common.Framework.ImportExport
{
    /// <summary>
    /// Marks a class as exportable to a file
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ExportToFileAttribute : Attribute
    {
        #region Fields
        /// <summary>
        /// The stored value goes through LocalizedStore.GetString each time Description is read.
        /// </summary>
        private string mDescription;
        private string mFileMask;
        /// <summary>
        /// This field stays null when the three-argument constructor is used, which makes
        /// IsPropertyExporter false.
        /// </summary>
        private string mPropertyName;
        private Type mExportType;
        #endregion

        #region public ExportToFileAttribute(Type exportType, string description, string fileMask)
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="exportType"></param>
        /// <param name="description"></param>
        /// <param name="fileMask"></param>
        public ExportToFileAttribute(Type exportType, string description, string fileMask)
        {
            mDescription = description;
            mFileMask = fileMask;
            mExportType = exportType;
        }
        #endregion

        #region public ExportToFileAttribute(Type exportType, string description, string fileMask, string propertyName)
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="exportType"></param>
        /// <param name="description"></param>
        /// <param name="fileMask"></param>
        /// <param name="propertyName"></param>
        public ExportToFileAttribute(Type exportType, string description, string fileMask, string propertyName)
        {
            mDescription = description;
            mFileMask = fileMask;
            mPropertyName = propertyName;
            mExportType = exportType;
        }
        #endregion

        #region Properties
        #region public Type ExportType
        /// <summary>
        /// ExportType
        /// </summary>
        public Type ExportType
        {
            get
            {
                return mExportType;
            }
        }
        #endregion

         #region Description
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                // The description is looked up on every read rather than once at construction.
                return Common.Framework.Localisation.LocalizedStore.GetString(mDescription);
            }
        }
        #endregion

        #region FileMask
        /// <summary>
        /// FileMask
        /// </summary>
        public string FileMask
        {
            get
            {
                return mFileMask;
            }
        }

        #region FileExtension
        /// <summary>
        /// FileExtension
        /// </summary>
        public string FileExtension
        {
            get
            {
                // Path.GetExtension keeps the part from the last dot, so a mask of *.xml gives
                // .xml.
                return System.IO.Path.GetExtension(mFileMask);
            }
        }
        #endregion
        #endregion

        #region PropertyName
        /// <summary>
        /// PropertyName
        /// </summary>
        public string ExportablePropertyName
        {
            get
            {
                return mPropertyName;
            }
        }

        #region IsPropertyExporter
        /// <summary>
        /// IsPropertyExporter
        /// </summary>
        public bool IsPropertyExporter
        {
            get
			{
                // Both a null and an empty name count as no property, so such an attribute exports
                // the whole object.
                return ! string.IsNullOrEmpty(mPropertyName);
            }
        }
        #endregion
        #endregion

        #endregion

        #region public static ExportToFileAttribute Get(Type classType)
        /// <summary>
        /// Returns the first directly decorated attribute
        /// </summary>
        /// <param name="classType"></param>
        /// <returns></returns>
        public static ExportToFileAttribute Get(Type classType)
        {
            // With inherit set to false, attributes that come only from base classes are not found
            // here. ImportExportHelper.CanExport goes through Attribute.GetCustomAttributes, which
            // does include them.
            ExportToFileAttribute[] exporterAttribute = classType.GetCustomAttributes(typeof(ExportToFileAttribute), false) as ExportToFileAttribute[];
            if (exporterAttribute != null && exporterAttribute.Length > 0)
            {
                // When there are several attributes, the first element of the reflection result is
                // returned, whether it is a property exporter or not.
                return exporterAttribute[0];
            }
            return null;
        }
        #endregion
    }
}
