using System.Windows.Forms;
using Common.Framework;
using Common.Framework.CommandStack;
using MAT.Document;
using MAT.GuiLayer;

namespace MAT
{
    /// <summary>
    /// The device instance commands of the project explorer and the control unit detector:
    /// create an instance from a setup, change its firmware, connect it to the current workbook.
    /// </summary>
    public static class DeviceInstanceCommands
    {
        /// <summary>
        /// Asks for a name and creates a device instance with a copy of the setup
        /// </summary>
        public static DeviceInstance Create(FullDataSetup dataSetup)
        {
            if (dataSetup == null || dataSetup.Firmware == null)
            {
                return null;
            }

            NameChangeDialog ncd = new NameChangeDialog();
            ncd.NewName = App.Properties.Resources.strDefault_DeviceName;
            if (ncd.ShowDialog() != DialogResult.OK)
            {
                return null;
            }
            return dataSetup.Firmware.CreateDeviceInstance(ncd.NewName, dataSetup);
        }

        /// <summary>
        /// Moves the device instance to another firmware of its class. Its data setup becomes a
        /// copy of the firmware's default setup that keeps the instance's values of the labels
        /// both firmwares have.
        /// </summary>
        public static void SetFirmware(DeviceInstance deviceInstance, Firmware firmware)
        {
            if (deviceInstance == null || firmware == null || deviceInstance.Firmware == firmware)
            {
                return;
            }

            if (deviceInstance.DataProvider != null && deviceInstance.DataProvider.Online)
            {
                FrameworkManager.ShowMessageBox("FirmwareChangeNotPossible", App.Properties.Resources.msgFirmwareChangeNotPossible,
                    App.Properties.Resources.msgFirmwareChangeCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }

            if (FrameworkManager.ShowMessageBox("FirmwareChange", App.Properties.Resources.msgFirmwareChange,
                App.Properties.Resources.msgFirmwareChangeCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.OK)
            {
                return;
            }

            using (FrameworkManager.CommandStack.CreateFrame(new UndoCommand(App.Properties.Resources.strDeviceInstanceFirmwareChanged)))
            {
                FullDataSetup dataSetup = firmware.DefaultDataSetup.Clone() as FullDataSetup;
                if (deviceInstance.DataSetup != null)
                {
                    dataSetup.CopyDataFrom(deviceInstance.DataSetup);
                }
                deviceInstance.Firmware = firmware;
                deviceInstance.DataSetup = dataSetup;
            }
        }

        /// <summary>
        /// Active: the device instance becomes a data provider of the current workbook, and its
        /// current one. Inactive: every data provider of the instance is closed.
        /// </summary>
        public static void SetActive(DeviceInstance deviceInstance, bool active)
        {
            if (deviceInstance == null)
            {
                return;
            }

            if (active)
            {
                Workbook domain = MATPlugin.PlugIn == null ? null : MATPlugin.PlugIn.CurrentDomain as Workbook;
                if (domain == null)
                {
                    return;
                }

                string url = "device://" + deviceInstance.Name;
                DataProvider dataProvider = domain.DataProviders.Find(provider => provider.Url == url);
                if (dataProvider == null)
                {
                    // Opened once it is in the domain, so that the domain follows its data elements
                    dataProvider = new DataProvider();
                    domain.DataProviders.Add(dataProvider);
                    dataProvider.Url = url;
                }
                else if (dataProvider.IDataProvider == null)
                {
                    // opened with the document before its instance's firmware was loaded
                    dataProvider.Open(url);
                }
                domain.CurrentDataProvider = dataProvider;
            }
            else
            {
                for (DataProvider dataProvider = DataProvider.FindDataProvider(deviceInstance.DataProvider); dataProvider != null;
                    dataProvider = DataProvider.FindDataProvider(deviceInstance.DataProvider))
                {
                    dataProvider.Url = "";
                }
            }
        }
    }
}
