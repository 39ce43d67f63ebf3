/*
 * Stands in for the missing helper of the text gauges (TextGaugeVisualizer, GroupGaugeVisualizer)
 * that keeps a text per language in the language resources of the firmware package shown by the
 * gauge's workbook (FirmwareLanguageResourceManager, reached through LocalizedStore as
 * "<alias>.<ResourceName>"). A text set on the control is stored under ResourceName for the
 * current language; when the language changes, the stored text is put on the control property
 * marked [FirmwareResource]. When the document sets the first text, a text already stored for the
 * current language wins. Without a resource name or a firmware package the text just stays on
 * the control.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using Common.Framework.Document;
using Common.Framework.Localisation;

using MAT.Document;

namespace MAT.GuiLayer
{
    public class FirmwareResourceHelper
    {
        private Control mControl;
        private IDocumentItem mGauge;
        private string mResourceName;
        private bool mUpdating;
        private bool mValueSet;

        public FirmwareResourceHelper(Control control, IDocumentItem gauge)
        {
            mControl = control;
            mGauge = gauge;
        }

        /// <summary>
        /// The key of the text in the firmware's language resources
        /// </summary>
        public string ResourceName
        {
            set
            {
                mResourceName = value;
                string alias = Alias;
                if (alias == null)
                    return;
                if (string.IsNullOrEmpty(LocalizedStore.GetString(alias)))
                {
                    // A new key starts with the text the control shows
                    foreach (PropertyInfo property in ResourceProperties)
                        LocalizedStore.SetString(alias, property.GetValue(mControl, null) as string ?? string.Empty);
                }
                else
                {
                    CultureChanged();
                }
            }
        }

        /// <summary>
        /// The control's property got a new text: it is stored for the current language
        /// </summary>
        public void Set(string property, string value)
        {
            if (mUpdating)
                return;
            string alias = Alias;
            if (alias != null)
            {
                string stored = LocalizedStore.GetString(alias);
                if (!mValueSet && !string.IsNullOrEmpty(stored))
                    value = stored;
                else if (value != stored)
                    LocalizedStore.SetString(alias, value ?? string.Empty);
            }
            mValueSet = true;
            SetProperty(Array.Find(StringProperties, p => p.Name == property), value);
        }

        /// <summary>
        /// Puts the text of the current language on the marked properties
        /// </summary>
        public void CultureChanged()
        {
            string alias = Alias;
            if (alias == null)
                return;
            string text = LocalizedStore.GetString(alias);
            if (string.IsNullOrEmpty(text))
                return;
            foreach (PropertyInfo property in ResourceProperties)
                SetProperty(property, text);
        }

        /// <summary>
        /// "<alias of the firmware's language resources>.<ResourceName>", or null without a
        /// resource name or a firmware package
        /// </summary>
        private string Alias
        {
            get
            {
                if (string.IsNullOrEmpty(mResourceName))
                    return null;
                Workbook workbook = FindWorkbook(mGauge);
                if (workbook == null || workbook.CurrentFirmwareInformation == null)
                    return null;
                // The firmware registers its language resources under the alias such a manager
                // gets for the package; this one only tells the alias and is not used otherwise
                FirmwareLanguageResourceManager resources = new FirmwareLanguageResourceManager(workbook.CurrentFirmwareInformation);
                return string.Format("{0}.{1}", resources.Alias, mResourceName);
            }
        }

        private static Workbook FindWorkbook(IDocumentItem item)
        {
            for (; item != null; item = item.Parent)
            {
                if (item is Workbook)
                    return item as Workbook;
            }
            return null;
        }

        private PropertyInfo[] StringProperties
        {
            get
            {
                return Array.FindAll(mControl.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance),
                    property => property.PropertyType == typeof(string) && property.GetIndexParameters().Length == 0);
            }
        }

        /// <summary>
        /// The control's properties marked [FirmwareResource]
        /// </summary>
        private PropertyInfo[] ResourceProperties
        {
            get
            {
                return Array.FindAll(StringProperties,
                    property => Attribute.IsDefined(property, typeof(FirmwareResourceAttribute), true));
            }
        }

        private void SetProperty(PropertyInfo property, string value)
        {
            if (property == null || !property.CanWrite || !property.CanRead)
                return;
            if (property.GetValue(mControl, null) as string == value)
                return;
            mUpdating = true;
            try
            {
                property.SetValue(mControl, value, null);
            }
            finally
            {
                mUpdating = false;
            }
        }
    }
}
