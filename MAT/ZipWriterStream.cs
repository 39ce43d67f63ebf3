/*
 * Buffers data in memory and, when closed, writes the buffer into a ZipFile as one entry under the
 * given name. The stream is its own IStaticDataSource, so the zip update reads it back from the
 * start. Disposal also closes the ZipFile when the constructor flag asks for it.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace MAT
{
    public class ZipWriterStream : MemoryStream, IStaticDataSource
    {
        #region IStaticDataSource Members

        Stream IStaticDataSource.GetSource()
        {
            // Writes leave Position at the end of the buffer. Rewinding lets the zip update read
            // the whole content.
            Position = 0;
            return this;
        }

        #endregion

        ZipFile mZipFile;
        string mFileName;
        bool mCloseZipFile;

        /// <summary>
        /// mIsClosed ensures the entry is added at most once. mIsClosing makes any Close call that
        /// arrives while the zip update is running return at once.
        /// </summary>
        bool mIsClosed = false;
        bool mIsClosing = false;

        public string Name
        {
            get
            {
                return mFileName;
            }
        }

        public ZipWriterStream(ZipFile zipFile, string fileName, bool closeZipFile)
        {
            mZipFile = zipFile;
            mFileName = fileName;
            mCloseZipFile = closeZipFile;
        }

        public override void Close()
        {
            if (mIsClosing)
                return;
            try
            {
                // An empty buffer adds no entry to the archive.
                if ((!mIsClosed) && (this.Length > 0))
                {
                    mIsClosing = true;
                    mIsClosed = true;
                    mZipFile.BeginUpdate();
                    mZipFile.Add(this, mFileName);
                    mZipFile.CommitUpdate();
                }
            }
            finally
            {
                mIsClosing = false;
                // Stream.Close calls Dispose(true), so this also reaches the Dispose override
                // below.
                base.Close();
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (mZipFile != null)
            {
                if (mCloseZipFile)
                {
                    mZipFile.Close();
                }
                // Clearing the reference stops a repeated Dispose from closing the ZipFile again.
                mZipFile = null;
            }
            base.Dispose(disposing);
        }




    }
}
