/*
 * Saves an object to a file or stream by wrapping it in an ExportImportWrapper and serialising the
 * wrapper with AppXmlWriter. ToFile does nothing when the object's class carries no
 * ExportToFileAttribute. Otherwise it obtains its stream through OpenFileStreamEvent, so
 * subscribers may supply one.
 */
namespace Common.Framework.ImportExport
{
    /// <summary>
    /// This class
    /// </summary>
    public static class Exporter
    {
        #region public static void ToFile(object exportObject, string fileName)
        /// <summary>
        /// ToFile
        /// </summary>
        /// <param name="exportObject"></param>
        /// <param name="fileName"></param>
        public static void ToFile(object exportObject, string fileName)
        {
            if (ImportExportHelper.CanExport(exportObject))
            {
                // Passing the export object makes OpenFile create or overwrite the file for
                // writing when no subscriber supplies a stream.
                System.IO.Stream fileStream = OpenFileStreamEvent.OpenFile(null, exportObject, fileName);
                ToStream(exportObject, fileStream);
            }
        }
        #endregion

        #region public static void ToStream(object exportObject, System.IO.Stream outStream)
        /// <summary>
        /// ToStream
        /// </summary>
        /// <param name="exportObject"></param>
        /// <param name="outStream"></param>
        public static void ToStream(object exportObject, System.IO.Stream outStream)
        {
            // The wrapper, not the object itself, becomes the serialised root, so Importer can
            // read it back as ExportImportWrapper.
            ExportImportWrapper wrapper = new ExportImportWrapper(exportObject);
            Common.Framework.Serialisation.AppXmlWriter appXmlWriter = null;
            try
            {
                appXmlWriter = new Common.Framework.Serialisation.AppXmlWriter(outStream);
                appXmlWriter.Serialize(wrapper);
            }
            finally
            {
                // The writer is closed even when Serialize throws; if its construction failed,
                // there is nothing to close.
                if (appXmlWriter != null)
                {
                    appXmlWriter.Close();
                }
            }
        }
        #endregion
    }
}
