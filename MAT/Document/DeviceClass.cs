using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common;
using Common.Framework.Document;
using Common.A2L;
using MAT.Types;
using System.Xml.Serialization;
using Common.Framework;
using System.Runtime.InteropServices;
using MAT.COM;
using Common.Framework.Localisation;
using System.Windows.Forms;

namespace MAT.Document
{
    /// <summary>
    /// Provides a class to store information about the device.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [LocalizedObject("App.MAT.Project.Properties.DocumentItems", typeof(DeviceClass))]
    [Guid("60C3A622-D1B4-4499-BF29-8356436FF8F5")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IDeviceClass))]
    public class DeviceClass : DocumentBase, IDeviceClass
    {
        private SmartList<Firmware> mFirmwareList = new SmartList<Firmware>();

        /// <summary>
        /// Initialises an instance of a DeviceClass object.
        /// </summary>
        public DeviceClass()
        {
            RegisterList(mFirmwareList);
        }

        /// <summary>
        /// Called to dispose of the object.
        /// </summary>
        /// <param name="bDisposing">True if managed objects should be disposed, otherwise false.</param>
        protected override void Dispose(bool bDisposing)
        {
            UnregisterList(mFirmwareList);
            base.Dispose(bDisposing);
        }

        /// <summary>
        /// Gets a firmware for the specified name.
        /// </summary>
        /// <param name="name">Name of the firmware to be found.</param>
        /// <returns>A firmware object if found, otherwise null.</returns>
        public Firmware GetFirmware(string name)
        {
            return mFirmwareList.Find("Name", name);
        }
        #region Properties
        /// <summary>
        /// The device class name.
        /// </summary>
        [RuntimeProperty()]
        [System.ComponentModel.ReadOnly(true)]
        [XmlAttribute]
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        /// <summary>
        /// Gets the firmware list.
        /// </summary>
        [XmlArray]
        public SmartList<Firmware> FirmwareList
        {
            get
            {
                return mFirmwareList;
            }
        }

        /// <summary>
        /// Gets the parent project.
        /// </summary>
        public Project Project
        {
            get { return Parent as Project; }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Gets a value indicating whether the setup can be coppied.
        /// </summary>
        public override bool CanCopy
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        protected override void OnDelete()
        {
            foreach (DeviceInstance device in Project.DeviceInstances.ToArray())
            {
                if (device.DeviceClass == this)
                {
                    device.Delete();
                }
            }
            Project.DeviceClasses.Remove(this);
            base.OnDelete();
        }
        #endregion

        #region Interface

        [DebuggerNonUserCode]
        object IDeviceClass.FirmwareList
        {
            get
            {
                return this.FirmwareList.ToArray();
            }
        }

        [DebuggerNonUserCode]
        IFirmware IDeviceClass.GetFirmware(string name)
        {
            return GetFirmware(name);
        }
        #endregion
    }
}
