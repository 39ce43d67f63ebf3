/*
 * Wraps a native block handle obtained from a DarabFileWriter and forwards data and send calls to
 * BmsFileWriter.dll. Every call first checks the owning writer. Once that writer is closed or
 * disposed, the block returns false without touching the native handle.
 */
using System;
using System.Runtime.InteropServices;

namespace MAT.Recording.Darab
{
    internal class DarabFileBlock
    {
        private DarabFileWriter mDarabFileWriter;
        private IntPtr mDarabFileBlock;

        [DllImport("BmsFileWriter.dll")]
        static extern bool DarabFileBlock_SetData(IntPtr darabBlock, int dataSize, ref byte pData);

        /// <summary>
        /// Uses the same native entry point as the byte overload, declared with an int reference so
        /// a single Int32 can be passed by address.
        /// </summary>
        [DllImport("BmsFileWriter.dll", EntryPoint = "DarabFileBlock_SetData")]
        static extern bool DarabFileBlock_SetDataInt32(IntPtr darabBlock, int dataSize, ref int pData);

        [DllImport("BmsFileWriter.dll")]
        static extern bool DarabFileBlock_Send(IntPtr darabBlock);

        internal DarabFileBlock(DarabFileWriter darabFileWriter, IntPtr darabFileBlock)
        {
            mDarabFileWriter = darabFileWriter;
            mDarabFileBlock = darabFileBlock;
        }

      

        internal bool SetData(byte[] data)
        {
            if (!mDarabFileWriter.IsValid)
            {
                return false;
            }
            // Passing data[0] by reference hands the native side the address of the array's first
            // byte. An empty array throws IndexOutOfRangeException here, and null throws
            // NullReferenceException.
            return DarabFileBlock_SetData(mDarabFileBlock, data.Length, ref data[0]);
        }

        internal bool SetData(Int32 data)
        {
            if (!mDarabFileWriter.IsValid)
            {
                return false;
            }
            // The size 4 is the byte length of an Int32.
            return DarabFileBlock_SetDataInt32(mDarabFileBlock, 4, ref data);
        }

        internal bool Send()
        {
            if (!mDarabFileWriter.IsValid)
            {
                return false;
            }
            return DarabFileBlock_Send(mDarabFileBlock);
        }
    }
}
