using System;

namespace Common.Framework.ImportExport
{
    /// <summary>
    /// Marks a property as target for objects imported from a file
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = false)]
    public class ImportFromFileAttribute : Attribute
    {
        #region Fields
        private Type mImportableType;
        #endregion

        #region public ImportFromFileAttribute(Type importableType)
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="importableType"></param>
        public ImportFromFileAttribute(Type importableType)
        {
            mImportableType = importableType;
        }
        #endregion

        #region Properties
        #region public Type ImportableType
        /// <summary>
        /// ImportableType
        /// </summary>
        public Type ImportableType
        {
            get
            {
                return mImportableType;
            }
        }
        #endregion
        #endregion
    }
}
