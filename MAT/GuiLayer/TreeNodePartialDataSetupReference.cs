/*
 * Tree node for a partial data setup referenced from a device. It turns Tomato when
 * PartialDataSetupCommands.CompareTo says the partial setup does not match the assigned full data
 * setup, and Black when it does. Value changes on either setup post a compare through the current
 * SynchronizationContext. The posted flag folds a burst of changes into one queued compare. While
 * the firmware has no A2L file loaded, the compare waits for an "A2LFile" property change and then
 * posts again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MAT.Document;
using System.Threading;

namespace MAT.GuiLayer
{
    public class TreeNodePartialDataSetupReference : TreeNodeGeneric<PartialDataSetup>
    {
        /// <summary>
        /// The full data setup the partial setup is compared against. While it is null no compare
        /// is posted.
        /// </summary>
        FullDataSetup mDeviceSetup = null;
        public static TreeNodeGeneric<PartialDataSetup> CreateObject(PartialDataSetup item)
        {
            return Initialize(new TreeNodePartialDataSetupReference { ImageIndex = 5, SelectedImageIndex = 5 }, item);
        }

        public override ContextMenuStrip ContextMenuStrip
        {
            get
            {
                if (ContextMenuesActive == true)
                    return ProjectDockControl.PartialSetupContextMenu;
                return null;
            }
            set
            {
            }
        }

        public override void BeforeLabelEdit(System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            e.CancelEdit = false;
        }

        /// <summary>
        /// Shared by OnInitialize and the DeviceSetup setter, so mItem.ValueChanged is subscribed
        /// at most once whichever runs first.
        /// </summary>
        bool valueChangedEventRegistered = false;
        public override void OnInitialize()
        {
            base.OnInitialize();
            // Trigger re-layout and update values.
            if (mItem != null && !valueChangedEventRegistered)
            {
                mItem.ValueChanged += new EventHandler<ValueChangedEventArgs>(mItem_ValueChanged);
                valueChangedEventRegistered = true;
            }
        }

        public override void Dispose()
        {
            mItem.ValueChanged -= new EventHandler<ValueChangedEventArgs>(mItem_ValueChanged);
            if (mDeviceSetup != null)
            {
                mDeviceSetup.ValueChanged -= new EventHandler<ValueChangedEventArgs>(mDeviceSetup_ValueChanged);
                mDeviceSetup.Firmware.PropertyChanged -= new PropertyChangedEventHandler(Firmware_PropertyChanged);
            }
            // a compare still posted would subscribe to the firmware again
            mPartialCompareUpdatePosted = false;
            base.Dispose();
        }

        /// <summary>
        /// Confirmation is asked only when the grandparent node is a TreeNodeDeviceInstance. Any
        /// answer other than OK cancels the delete.
        /// </summary>
        void mItem_DocumentCanDelete(object sender, Common.CancelEventArgs e)
        {
            if (Parent.Parent is TreeNodeDeviceInstance)
            {
                string deleteWarning = String.Format(App.Properties.Resources.msgDeletePartialSetupReference, mItem.Name, mItem.DeviceInstanceName);
                if (DialogResult.OK != MessageBox.Show(deleteWarning, "<ToTranslate>:Information", MessageBoxButtons.OKCancel))
                {
                    e.Cancel = true;
                }
            }
        }

        public FullDataSetup DeviceSetup
        {
            get
            {
                return mDeviceSetup;
            }
            set
            {
                // Switching setups moves the ValueChanged subscription from the old setup to the
                // new one, so only the current setup triggers compares. A new non-null setup also
                // gets an immediate compare posted.
                if (mDeviceSetup != value)
                {
                    if (mDeviceSetup != null)
                    {
                        mDeviceSetup.ValueChanged -= new EventHandler<ValueChangedEventArgs>(mDeviceSetup_ValueChanged);
                    }

                    mDeviceSetup = value;

                    if (mDeviceSetup != null)
                    {
                        mDeviceSetup.ValueChanged += new EventHandler<ValueChangedEventArgs>(mDeviceSetup_ValueChanged);
                    }

                    // Trigger re-layout and update values.
                    if (mItem != null && !valueChangedEventRegistered)
                    {
                        mItem.ValueChanged += new EventHandler<ValueChangedEventArgs>(mItem_ValueChanged);
                        valueChangedEventRegistered = true;
                    }
                    if (mDeviceSetup != null)
                    {
                        PostPartialSetupCompare(this);
                    }
                }
            }
        }

        void mDeviceSetup_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            PostPartialSetupCompare(this);
        }

        void mItem_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            PostPartialSetupCompare(this);
        }

        bool mPartialCompareUpdatePosted = false;
        bool mPartialCompareUpdating = false;
        /// <summary>
        /// Runs later on the synchronization context. Returns at once if the posted flag was
        /// already cleared, for example by Dispose. The flag is cleared before comparing, so
        /// changes arriving during the compare can queue another one.
        /// </summary>
        void OnPartialSetupCompareUpdating(object args)
        {
            if (!mPartialCompareUpdatePosted) return;
            mPartialCompareUpdatePosted = false;
            if (mPartialCompareUpdating || DeviceSetup == null) return;
            // Without a loaded A2L file no compare is possible yet, so the node subscribes to the
            // firmware's property changes and waits.
            if (DeviceSetup.Firmware.A2LFileLoaded == false)
            {
                DeviceSetup.Firmware.PropertyChanged += new PropertyChangedEventHandler(Firmware_PropertyChanged);
            }
            else
            {
                // mPartialCompareUpdating blocks a nested compare while one is running.
                mPartialCompareUpdating = true;
                ComparePartialSetup(args as TreeNodePartialDataSetupReference);
                mPartialCompareUpdating = false;
            }
        }

        void Firmware_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The wait is one-shot: a compare is posted and the handler unsubscribes. Other
                // property names are ignored.
                case "A2LFile":
                    PostPartialSetupCompare(this);
                    DeviceSetup.Firmware.PropertyChanged -= new PropertyChangedEventHandler(Firmware_PropertyChanged);
                    break;
                default:
                    break;
            }
        }
        bool ComparePartialSetup(TreeNodeBaseClass partialNode)
        {
            // The node's colour follows the comparison result, and the same result is returned.
            if (PartialDataSetupCommands.CompareTo(partialNode.DataObject as PartialDataSetup, DeviceSetup) == false)
            {
                partialNode.ForeColor = Color.Tomato;
                return false;
            }
            else
            {
                partialNode.ForeColor = Color.Black;
                return true;
            }
        }

        void PostPartialSetupCompare(TreeNodePartialDataSetupReference node)
        {
            // Does nothing without a device setup or while a compare is already queued. For
            // example, three ValueChanged events before the message loop runs produce one compare.
            // SynchronizationContext.Current must be non-null here, as it is on a Windows Forms UI
            // thread.
            if (DeviceSetup == null || mPartialCompareUpdatePosted) return;
            mPartialCompareUpdatePosted = true;
            SynchronizationContext.Current.Post(new SendOrPostCallback(OnPartialSetupCompareUpdating), node);
        }
    }
}
