using System;

namespace Common.Framework.Document
{
    /// <summary>
    /// This class helps with initializing a control that encapsulated a DocumentItem.
    /// It copies over the values for all simple types when the control becomes visible and subscribes to the
    /// PropertyChange event to forward all value changes to the visual representationparent
    /// </summary>
    public sealed class PropertyValueHelper
    {
        #region Behaviour
        /// <summary>
        /// Bevahiour
        /// </summary>
        [Flags]
        public enum Behaviour
        {
            /// <summary>
            /// Default value copies over all properties and asserts, when it cannot find a setter for a corresponding proeprty
            /// </summary>
            Default = 0,
            /// <summary>
            /// NoAssert will not assert, when it cannot find a property setter for a corresponding property
            /// </summary>
            NoAssert = 0x1
        }
        #endregion

        private IDocumentItem mDocumentItem;
        private bool mInitialized;
        private System.Windows.Forms.Control mControl;
        private Behaviour mBehaviour = Behaviour.Default;
        private string[] mIgnoreProperties;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="control"></param>
        /// <param name="documentItem"></param>
        public PropertyValueHelper(System.Windows.Forms.Control control, IDocumentItem documentItem )
        {
            Initialize(control, documentItem);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="control"></param>
        /// <param name="documentItem"></param>
        /// <param name="behaviour"></param>
        public PropertyValueHelper(System.Windows.Forms.Control control, IDocumentItem documentItem, Behaviour behaviour)
        {
            mBehaviour = behaviour;
            Initialize(control, documentItem);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="control"></param>
        /// <param name="documentItem"></param>
        private void Initialize(System.Windows.Forms.Control control, IDocumentItem documentItem)
        {
            mControl = control;
            mDocumentItem = documentItem;

            mDocumentItem.PropertyChanged += new
                System.ComponentModel.PropertyChangedEventHandler(mDocumentItem_PropertyChanged);
            mControl.VisibleChanged += new EventHandler(mControl_VisibleChanged);
            mControl.ParentChanged += new EventHandler(mControl_ParentChanged);
            mControl.HandleDestroyed += new EventHandler(mControl_HandleDestroyed);
        }

        /// <summary>
        /// mControl_ParentChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mControl_ParentChanged(object sender, EventArgs e)
        {
            mControl_VisibleChanged(sender, e);
        }

        /// <summary>
        /// IsInitialized
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                return mInitialized;
            }
        }

        /// <summary>
        /// mControl_VisibleChanged
        /// </summary>
        /// <param name="sender"></param>
        private void mControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!mInitialized)
            {
                if (mControl.Parent != null && mControl.Parent.Visible)
                {
                    CopyPropertyValues(mControl, mDocumentItem, mIgnoreProperties);
                    mInitialized = true;
                }
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            mDocumentItem.PropertyChanged -= new
                System.ComponentModel.PropertyChangedEventHandler(mDocumentItem_PropertyChanged);
            mControl.VisibleChanged -= new EventHandler(mControl_VisibleChanged);
            mControl.HandleDestroyed -= new EventHandler(mControl_HandleDestroyed);
            mControl.ParentChanged -= new EventHandler(mControl_ParentChanged);
        }

        /// <summary>
        /// IgnoreProperties
        /// </summary>
        public string[] IgnoreProperties
        {
            get
            {
                return mIgnoreProperties;
            }
            set
            {
                mIgnoreProperties = value;
            }
        }

        /// <summary>
        /// mControl_HandleDestroyed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mControl_HandleDestroyed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// mDocumentItem_PropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void mDocumentItem_PropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            ItemPropertyChangedEventArgs e = eventArgs as ItemPropertyChangedEventArgs;
            var property = mDocumentItem.GetType().GetProperty(eventArgs.PropertyName);
            if (e != null)
            {
                Type type = property != null ? property.PropertyType : (e.Value != null ? e.Value.GetType() : null);
                SetPropertyValue(mControl, e.PropertyName, e.Value, type, mIgnoreProperties);
            }
        }

        /// <summary>
        /// IgnoreProperty
        /// </summary>
        /// <param name="ignoreProperties"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        static bool IgnoreProperty(string[] ignoreProperties, string propertyName)
        {
            if (ignoreProperties != null)
            {
                for (int i = 0; i < ignoreProperties.Length; i++)
                {
                    if (String.Compare(
                        propertyName, ignoreProperties[i], true) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// SetPropertyValue
        /// </summary>
        /// <param name="o"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="ignoreProperties"></param>
        /// <returns></returns>
        public static bool SetPropertyValue(object o, string propertyName, object value, Type type, string[] ignoreProperties)
        {
            if (IgnoreProperty(ignoreProperties, propertyName))
            {
                return true;
            }
            System.Reflection.PropertyInfo property;
            System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            if (type != null)
            {
                property = o.GetType().GetProperty(propertyName, bindingFlags,
                                null, type, new Type[0], null);
            }
            else
            {
                property = o.GetType().GetProperty(propertyName, bindingFlags);
            }
            if (property == null)
            {
                return false;
            }
            if (!property.CanWrite)
            {
                return true;
            }
            property.SetValue(o, value, null);
            return true;
        }

        /// <summary>
        /// CopyPropertyValues
        /// </summary>
        /// <param name="destObject"></param>
        /// <param name="sourceObject"></param>
        /// <param name="ignoreProperties"></param>
        public static void CopyPropertyValues(object destObject, object sourceObject, string[] ignoreProperties)
        {
            System.Reflection.PropertyInfo[] sourceProperties = sourceObject.GetType().GetProperties();
            for (int i = sourceProperties.Length - 1; i >= 0; i--)
            {
                System.Reflection.PropertyInfo sourceProperty = sourceProperties[i];
                if (sourceProperty.CanWrite && !sourceProperty.IsDefined(typeof(PropertyValueHelperIgnoreAttribute), true) &&
                    !IgnoreProperty(ignoreProperties, sourceProperty.Name))
                {
                    System.Reflection.PropertyInfo destProperty = destObject.GetType().
                        GetProperty(sourceProperty.Name,
                            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Public, null, sourceProperty.PropertyType, Type.EmptyTypes, null);

                    if (destProperty != null && destProperty.CanWrite)
                    {
                        destProperty.SetValue(destObject, sourceProperty.GetValue(sourceObject, null), null);
                    }
                }
            }
        }
    }
}
