using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace MAT
{
    /// <summary>
    /// An implementation of IStaticDataSource that holds a single memory stream. The stream will be rewound
    /// with Seek(0, SeekOrigin.Begin) after it has been read. The Outer Stream must be left open.
    /// </summary>
    public class ZipStreamWrapper : IStaticDataSource
    {
        private Stream mStream;

        public ZipStreamWrapper(Stream stream)
        {
            mStream = stream;
        }

        #region IStaticDataSource Members

        Stream IStaticDataSource.GetSource()
        {
            mStream.Position = 0;
            return mStream;
        }

        #endregion

    }
}
