/*
 * Wraps one data source, opened from a URL, as a document item that has a display color, a time
 * offset and a link to the domain that owns it. Every constructed instance is kept in a shared
 * static list until it is disposed, so FindDataProvider can map a raw IDataProvider back to its
 * wrapper. The source is loaded only once the item is created or being created, and each load or
 * reopen raises DataProviderChanged and a "DataProvider" property change. References from other
 * document items are saved as a color, index and URL key and resolved back against the domain by
 * color first. Static helpers draw a color swatch and name for list boxes.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Drawing.Design;

using App.Properties;

using Common;
using Common.Framework;
using Common.Framework.Document;
using Common.Framework.ImportExport;
using Common.Framework.Localisation;
using MAT.Data;
using MAT.Document;

#endregion

namespace MAT.Document
{
    [TypeConverter(typeof(DataProviderConverter))]
    [Editor(typeof(DataProviderEditor), typeof(UITypeEditor))]
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(DataProvider))]
    public class DataProvider : DocumentItem
    {
        /// <summary>
        /// Public delegate field raised after each load of the underlying source and each time that
        /// source reports it has opened again.
        /// </summary>
        public EventHandler DataProviderChanged;
        /// <summary>
        /// Transparent means no color has been chosen yet; assigning a domain picks a palette color
        /// only while the color is still Transparent.
        /// </summary>
        private Color mColor = Color.Transparent;
        DataProviderRef mDataProvider = new DataProviderRef( null );
        private string mUrl;
        private IDataProviderDomain mDomain;
        private double mTimeShift;

        public DataProvider()
        {
            lock ( mAllDataProviders )	//	access shared list
                mAllDataProviders.Add( this );
        }

        /// <summary>
        /// Scans every live wrapper under the shared lock and compares the held source by
        /// reference, returning the first match. Returns null for a null argument or when no
        /// wrapper holds that source.
        /// </summary>
        public static DataProvider FindDataProvider( IDataProvider dataSource )
        {
            if ( dataSource == null )
                return null;

            lock ( mAllDataProviders )	//	access shared list
                foreach ( DataProvider dataProvider in mAllDataProviders )
                    if ( dataProvider.IDataProvider == dataSource )
                        return dataProvider;

            return null;
        }

        #region Properties

        [XmlIgnore]
        public IDataProvider IDataProvider { get { return mDataProvider.IDataProvider; } }

        [XmlIgnore]
        public IDataProviderDomain DataProviderDomain
        {
            get { return mDomain; }
            // Setting the same domain again does nothing. Otherwise the domain is stored before a
            // color is picked, because FindUnusedColor counts colors over this domain's providers.
            set
            {
                if (mDomain == value)
                    return;

                mDomain = value;
                if (mColor == Color.Transparent)
                    mColor = this.FindUnusedColor();
            }
        }


        /// <summary>
        /// Returns the first palette color used by the fewest providers in the domain. Round 0
        /// accepts a color no provider uses, round 1 a color used at most once, and so on. The
        /// inner count stops as soon as it passes the round's limit. For example, if the providers
        /// use Black, Red and Black, round 0 returns Blue. If all seven palette colors are used
        /// once, round 0 finds nothing and round 1 returns Black.
        /// </summary>
        private Color FindUnusedColor()
        {
            int samecolor = 0;
            while (true)
            {
                foreach ( Color testColor in mFileColors )
                {
                    int num = 0;
                    foreach (DataProvider provider in mDomain.DataProviders)
                    {
                        if (provider.Color == testColor)
                        {
                            num++;
                            if (num > samecolor)
                                break;
                        }
                    }
                    if (num <= samecolor)
                        return testColor;
                }
                samecolor++;
            }
        }

        [XmlAttribute]
        public string Url
        { 
            get { return mUrl; }
            set
            {
                if (mUrl == value)
                    return;

                // The change runs inside an undo frame with "<notext>" as its label. It reloads
                // the source from the new URL before notifying listeners.
                using (CreateCommandStackFrame("Url", mUrl, "<notext>"))
                {
                    mUrl = value;
                    OpenDataProvider();
                    OnPropertyChanged("Url", mUrl);
                }
            }
        }

        [Category( "Common" )]
        [XmlIgnore]
        [RuntimeProperty]
        public string Name
        {
            // Shows "<no data source>" while no source is loaded, and the source's own name
            // otherwise.
            get
            {
                if( IDataProvider == null )
                    return "<no data source>";
                return IDataProvider.Name;
            }
        }

        [RuntimeProperty]
        [XmlAttribute]
        [Category("Common")]
        public Color Color
        {
            get { return mColor; }
            set
            {
                if (mColor == value)
                    return;

                // The undo label is built from the resource format string and the provider's
                // current name.
                using (CreateCommandStackFrame("Color", mColor, string.Format(Resources.strUndoColorChange, Name)))
                {
                    mColor = value;
                    OnPropertyChanged("Color", mColor);
                }
            }
        }

        [DefaultValue(0.0)]
        [XmlAttribute]
        public double TimeShift 
        {
            get { return mTimeShift; }            
            set
            {
                if (mTimeShift == value)
                    return;
                mTimeShift = value;
            }
        }

        /// <summary>
        /// Shifts the domain's current time by TimeShift, and is 0 without a domain. For example, a
        /// domain time of 10.0 with a shift of 2.5 gives 12.5.
        /// </summary>
        [XmlIgnore]
        public double CurrentTime { get { return mDomain == null ? 0 : mDomain.CurrentTime + mTimeShift; } }

        [XmlIgnore]
        public sRange VisibleTimeRange 
        { 
            // Both ends of the domain's visible range are moved by TimeShift. Without a domain
            // this returns a default-constructed range.
            get 
            {
                if ( mDomain == null )
                    return new sRange();
                sRange range = mDomain.VisibleTimeRange;
                range.Min += mTimeShift;
                range.Max += mTimeShift;
                return range;
            } 
        }

        #endregion

        #region Support for the Data Provider cache

        protected override void Dispose( bool bDisposing )
        {
            // The Disposed check means the item leaves the shared list only on the first dispose.
            // Later calls go straight to the base.
            if ( ! Disposed )
            {
                lock ( mAllDataProviders )	//	access shared list
                {
                    mAllDataProviders.Remove( this );
                }
            }
            base.Dispose( bDisposing );
        }

        /// <summary>
        /// Stores the loaded source in a SmartRef and exposes its Object under the IDataProvider
        /// name.
        /// </summary>
        private class DataProviderRef : SmartRef<IDataProvider>
        {
            internal DataProviderRef( IDataProvider iDataProvider ) : base( iDataProvider )
            {
            }
            internal IDataProvider IDataProvider
            {
                get { return Object; }
                set { Object = value; }
            }
        }

        #endregion

        #region Coloring of files
        /// <summary>
        /// Palette searched in this order by FindUnusedColor.
        /// </summary>
        private static Color[] mFileColors = new Color[]{Color.Black, Color.Red, Color.Blue, Color.Green, Color.Cyan, Color.Magenta, Color.Yellow};
        #endregion

        /// <summary>
        /// Both overloads return null when no source is loaded and otherwise ask the source's
        /// DataElements for the channel.
        /// </summary>
        public MAT.Data.IDataChannel FindChannel( string name )
        {
            if (mDataProvider.IDataProvider == null)
                return null;
            return mDataProvider.IDataProvider.DataElements.FindChannel(name);
        }

        public MAT.Data.IDataChannel FindChannel( MAT.Data.eSpecialChannelKind specialLabelKind )
        {
            if (mDataProvider.IDataProvider == null)
                return null;
            return mDataProvider.IDataProvider.DataElements.FindChannel(specialLabelKind);
        }

        #region DataProviderCollection Serialization Support
        /// <summary>
        /// Stores the URL directly, bypassing the Url setter, so no undo frame or property change
        /// is raised. The source is loaded only if the item is created or being created. Returns
        /// whether a source is held afterwards.
        /// </summary>
        public bool Open( string Url )
        {
            mUrl = Url ;
            OpenDataProvider();
            return IDataProvider != null;
        }

        void OpenDataProvider()
        {
            // Does nothing before creation or without a URL; OnCreate calls this again once the
            // item is created.
            if ( ( Created || Creating ) && Url != null )
            {
                // The Opened handler is moved from the old source to the new one, so a replaced
                // source no longer updates this item.
                if ( mDataProvider.IDataProvider != null )
                    mDataProvider.IDataProvider.Opened -= IDataProvider_Opened;
                mDataProvider.IDataProvider = MATManager.GetDataProvider( Url, Document );
                if ( mDataProvider.IDataProvider != null )
                    mDataProvider.IDataProvider.Opened += IDataProvider_Opened;
                if (DataProviderChanged != null)
                    DataProviderChanged(this, EventArgs.Empty);

                OnPropertyChanged( "DataProvider", mDataProvider.IDataProvider );
            }
        }

        void IDataProvider_Opened(object sender, EventArgs e)
        {
            // a device's data source opens again under its new name
            mUrl = mDataProvider.IDataProvider.Url;
            if (DataProviderChanged != null)
                DataProviderChanged(this, EventArgs.Empty);

            OnPropertyChanged( "DataProvider", mDataProvider.IDataProvider );
        }

        protected override void OnCreate()
        {
            base.OnCreate();
            OpenDataProvider();
        }
        protected override void OnDestroy()
        {
            // Unhooks the handler and drops the source before the base teardown.
            if ( mDataProvider.IDataProvider != null )
                mDataProvider.IDataProvider.Opened -= IDataProvider_Opened;
            mDataProvider.IDataProvider = null;
            base.OnDestroy();
        }
        #endregion

        #region Find Domain support

        /// <summary>
        /// Walks up the object's "Parent" property by reflection until it reaches an
        /// IDataProviderDomain. Returns null when a type has no Parent property or a Parent is
        /// null.
        /// </summary>
        internal static IDataProviderDomain FindDomain(object obj)
        {
            IDataProviderDomain domain = obj as IDataProviderDomain;
            while (domain == null && obj != null)
            {
                PropertyInfo prop = obj.GetType().GetProperty("Parent");
                if (prop == null)
                    return null;
                obj = prop.GetValue(obj,null);
                domain = obj as IDataProviderDomain;
            }
            return domain;
        }
        #endregion

        #region Reference support

        /// <summary>
        /// Builds a key of quoted color, index in the domain (0 without a domain) and URL,
        /// separated by semicolons, such as "\"Red\";2;data.file" when ColorConverter renders the
        /// color as Red.
        /// </summary>
        public static string GetReferenceKey(object referencingObject, object referencedObject)
        {
            DataProvider dataProvider = referencedObject as DataProvider;
            int index = dataProvider.mDomain != null ? dataProvider.mDomain.DataProviders.IndexOf(dataProvider) : 0;
            Color color = dataProvider.Color;
            ColorConverter converter = new ColorConverter();
            return string.Format("\"{0}\";{1};{2}", converter.ConvertToString(color), index, dataProvider.Url);
        }

        /// <summary>
        /// Reads the color from position 1 with its quotes removed, the index from 2 and the URL
        /// from 3, using defaults when the array is shorter. The provider at the saved index is
        /// used if it still has the saved color, otherwise the first provider with that color. If
        /// neither matches, the index match is kept; for example, index 1 holding Blue with no Red
        /// provider left returns providers[1]. Only when the index is out of range does it try
        /// opening the URL, and it falls back to the domain's current provider.
        /// </summary>
        public static object ResolveReferenceKey(object referencingObject, string[] refKey)
        {
            IDataProviderDomain domain = FindDomain(referencingObject);
            if (domain == null)
                return null;
            Color c = refKey.Length >= 2 ? (Color)new ColorConverter().ConvertFromString(refKey[1].Replace("\"", "")) : Color.Transparent;
            int i = refKey.Length >= 3 ? int.Parse(refKey[2]) : -1;
            string u = refKey.Length >= 4 ? refKey[3] : "";
            DataProvider dataProvider = null;
            if (i >= 0 && i < domain.DataProviders.Count)
                dataProvider = domain.DataProviders[i];
            if (dataProvider != null && dataProvider.Color == c)
                return dataProvider;
            foreach (DataProvider provider in domain.DataProviders)
                if (provider.Color == c)
                    return provider;

            if (dataProvider == null && !string.IsNullOrEmpty(u))
            {
                dataProvider = new DataProvider();
                if (!dataProvider.Open(u))
                {
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }

            if (dataProvider == null)
                dataProvider = domain.CurrentDataProvider;

            return dataProvider;
        }
        #endregion

        #region Data Providers cache
        /// <summary>
        /// Shared across threads, so every access takes a lock on the list itself.
        /// </summary>
        private static List<DataProvider> mAllDataProviders = new List<DataProvider>();

        #endregion

        #region List box support
        public Rectangle DrawColorField(Graphics graphics, Rectangle bounds)
        {
            // Draws a 19×12 swatch one pixel in from the left, roughly centred vertically, and
            // returns the space 26 pixels to the right for text. For example, bounds of
            // (0,0,200,17) give a swatch at (1,2) and a text area of (26,2,174,12).
            Rectangle rect = new Rectangle(bounds.X + 1, bounds.Y + (bounds.Height - 13) / 2, 19, 12);
            using (Brush fillBrush = new SolidBrush(mColor))
            {
                graphics.FillRectangle(fillBrush, rect);
                graphics.DrawRectangle(Pens.Black, rect);
            }
            return new Rectangle(bounds.X + 26, rect.Y, bounds.Width - 26, rect.Height);
        }

        /// <summary>
        /// The sender may be a ListBox or a DataProvider. For a list box this draws the background
        /// and focus rectangle, takes the item at e.Index (skipped when the index is negative) and
        /// uses e.ForeColor. For a DataProvider it draws that provider in the system window-text
        /// color.
        /// </summary>
        public static void DrawListboxItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            System.Windows.Forms.ListBox listbox = sender as System.Windows.Forms.ListBox;
            DataProvider fileData = sender as DataProvider;
            if (listbox != null)
            {
                e.DrawBackground();
                if (e.Index >= 0)
                    fileData = listbox.Items[e.Index] as DataProvider;
            }
            if (fileData != null)
            {
                Rectangle textRectangle = fileData.DrawColorField(e.Graphics, e.Bounds);
                using (Brush fontBrush = new SolidBrush(listbox != null ? e.ForeColor : System.Drawing.SystemColors.WindowText))
                {
                    e.Graphics.DrawString(fileData.Name, System.Drawing.SystemFonts.DefaultFont, fontBrush, textRectangle, StringFormat.GenericDefault);
                }
            }
            if (listbox != null)
                e.DrawFocusRectangle();
        }

        #endregion

    }
}
