/*
 * Owns a native writer handle from BmsFileWriter.dll and exposes URL, schema, open, block lookup
 * and close operations on it. The handle is created in the constructor. IntPtr.Zero marks it as
 * unusable, either because creation failed or because Close or Dispose has already run. Every
 * method checks that state before calling native code. Blocks returned by GetBlock hold a
 * reference back to this writer so they can make the same check.
 */
using System;
using System.Runtime.InteropServices;


namespace MAT.Recording.Darab
{
    internal class DarabFileWriter
    {
        IntPtr mDarabFileWriter;
        string mUrl;
       

        [DllImport("BmsFileWriter.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr DarabFileWriter_Create();

        [DllImport("BmsFileWriter.dll", CharSet = CharSet.Unicode)]
        static extern bool DarabFileWriter_SetUrl(IntPtr darabFile, string name);

        [DllImport("BmsFileWriter.dll", CharSet = CharSet.Unicode)]
        static extern bool DarabFileWriter_SetSchema(IntPtr darabFile, string schema);

        [DllImport("BmsFileWriter.dll", CharSet = CharSet.Unicode)]
        static extern bool DarabFileWriter_Open(IntPtr darabFile);

        [DllImport("BmsFileWriter.dll", CharSet = CharSet.Unicode)]
        static extern void DarabFileWriter_Close(IntPtr darabFile, bool abort);

        [DllImport("BmsFileWriter.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr DarabFileWriter_GetBlock(IntPtr darabFile, string name);

        internal bool IsValid
        {
            get
            {
                return mDarabFileWriter != IntPtr.Zero;
            }
        }

        internal DarabFileWriter()
        {
            mDarabFileWriter = DarabFileWriter_Create();
        }

        /// <summary>
        /// Closes with abort set to true, unlike Close, which passes false. Both zero the handle,
        /// so whichever runs first does the native close and later calls do nothing.
        /// </summary>
        internal void Dispose()
        {
            if (mDarabFileWriter != IntPtr.Zero)
            {
                DarabFileWriter_Close(mDarabFileWriter, true);
                mDarabFileWriter = IntPtr.Zero;
            }
        }

        internal string URL
        {
            get
            {
                return mUrl;
            }
            // The value is stored even when the handle is invalid; in that case the native side
            // never receives it. The native result is ignored.
            set
            {
                mUrl = value;
                if (IsValid)
                {
                    DarabFileWriter_SetUrl(mDarabFileWriter, mUrl);
                }
            }
        }

        internal bool SetSchema(string schema)
        {
            if (!IsValid)
            {
                return false;
            }
            return DarabFileWriter_SetSchema(mDarabFileWriter, schema);
        }

        internal bool Open()
        {
            if (!IsValid)
            {
                return false;
            }
            return DarabFileWriter_Open(mDarabFileWriter);
        }

        internal void Close()
        {
            if (IsValid)
            {
                DarabFileWriter_Close(mDarabFileWriter, false);
                mDarabFileWriter = IntPtr.Zero;
            }
        }

        internal DarabFileBlock GetBlock(string name)
        {
            if (!IsValid)
            {
                return null;
            }
            // A zero pointer from the native lookup becomes null, so callers must check the result
            // before using it.
            IntPtr block = DarabFileWriter_GetBlock(mDarabFileWriter, name);
            if (block == IntPtr.Zero)
            {
                return null;
            }
            return new DarabFileBlock(this, block);
        }
    }
}
