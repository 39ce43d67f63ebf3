/*
 * Reads an object back from XML that Exporter wrote, from either a stream or a file. The content
 * is deserialised as an ExportImportWrapper through AppXmlReader, and the wrapped child is
 * returned. The sender is passed on to the reader's Deserialize. InsertImportedObject places a
 * loaded object into a parent through ImportExportHelper.
 */
namespace Common.Framework.ImportExport
{
    /// <summary>
    /// This class
    /// </summary>
    public static class Importer
    {
        #region public static object FromStream(Stream stream)
        /// <summary>
        /// Importiert ein Objekt aus einem Stream
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static object FromStream(object sender, System.IO.Stream stream)
        {
            Common.Framework.Serialisation.AppXmlReader appXmlReader = null;
            ExportImportWrapper wrapper = null;
            try
            {
                appXmlReader = new Common.Framework.Serialisation.AppXmlReader(stream);
                // A result that is not an ExportImportWrapper becomes null through the as cast,
                // and the method then returns null.
                wrapper = appXmlReader.Deserialize(typeof(Common.Framework.ImportExport.ExportImportWrapper), sender) as ExportImportWrapper;
            }
            finally
            {
                // Only the reader gets a Close call here; the caller's stream is not closed by
                // this method.
                if (appXmlReader != null)
                {
                    appXmlReader.Close();
                }
            }
            if(wrapper == null)
            {
                return null;
            }
            return wrapper.ExportImportChild;
        }
        #endregion

        #region public static object FromFile(string fileName)
        /// <summary>
        /// Importiert ein Objekt aus einer Datei
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static object FromFile(object sender, string fileName)
        {
            System.IO.Stream Stream = null;
            Common.Framework.Serialisation.AppXmlReader appXmlReader = null;
            ExportImportWrapper wrapper = null;
            try
            {
                // A null export object makes OpenFile open the existing file for reading when no
                // subscriber supplies a stream. A missing file then throws FileNotFoundException.
                Stream = OpenFileStreamEvent.OpenFile(null, null, fileName);
                appXmlReader = new Common.Framework.Serialisation.AppXmlReader(Stream);
                wrapper = appXmlReader.Deserialize(typeof(Common.Framework.ImportExport.ExportImportWrapper), sender) as ExportImportWrapper;
            }
            finally
            {
                // The reader is closed first and then the stream, even when deserialising throws.
                if (appXmlReader != null)
                {
                    appXmlReader.Close();
                }
                if (Stream != null)
                {
                    Stream.Close();
                }
            }
            if (wrapper == null)
            {
                return null;
            }
            return wrapper.ExportImportChild;
        }
        #endregion

        #region public static bool InsertImportedObject(object sender, object importObject)
        /// <summary>
        /// InsertImportedObject
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="importObject"></param>
        /// <returns></returns>
        public static bool InsertImportedObject(object sender, object importObject)
        {
            // The sender acts as the parent that receives the import. The result is false when
            // none of its import properties accepts the object's type.
            return ImportExportHelper.InsertImportedObject(sender, importObject);
        }
        #endregion
     }
}
