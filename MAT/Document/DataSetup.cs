using System;
using System.Xml.Serialization;
using Common;

namespace MAT.Document
{
    /// <summary>
    /// The base of full and partial data setups: a named list of data setup items (the values of
    /// the characteristics) that belongs to a firmware, directly or through a device instance.
    /// The names of the firmware and device class are kept, so that a setup that was exported or
    /// copied can be matched with a firmware again.
    /// </summary>
    public abstract class DataSetup : DocumentBase, IDataSetup
    {
        protected SmartList<IDataSetupItem> mItems = new SmartList<IDataSetupItem>();
        private string mFirmwareName;
        private string mDeviceClassName;
        private string mDeviceInstanceName;

        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        protected DataSetup()
        {
            RegisterList(mItems);
        }

        protected override void Dispose(bool bDisposing)
        {
            if (!Disposed)
            {
                UnregisterList(mItems);
                mItems.DisposeAll();
            }
            base.Dispose(bDisposing);
        }

        public virtual SmartList<IDataSetupItem> Items
        {
            get { return mItems; }
        }

        /// <summary>
        /// The parent firmware, or the firmware of the parent device instance
        /// </summary>
        [XmlIgnore]
        public Firmware Firmware
        {
            get
            {
                DeviceInstance deviceInstance = Parent as DeviceInstance;
                return deviceInstance != null ? deviceInstance.Firmware : Parent as Firmware;
            }
        }

        [XmlAttribute]
        public string FirmwareName
        {
            get { return Firmware != null ? Firmware.Name : mFirmwareName; }
            set { mFirmwareName = value; }
        }

        [XmlAttribute]
        public string DeviceClassName
        {
            get { return Firmware != null ? Firmware.DeviceClassName : mDeviceClassName; }
            set { mDeviceClassName = value; }
        }

        [XmlAttribute]
        public string DeviceInstanceName
        {
            get { return Parent is DeviceInstance ? (Parent as DeviceInstance).Name : mDeviceInstanceName; }
            set { mDeviceInstanceName = value; }
        }

        public virtual IDataSetupItem Find(string name)
        {
            return mItems.Find(item => item.Name == name);
        }

        public MAT.COM.ILabel GetItem(string name)
        {
            return Find(name) as MAT.COM.ILabel;
        }

        public override object Clone()
        {
            return Clone(false);
        }

        /// <summary>
        /// bAll also copies what makes the setup what it is, such as being a default setup
        /// </summary>
        public object Clone(bool bAll)
        {
            return Clone((DataSetup)GetType().GetConstructor(Type.EmptyTypes).Invoke(null), bAll);
        }

        /// <summary>
        /// Copies the name, the firmware names and clones of the items into the clone
        /// </summary>
        protected virtual object Clone(DataSetup clone, bool bAll)
        {
            clone.mName = mName;
            clone.mFirmwareName = FirmwareName;
            clone.mDeviceClassName = DeviceClassName;
            clone.mDeviceInstanceName = DeviceInstanceName;
            foreach (IDataSetupItem item in Items)
            {
                clone.mItems.Add(item.Clone() as IDataSetupItem);
            }
            return clone;
        }

        /// <summary>
        /// Takes the values of the source's items of the same names
        /// </summary>
        public void CopyDataFrom(IDataSetup source)
        {
            foreach (IDataSetupItem item in Items)
            {
                IDataSetupItem sourceItem = source.Find(item.Name);
                if (sourceItem != null)
                {
                    item.AssignFrom(sourceItem);
                }
            }
        }

        internal void OnValueChanged(ValueChangedEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        object MAT.COM.IDataSetup.Items
        {
            get { return Items.ToArray(); }
        }

        MAT.COM.IFirmware MAT.COM.IDataSetup.Firmware
        {
            get { return Firmware; }
        }
    }
}
