/*
 * Lets the application supply or intercept the streams used for file import, export and license
 * storage through one static event. OpenFile raises OnOpenFile with the file name and export
 * object, and a subscriber may set Stream. If no subscriber does, a FileStream is opened: for
 * writing when an export object is given, and for reading otherwise.
 */
using System;

namespace Common.Framework.ImportExport
{
    public class OpenFileStreamEvent : EventArgs
    {
        #region Fields
        /// <summary>
        /// Static, so every subscriber sees every file opened through OpenFile in the process, and
        /// handlers stay attached until removed.
        /// </summary>
        static public event EventHandler<OpenFileStreamEvent> OnOpenFile;
        #endregion
        
        #region Readonly-Fields
        public readonly object ExportObject;
        public readonly string FileName;
        #endregion

        #region public static Stream OpenFile(object sender, object exportObject, string FileName)
        /// <summary>
        /// Opens the stream for the file; subscribers of OnOpenFile may supply it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="exportObject"></param>
        /// <param name="FileName"></param>
        public static System.IO.Stream OpenFile(object sender, object exportObject, string FileName)
        {
            OpenFileStreamEvent openFileEvent = new OpenFileStreamEvent(exportObject, FileName);
            if (OnOpenFile != null)
            {
                // Handlers run in subscription order, so a later handler can replace a Stream set
                // by an earlier one.
                OnOpenFile(sender, openFileEvent);
            }
            if (openFileEvent.Stream == null)
            {
                if (exportObject != null)
                {
                    // FileMode.Create creates the file or truncates an existing one.
                    openFileEvent.Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                }
                else
                {
                    // FileMode.Open throws FileNotFoundException when the file does not exist.
                    openFileEvent.Stream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }
            }
            return openFileEvent.Stream;
        }
        #endregion

        #region private OpenFileStreamEvent(object exportObject, string fileName)
        /// <summary>
        /// Erzwingt das Oeffnen ueber OpenFile(object sender, object exportObject, string FileName)
        /// </summary>
        /// <param name="exportObject"></param>
        /// <param name="fileName"></param>
        internal OpenFileStreamEvent(object exportObject, string fileName)
        {
            ExportObject = exportObject;
            FileName = fileName;
        }
        #endregion
        
        #region Property
        #region public System.IO.Stream Stream
        /// <summary>
        /// Stream
        /// </summary>
        public System.IO.Stream Stream;
        #endregion
        #endregion
    }
}
