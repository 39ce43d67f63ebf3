/*
 * Exposes an ASCII string characteristic of Size bytes, which is the element size times Number.
 * Writing encodes Text with Encoding.Default into a Size-byte buffer, truncated or zero-padded,
 * and puts it into the memory page. Reading copies the page bytes back and strips trailing zero
 * bytes. The scalar base decides when these run and whether the bytes go to the device.
 */
using Common;
using Common.A2L;
using MAT.Document;
using System;
using System.Runtime.InteropServices;
using MAT.COM;
using System.Text;

namespace MAT.Data
{
    [Guid("136C392C-687F-4650-BCB4-BCAF30038FA1")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(ILabelAscii))]
    public class MATCharacteristicAscii : MATCharacteristicScalar, ILabelAscii, IValueGetAscii
    {
        private DataSetupItemAscii mDataSetupItem = null;
        private byte[] mDataBuffer = null;

        internal MATCharacteristicAscii(MATDataProvider dataProvider)
            : base(dataProvider)
        {
        }

        internal override A2LCharacteristic A2LCharacteristic
        {
            set
            {
                base.A2LCharacteristic = value;
                int address = mA2LCharacteristic.Address;
                int size = this.Size;
                mMemoryPage = mDataProvider.GetMemoryPage(address, size);
                // The buffer is sized once per binding, reused in both directions, and serves as
                // the lock object.
                mDataBuffer = new byte[this.Size];
            }
        }

        internal override IDataSetupItem DataSetupItem
        {
            get { return mDataSetupItem; }
        }

        protected override void SetDataSetupItem(IDataSetupItem dataSetupItem)
        {
            mDataSetupItem = dataSetupItem as DataSetupItemAscii;
        }

        public override int Size
        {
            get
            {
                return base.Size * mA2LCharacteristic.Number;
            }
        }

        protected override bool WriteToMemoryInternal()
        {
            lock (mDataBuffer) {
                // The count is in characters, capped at Size; for example, with Size 8 and text
                // "ABC", 3 bytes are encoded and bytes 3 to 7 are cleared to zero.
                int size = Math.Min(mDataSetupItem.Text.Length, Size);
                Encoding.Default.GetBytes(mDataSetupItem.Text, 0, size, mDataBuffer, 0);
                Array.Clear(mDataBuffer, size, mDataBuffer.Length - size);
                return mMemoryPage.PutData(mA2LCharacteristic.Address, mDataBuffer);
            }
        }

        protected override void ReadFromMemoryInternal()
        {
            lock (mDataBuffer) {
                mMemoryPage.CopyData(mA2LCharacteristic.Address, Size, mDataBuffer, 0);
                // Trailing zero padding is removed, so "ABC" read back from an 8-byte page is
                // "ABC" again.
                mDataSetupItem.Text = Encoding.Default.GetString(mDataBuffer).TrimEnd('\0');
            }
        }
    }
}
