/*
 * Holds the pages and messages of a display, tied to a firmware either directly or through a
 * device instance, from which it takes its display limits and size. Both lists are registered with
 * the document base so that each add goes through OnAddItem, which refuses items beyond the
 * firmware's page or message limit. Data elements are built lazily from the firmware A2L
 * measurements, plus ECU labels from a separately chosen A2L file; changing that file name drops
 * the cached file and rebuilds only the ECU labels. A singleton palette of 96 named colors, a
 * name-based converter for them, and a key lookup on the data elements complete the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

using Common;
using Common.A2L;
using Common.Collections;
using Common.Controls;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;

using MAT.Data;

namespace MAT.Document
{
    /// <summary>
    /// Defines a display, which in essence lets you render display definitions to a GDU and let's you change values on the device.
    /// </summary>
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(MAT.Document.Display))]
    [ExportToFile(typeof(MAT.Document.Display), "MAT.FileType_Display", "*.matdis")]
    public class Display : DocumentBase
    {
        /// <summary>
        /// Creates a new display.
        /// </summary>
        public Display()
        {
            // Registering lets the base send add events for these lists through OnAddItem; Dispose
            // unregisters them with the same mode.
            RegisterList(mPages, eSmartListRegisterMode.Multiple);
            RegisterList(mMessages, eSmartListRegisterMode.Multiple);
        }

        /// <summary>
        /// Called to destroy this instance
        /// </summary>
        protected override void Dispose(bool bDisposing)
        {
            // Unregistering happens only on the first Dispose, while base.Dispose runs on every
            // call.
            if (!Disposed)
            {
                UnregisterList(mPages, eSmartListRegisterMode.Multiple);
                UnregisterList(mMessages, eSmartListRegisterMode.Multiple);
            }

            base.Dispose(bDisposing);
        }

        protected override void OnCreate()
        {
            // A newly created display always gets at least one empty page.
            if (Pages.Count == 0)
                Pages.Add(new DisplayPage());

            base.OnCreate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Disposing and nulling the cached elements means a later DataElements read would
            // build them again from scratch.
            if (mDataElements != null)
            {
                mDataElements.DisposeAll();
                mDataElements = null;
            }
        }

        protected override void OnDelete()
        {
            // Only a display owned directly by a firmware destroys its workbook and removes itself
            // from Firmware.Displays; under a device instance OnCanDelete already cancels
            // deletion.
            if (Parent == Firmware)
            {
                if (DisplayWorkbook != null)
                    DisplayWorkbook.Destroy();

                Firmware.Displays.Remove(this);
            }

            base.OnDelete();
        }

        protected override bool OnAddItem(ISmartList list, SmartListEventArgs e)
        {
            if (list == mPages)
            {
                // The limit applies only with a parent and firmware display info, and a MaxPages
                // of zero or less means no limit; when exceeded, an error is logged and false is
                // returned without calling the base.
                if ((Parent != null) && (DisplayInfo != null) && (DisplayInfo.MaxPages > 0) && (list.Count > DisplayInfo.MaxPages))
                {
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, App.Properties.Resources.strDisplay,
                                       String.Format(App.Properties.Resources.strDisplayMaxPages, DisplayInfo.MaxPages));
                    return false;
                }
            }
            else
            {
                // The same rule as for pages, using MaxMessages for the message list.
                if ((list == mMessages) && (Parent != null) && (DisplayInfo != null) && (DisplayInfo.MaxMessages > 0) && (list.Count > DisplayInfo.MaxMessages))
                {
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, App.Properties.Resources.strDisplay,
                                       String.Format(App.Properties.Resources.strDisplayMaxMessages, DisplayInfo.MaxMessages));
                    return false;
                }
            }
            return base.OnAddItem(list, e);
        }

        /// <summary>
        /// The display workbook this display was extracted from (or null)
        /// </summary>
        [XmlIgnore]
        public DisplayWorkbook DisplayWorkbook
        {
            get { return mDisplayWorkbook; }
            set
            {
                // A new workbook clears both selections, so the previous page and message also get
                // their Selected flags reset through the setters.
                mDisplayWorkbook = value;
                SelectedPage = null;
                SelectedMessage = null;
            }
        }

        /// <summary>
        /// The firmware this display belongs to
        /// </summary>
        [XmlIgnore]
        public virtual DisplayFirmware Firmware
        {
            get
            {
                // Resolves the firmware directly from a DisplayFirmware parent, or one level up
                // through a DisplayDeviceInstance; any other parent gives null.
                if (Parent is DisplayFirmware)
                    return Parent as DisplayFirmware;

                if (Parent is DisplayDeviceInstance)
                    return (Parent as DisplayDeviceInstance).Firmware;

                return null;
            }
        }

        /// <summary>
        /// The pages that belong to this display
        /// </summary>
        [XmlArray]
        [ImportFromFile(typeof(MAT.Document.DisplayPage))]
        public SmartList<MAT.Document.DisplayPage> Pages
        {
            get { return mPages; }
        }

        /// <summary>
        /// The messages that belong to this display
        /// </summary>
        [XmlArray]
        [ImportFromFile(typeof(MAT.Document.DisplayMessage))]
        public SmartList<MAT.Document.DisplayMessage> Messages
        {
            get { return mMessages; }
        }

        /// <summary>
        /// The currently selected page (or null, if none is selected)
        /// </summary>
        [XmlIgnore]
        public MAT.Document.DisplayPage SelectedPage
        {
            get { return mSelectedPage; }
            set
            {
                // Assigning the current value does nothing; otherwise the old item is deselected,
                // the new one selected, and the change raised, so null simply clears the
                // selection.
                if (mSelectedPage == value)
                    return;

                if (mSelectedPage != null)
                    mSelectedPage.Selected = false;

                mSelectedPage = value;

                if (mSelectedPage != null)
                    mSelectedPage.Selected = true;

                OnPropertyChanged("SelectedPage", mSelectedPage);
            }
        }

        /// <summary>
        /// The currently selected message (or null, if none is selected)
        /// </summary>
        [XmlIgnore]
        public MAT.Document.DisplayMessage SelectedMessage
        {
            get { return mSelectedMessage; }
            set
            {
                if (mSelectedMessage == value)
                    return;

                // Same pattern as SelectedPage, applied to messages.
                if (mSelectedMessage != null)
                    mSelectedMessage.Selected = false;

                mSelectedMessage = value;

                if (mSelectedMessage != null)
                    mSelectedMessage.Selected = true;

                OnPropertyChanged("SelectedMessage", mSelectedMessage);
            }
        }

        public A2LMegaModuleIfDataDisplay DisplayInfo
        {
            get
            {
                if (Firmware == null)
                    return null;
                return Firmware.IfDataDisplay;
            }
        }

        public Size Size
        {
            get
            {
                // Without firmware display info the size falls back to the first page's bounds, or
                // to 400 by 240 when there are no pages.
                if (DisplayInfo == null)
                {
                    if (Pages.Count > 0)
                        return Pages[0].Bounds.Size;
                    return new Size(400, 240);
                }
                return DisplayInfo.Size;
            }
        }

        /// <summary>
        /// The file name of the a2l file needed for virtual display usage
        /// </summary>
        [RuntimeProperty]
        [DefaultValue("")]
        [Editor(typeof(A2LFileNameEditor), typeof(UITypeEditor))]
        [XmlAttribute]
        [Category("Common")]
        public string EcuA2lFilename
        {
            get { return mEcuA2lFilename; }
            set
            {
                if (mEcuA2lFilename == value)
                    return;

                // The change is recorded in a command stack frame with the old value; afterwards
                // the cached file is cleared so that CreateEcuLabels reloads it through
                // EcuA2lFile.
                using (CreateCommandStackFrame("EcuA2lFilename", mEcuA2lFilename, "TODO:Text"))
                {
                    mEcuA2lFilename = value;

                    mEcuA2lFile = null;
                    CreateEcuLabels();

                    OnPropertyChanged("EcuA2lFilename", mEcuA2lFilename);
                    // EcuA2lFile is reported as changed too, because its value now depends on the
                    // new file name.
                    OnPropertyChanged("EcuA2lFile", null);
                }
            }
        }

        /// <summary>
        /// The definition of the a2l file needed for virtual display usage
        /// </summary>
        [XmlIgnore]
        public A2LFile EcuA2lFile
        {
            get
            {
                // The file loads once on first read and stays cached until the file name changes;
                // an empty name or a document being destroyed gives null without loading.
                if ((mEcuA2lFile == null) && (!String.IsNullOrEmpty(mEcuA2lFilename)) && (!Document.Destroying))
                    mEcuA2lFile = A2LLoader.Load(mEcuA2lFilename);
                return mEcuA2lFile;
            }
        }

        /// <summary>
        /// The display elements
        /// </summary>
        [XmlIgnore]
        public MAT.Document.DisplayDataElements DataElements
        {
            get
            {
                try
                {
                    // Built only when the firmware and its A2L project exist; until then it stays
                    // null and every read tries again. Exceptions are logged rather than thrown,
                    // and the getter returns whatever mDataElements holds.
                    if ((mDataElements == null) && (Firmware != null) && (Firmware.A2LFile != null) && (Firmware.A2LFile.Project != null))
                    {
                        A2LMeasurement[] measurements = Firmware.A2LFile.Project.Module.FindAll<A2LMeasurement>();

                        mDataElements = new DisplayDataElements(this);
                        // Capacity fits only the firmware measurements; ECU labels added
                        // afterwards can grow the list past it.
                        mDataElements.Capacity = measurements.Length;

                        /* Create measurements from the firmware's a2l file */
                        foreach (A2LMeasurement measurement in measurements)
                        {
                            IDataElement me = new MAT.Document.DisplayGDUDataElement(measurement, null);
                            mDataElements.Add(me);
                        }

                        /* Create labels from the firmware's ecu a2l file */
                        CreateEcuLabels();
                    }
                }
                catch (Exception ex)
                {
                    LogEntry.Create(LogEntry.eLogKind.Error, 0, App.Properties.Resources.strDisplay, ex.Message);
                }
                return mDataElements;
            }
        }

        /// <summary>
        /// Rebuilds only the DisplayECUDataElement entries, leaving firmware measurements in place,
        /// and does nothing until DataElements has been built.
        /// </summary>
        private void CreateEcuLabels()
        {
            if (mDataElements == null)
                return;

            // If the plugin is currently showing this collection, it is detached during the
            // rebuild and reattached at the end so it sees the final list.
            bool bRefresh = MATPlugin.PlugIn.CurrentDataElements == mDataElements;
            if (bRefresh)
                MATPlugin.PlugIn.CurrentDataElements = null;

            // Remove all ECU labels
            for (int n = mDataElements.Count - 1; n >= 0; n--)
            {
                // Walking from the end keeps the remaining indices valid while entries are
                // removed.
                IDataElement de = mDataElements[n];
                if (de is MAT.Document.DisplayECUDataElement)
                    mDataElements.RemoveAt(n);
            }

            if (EcuA2lFile != null)
            {
                try
                {
                    // A measurement whose element cannot be constructed is skipped; a
                    // NullReferenceException from a missing project or module stops adding ECU
                    // labels but still lets the plugin be reattached.
                    foreach (A2LMeasurement measurement in EcuA2lFile.Project.Module.FindAll<A2LMeasurement>())
                    {
                        try
                        {
                            IDataElement me = new MAT.Document.DisplayECUDataElement(measurement, null);
                            mDataElements.Add(me);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (NullReferenceException)
                {
                }
            }
            if (bRefresh)
                MATPlugin.PlugIn.CurrentDataElements = mDataElements;
        }

        protected override void OnCanDelete(Common.CancelEventArgs e)
        {
            // A display under a device instance can never be deleted; the base check is not
            // consulted.
            if (Parent is MAT.Document.DisplayDeviceInstance)
            {
                e.Cancel = true;
                return;
            }

            base.OnCanDelete(e);
        }

        public override bool CanPaste(Type pasteType)
        {
            // Pages and messages can always be pasted here; other types are accepted if the parent
            // item or the base accepts them.
            if (typeof(MAT.Document.DisplayPage).IsAssignableFrom(pasteType))
                return true;
            if (typeof(MAT.Document.DisplayMessage).IsAssignableFrom(pasteType))
                return true;
            if (Parent is DocumentItem)
            {
                if ((Parent as DocumentItem).CanPaste(pasteType))
                    return true;
            }

            return base.CanPaste(pasteType);
        }

        public override bool Paste(object pasteObject)
        {
            if (pasteObject is MAT.Document.DisplayPage)
            {
                // Adding through the lists still goes through OnAddItem and its page and message
                // limits.
                Pages.Add(pasteObject as MAT.Document.DisplayPage);
                return true;
            }
            else if (pasteObject is MAT.Document.DisplayMessage)
            {
                Messages.Add(pasteObject as MAT.Document.DisplayMessage);
                return true;
            }
            // Objects this display does not take are offered to the parent item before the base.
            if (Parent is DocumentItem)
            {
                if ((Parent as DocumentItem).Paste(pasteObject))
                    return true;
            }

            return base.Paste(pasteObject);
        }

        internal class A2LFileNameEditor : UITypeEditor
        {
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Opens the file dialog; cancelling returns the current value, so the property is
                // left unchanged.
                return SelectA2lFile(value as string);
            }
            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }

            public static string SelectA2lFile(string currentFile)
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    // A null current file is shown as an empty name.
                    dialog.FileName = currentFile ?? String.Empty;
                    dialog.Filter = App.Properties.Resources.strOpenA2lFileFilter;
                    dialog.DefaultExt = App.Properties.Resources.strOpenA2LFileDefaultExt;
                    dialog.Title = App.Properties.Resources.strOpenA2LFileCaption;

                    if (!String.IsNullOrEmpty(dialog.FileName))
                    {
                        try
                        {
                            // Starts in the current file's folder; an invalid path is ignored and
                            // the dialog keeps its default folder.
                            dialog.InitialDirectory = Path.GetDirectoryName(dialog.FileName);
                        }
                        catch
                        {
                        }
                    }

                    // The dialog is shown through the main view rather than directly.
                    if (MATProject.MATPlugin.MainView.ShowFileDialog(dialog) != DialogResult.OK)
                        return currentFile;

                    return dialog.FileName;
                }
            }
        }

        private DisplayWorkbook mDisplayWorkbook;
        private SmartList<MAT.Document.DisplayPage> mPages = new SmartList<MAT.Document.DisplayPage>();
        private MAT.Document.DisplayPage mSelectedPage;
        private SmartList<MAT.Document.DisplayMessage> mMessages = new SmartList<MAT.Document.DisplayMessage>();
        private MAT.Document.DisplayMessage mSelectedMessage;
        private A2LFile mEcuA2lFile;
        private MAT.Document.DisplayDataElements mDataElements;
        private string mEcuA2lFilename = String.Empty;
    }

    /// <summary>
    /// A collection of display colors, based on the 16 basic and sub colors
    /// </summary>
    public class DisplayColors : PaletteColors
    {
        /// <summary>
        /// Provides access to the one and only instance of this object
        /// </summary>
        public static DisplayColors Instance
        {
            get { return s_Instance; }
        }

        /// <summary>
        /// Looks the name up in the singleton palette; names are either a default color name such
        /// as "Black" or a shade name such as "Red-3".
        /// </summary>
        public static DisplayColor Find(string name)
        {
            return Instance[name];
        }

        //Common Colors
        public static DisplayColor Black
        {
            get { return Instance["Black"]; }
        }

        public static DisplayColor White
        {
            get { return Instance["White"]; }
        }

        public static DisplayColor Blue
        {
            get { return Instance["Blue"]; }
        }

        public static DisplayColor Red
        {
            get { return Instance["Red"]; }
        }

        public static DisplayColor Green
        {
            get { return Instance["Green"]; }
        }

        /// <summary>
        /// These 16 entries become palette indices 0 to 15, each named after its Color name, which
        /// the Black, White, Blue, Red and Green properties rely on.
        /// </summary>
        static private Color[] DefaultColors = new Color[] 
        {
            Color.Black,
            Color.DarkRed,
            Color.DarkGreen,
            Color.DarkBlue,
            Color.DarkGoldenrod,
            Color.DarkMagenta,
            Color.DarkCyan,
            Color.DarkGray,
            Color.LightGray, 
			Color.Red, 
			Color.Green, 
			Color.Blue, 
			Color.Yellow, 
			Color.Magenta, 
			Color.Cyan, 
			Color.White,
        };

        static private Color[] BaseColors = new Color[] { Color.Gray, Color.Yellow, Color.Red, Color.FromArgb(0, 255, 0), Color.Blue, Color.Cyan, Color.Magenta, Color.Orange };
        /// <summary>
        /// These names run parallel to BaseColors by index and become the prefixes of the shade
        /// names.
        /// </summary>
        static private string[] BaseColorNames = new string[] { "Gray", "Yellow", "Red", "Green", "Blue", "Cyan", "Magenta", "Color.Orange" };

        /// <summary>
        /// The static initializer runs after the color arrays above, since the constructor reads
        /// them.
        /// </summary>
        static private DisplayColors s_Instance = new DisplayColors();

        private DisplayColors()
            : base(BaseColors.Length, 12)
        {
            // Count is used as the index, so each color's index equals its position in the
            // palette.
            for (int n = 0; n < DefaultColors.Length; n++)
            {
                Add(new DisplayColor(Count, DefaultColors[n], DefaultColors[n].Name));
            }

            // Ten shade rows times eight base colors adds 80 entries, indices 16 to 95, named from
            // "Gray-1" to "Color.Orange-10".
            for (int hue = 0; hue < 10; hue++)
            {
                for (int basecolor = 0; basecolor < BaseColors.Length; basecolor++)
                {
                    HSBColor c = HSBColor.FromColor(BaseColors[basecolor]);


                    // Gray gets brightness (hue+2)*255/12, from 42.5 at hue 0 to 233.75 at hue 9.
                    // Other colors darken for hue 0 to 4 with brightness (hue+1)*255/6, e.g.
                    // "Red-3" at 127.5; hue 5 keeps the pure base color; hue 6 to 9 lower
                    // saturation to (10-hue)*255/6, from 170 down to 42.5.
                    if (basecolor == 0)
                        c.B = (hue + 2) * 255f / 12f;
                    else if (hue < 5)
                        c.B = (hue + 1) * 255f / 6f;
                    else if (hue > 5)
                        c.S = (10 - hue) * 255f / 6f;
                    Add(new DisplayColor(Count, c.Color, String.Format("{0}-{1}", BaseColorNames[basecolor], hue + 1)));
                }
            }
        }

        /// <summary>
        /// The cast returns null for any entry that is not a DisplayColor.
        /// </summary>
        public DisplayColor this[string name] { get { return base.Find(name) as DisplayColor; } }
    }

    /// <summary>
    /// Provides the DisplayColor converter for use with the various grid types (widgets)
    /// </summary>
    public class DisplayColorConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Strings are resolved by palette name, the reverse of ConvertTo, so colors round-trip
            // through their names.
            if (value is string)
                return DisplayColors.Find(value as string);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null color becomes an empty string; any other value is written as its palette
                // name.
                if (value == null)
                    return String.Empty;
                return (value as DisplayColor).Name;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Represents a color for display
    /// </summary>
    [TypeConverter(typeof(DisplayColorConverter))]
    public class DisplayColor : PaletteColor
    {
        public DisplayColor(int index, Color color, string name)
            : base(index, color, name)
        {
        }
    }

    /// <summary>
    /// A collection of data elements that made up the display
    /// </summary>
    public class DisplayDataElements : DataElementsBase
    {
        public readonly MAT.Document.Display Display;

        public DisplayDataElements(MAT.Document.Display display)
        {
            Display = display;
        }

        public override Firmware Firmware
        {
            get
            {
                // The firmware is always taken from the owning display, so it follows that
                // display's parent.
                return Display.Firmware;
            }
        }

        public override int IndexOf(string key)
        {
            // Keys have the form "source\label", split only at the first backslash, so "ECU\a\b"
            // gives source "ECU" and label "a\b"; a key with no backslash has an empty source.
            string[] split = key.Split(new char[] { '\\' }, 2);
            string source;
            string label;
            if (split.Length == 1)
            {
                source = String.Empty;
                label = split[0];
            }
            else
            {
                source = split[0];
                label = split[1];
            }

            // The base lookup may land anywhere inside a run of elements sharing the label, so it
            // walks back to the run's start; this relies on equal labels being adjacent.
            int n = base.IndexOf(label);
            if (n >= 0)
            {
                // The search finds any element of that label: the sources are tried from its first
                // element to its last
                while (n > 0 && this[n - 1].Name == label)
                {
                    n--;
                }
                for (; n < Count && this[n].Name == label; n++)
                {
                    MAT.Document.DisplayDataElement de = this[n] as MAT.Document.DisplayDataElement;
                    // An empty source takes the first element of the run; otherwise the first one
                    // whose Source matches, ignoring case, and -1 if none matches or the label is
                    // absent.
                    if (String.IsNullOrEmpty(source))
                    {
                        return n;
                    }
                    else if (String.Compare(source, de.Source, true) == 0)
                    {
                        return n;
                    }
                }
            }
            return -1;
        }
    }
}
