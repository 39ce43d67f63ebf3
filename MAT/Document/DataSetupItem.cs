/*
 * Base for one named value of a data setup, bound by name to an A2L characteristic of the setup's
 * firmware. The characteristic is looked up lazily once the item is created, and each lookup runs
 * OnA2LCharacteristicChanged so subclasses can rebuild what depends on it. Changes to an attached
 * UserDefinedLabel either rename the item or rerun that hook. Text writes go through
 * MATPlugin.CallSync, and value changes reach the DataSetup's ValueChanged event unless
 * IgnoreLimits is set. Read-only rules, equality by type and name, and history logging for a
 * device instance's own setup are shared here.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Common.Framework.Document;
using MAT.Document;
using System.Reflection;


namespace MAT.Document
{
    #region -> DataSetupItem

    public abstract class DataSetupItem : DocumentBase, IDataSetupItem, System.IDisposable, MAT.COM.ILabel
    {

        /// <summary>
        /// Filled by InitA2LCharacteristic; stays null when there is no firmware, no A2L project or
        /// no characteristic of this name.
        /// </summary>
        private Common.A2L.A2LCharacteristic mA2LCharacteristic;
        private UserDefinedLabel mUserDefinedLabel;
        protected bool mIgnoreLimits;


        #region -> Abstract

        protected abstract string GetTextInternal();
        protected abstract void SetTextInternal(string value);
        public abstract bool AssignFrom(IDataSetupItem source);
        public abstract bool AssignFrom(byte[] data, int index);
        public abstract LabelKind LabelKind { get; }

        #endregion

        #region Properties

        #region -> DataSetup

        public DataSetup DataSetup
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get { return (DataSetup)Parent; }
        }

        IDataSetup IDataSetupItem.DataSetup
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get { return DataSetup; }
        }

        #endregion


        #region -> A2LCharacteristic

        public Common.A2L.A2LCharacteristic A2LCharacteristic
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                // Resolved lazily and only once the item is created; before that null is returned
                // without a lookup. A name without a match is searched again on every access.
                if (mA2LCharacteristic == null && this.Created)
                    InitA2LCharacteristic();
                return mA2LCharacteristic;
            }
        }

        #endregion

        #region -> IsA2LCharacteristicValid

        /// <summary>
        /// Reads the field, not the property, so it never starts a lookup and stays false until the
        /// characteristic has been resolved.
        /// </summary>
        public bool IsA2LCharacteristicValid
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get { return mA2LCharacteristic != null; }
        }

        #endregion

        #region -> Unit

        [XmlIgnore]
        public string Unit
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                // Tests the field so no lookup is started; without a resolved characteristic or
                // conversion method the unit is empty.
                if (mA2LCharacteristic == null || mA2LCharacteristic.CompuMethod == null)
                    return string.Empty;
                return A2LCharacteristic.CompuMethod.Unit;
            }
        }

        #endregion

        #region -> LowerLimit

        [XmlIgnore]
        public double LowerLimit
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                // Without a characteristic there is no bound: the limits span the whole double
                // range.
                if (mA2LCharacteristic == null)
                    return double.MinValue;
                return A2LCharacteristic.LowerLimit;
            }
        }

        #endregion

        #region -> UpperLimit

        [XmlIgnore]
        public double UpperLimit
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                if (mA2LCharacteristic == null)
                    return double.MaxValue;
                return A2LCharacteristic.UpperLimit;
            }
        }

        #endregion

        #region -> Text

        [XmlIgnore]
        public string Text
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                return GetTextInternal();
            }
            [System.Diagnostics.DebuggerStepperBoundary]
            set 
            {
                // Setzen des Wertes immer im GUI-Thread ausführen
                MATPlugin.CallSync(
                    new SendOrPostCallback((object o) =>
                    {
                        this.SetTextInternal(value);
                    })
                );
            }
        }

        [XmlIgnore]
        public virtual string TextUI
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                // Here TextUI is the same as Text; subclasses override it to show something else.
                return Text;
            }
            [System.Diagnostics.DebuggerStepperBoundary]
            set
            {
                Text = value;
            }
        }

        #endregion

        #region -> UserDefinedLabel

        [XmlIgnore]
        public UserDefinedLabel UserDefinedLabel
        {
            [System.Diagnostics.DebuggerStepperBoundary]
            get
            {
                return mUserDefinedLabel;
            }
            [System.Diagnostics.DebuggerStepperBoundary]
            set
            {
                // Detaches from the old label first, so only the current label drives this item;
                // assigning null just detaches.
                if (mUserDefinedLabel != null)
                    mUserDefinedLabel.PropertyChanged -= new PropertyChangedEventHandler(UserDefinedLabel_PropertyChanged);

                mUserDefinedLabel = value;

                if (mUserDefinedLabel != null)
                    mUserDefinedLabel.PropertyChanged += new PropertyChangedEventHandler(UserDefinedLabel_PropertyChanged);
            }
        }

        object IDataSetupItem.UserDefinedLabel
        {
            get
            {
                return mUserDefinedLabel;
            }
        }

        private void UserDefinedLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A rename of the label renames the item; any other property change is treated as a
            // change of characteristic and reruns the subclass hook.
            switch(e.PropertyName)
            {
                case "Name":
                    Name = mUserDefinedLabel.Name;
                    break;
                default:
                    OnA2LCharacteristicChanged();
                    break;
            }
        }

        #endregion

        #region -> ReadOnlyUI

        /// <summary>
        /// Checked in order: outside Megaline a default FullDataSetup is read-only. A Mega
        /// characteristic then decides by its own ReadOnlyUI. Otherwise the item is read-only when
        /// no characteristic is found or the characteristic is marked read-only.
        /// </summary>
        public virtual bool ReadOnlyUI
        {
            get
            {
                // bei DataSetup-B nichts editierbar
                if (!MATProject.Megaline)
                {
                    FullDataSetup setup = DataSetup as FullDataSetup;
                    if (setup != null && setup.IsDefault)
                        return true;
                }

                // ist A2L Mega?
                Common.A2L.A2LMegaCharacteristic mega = A2LCharacteristic as Common.A2L.A2LMegaCharacteristic;
                if(mega != null)
                    return mega.ReadOnlyUI;

                // A2L Standard
                return A2LCharacteristic == null || A2LCharacteristic.IsReadOnly;
            }
        }

        #endregion

        #region -> ReadOnlyInternal

        /// <summary>
        /// Same order as ReadOnlyUI, but a Mega characteristic is read-only here unless it allows
        /// internal read/write, so internal writes and UI edits can disagree.
        /// </summary>
        public virtual bool ReadOnlyInternal
        {
            get
            {
                // bei DataSetup-B nichts editierbar
                if (!MATProject.Megaline)
                {
                    FullDataSetup setup = DataSetup as FullDataSetup;
                    if (setup != null && setup.IsDefault)
                        return true;
                }

                // ist A2L Mega?
                
                Common.A2L.A2LMegaCharacteristic mega = A2LCharacteristic as Common.A2L.A2LMegaCharacteristic;
                if(mega != null)
                    return !mega.ReadWriteInternal;

                // A2L Standard
                return A2LCharacteristic == null || A2LCharacteristic.IsReadOnly;
            }
        }

        #endregion

        #region -> IgnoreLimits

        [XmlIgnore]
        [System.Diagnostics.DebuggerNonUserCode]
        public bool IgnoreLimits
        {
            get { return mIgnoreLimits; }
            set { mIgnoreLimits = value; }
        }

        #endregion

        #endregion

        public override bool Equals(object obj)
        {
            // Equal only when the runtime types match and the names are equal; values are compared
            // by the subclasses' own Equals.
            return obj != null && obj.GetType() == GetType() && string.Equals(Name, (obj as IDataSetupItem).Name);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region -> Clone

        public override object Clone()
        {
            // auf Grund der StampedCompare-Methoden in GetAsDatasetup und GetFromDataset müssen
            // die Objecte komplett geklont werden
            if(this.mA2LCharacteristic == null)
            {
                // The characteristic is resolved on the source before copying.
                InitA2LCharacteristic();
            }
            // Needs a parameterless constructor on every subclass; only the name is copied here,
            // and subclasses copy their values onto the result.
            DataSetupItem cloned = GetType().GetConstructor(Type.EmptyTypes).Invoke(null) as DataSetupItem;
            cloned.Name = this.Name;

            return cloned;
        }

        #endregion

        #region -> Dispose

        protected override void Dispose(bool bDisposing)
        {
            // Assigning null unhooks the PropertyChanged handler from the label before disposal.
            UserDefinedLabel = null;
            base.Dispose(bDisposing);
        }

        #endregion

        #region Internal

        protected virtual void OnA2LCharacteristicChanged()
        {
        }

        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // With IgnoreLimits set, changes are not reported to the setup at all.
            if (IgnoreLimits)
                return;

            if (DataSetup != null)
                DataSetup.OnValueChanged(e);
        }


        /// <summary>
        /// Logging is only done for editable items whose setup is the current DataSetup of its
        /// parent DeviceInstance. There is none for a setup held by a firmware or for another setup
        /// under the same instance.
        /// </summary>
        protected bool IsLogEnabled
        {
            get
            {
                // falls dieser Datensatzpunkt nicht in einem DeviceInstance aufgerufen wird, kein Logging durchführen
                if (DataSetup == null || this.ReadOnlyUI)
                    return false;

                DeviceInstance instance = DataSetup.Parent as DeviceInstance;
                if (instance == null || instance.DataSetup != DataSetup)
                    return false;

                return true;
            }
        }

        protected void LogValueChanged(string oldValue, string newValue, string label = null)
        {
            if (this.IsLogEnabled)
            {
                DeviceInstance instance = DataSetup.Parent as DeviceInstance;
                // Callers can pass a label naming one element; otherwise the item name is logged.
                ValueChangedHistoryEntry.Create(instance, oldValue, newValue, (label == null) ? this.Name : label);
			}
		}

		protected void LogMessage(string Message)
		{
            if (this.IsLogEnabled)
            {
                DeviceInstance instance = DataSetup.Parent as DeviceInstance;
                MessageHistoryEntry.Create(instance, Message);
            }
        }

		/// <summary>
		/// Guards against re-entry: the hook run during a lookup may read A2LCharacteristic while
		/// the field is still null, which would start another lookup.
		/// </summary>
		private bool m_InInitA2LCharacteristic = false;

        private void InitA2LCharacteristic()
        {
            try
            {
                // Needs a DataSetup parent, a firmware and a loaded A2L project. A null along the
                // way raises NullReferenceException, which is caught below and leaves the
                // characteristic unresolved.
                if (m_InInitA2LCharacteristic == false && DataSetup.Firmware != null && DataSetup.Firmware.A2LFile.Project != null)
                {
                    m_InInitA2LCharacteristic = true;
                    Common.A2L.A2LModule module = DataSetup.Firmware.A2LFile.Project.Module;
                    mA2LCharacteristic = (Common.A2L.A2LCharacteristic)module.FindElement(typeof(Common.A2L.A2LCharacteristic), Name);
                    OnA2LCharacteristicChanged();

                    m_InInitA2LCharacteristic = false;
                }
            }
            catch (NullReferenceException)
            {
                // Resets the guard so a later access can try again.
                m_InInitA2LCharacteristic = false;
            }
        }

        protected override void OnCreate()
        {
            // A characteristic resolved before creation is dropped and looked up again. The hook
            // is called directly only when that lookup yields nothing, since a lookup that finds
            // one runs the hook itself.
            if (mA2LCharacteristic != null)
            {
                mA2LCharacteristic = null;
                if (this.A2LCharacteristic == null)
                    OnA2LCharacteristicChanged();
            }
            base.OnCreate();
        }


        public MAT.COM.LabelObserver CreateObserver()
        {
            return null;
        }

        #endregion

    }

    #endregion
}
