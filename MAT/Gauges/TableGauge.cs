/*
 * Describes a table gauge bound to a data element, with a column sizing mode, a table alignment
 * and an array of column widths. UpdateCellWidths sizes the widths array from the bound value when
 * that value is an array: one entry per element in Individual mode, and a single shared entry
 * otherwise. It runs when the channel changes and when the sizing mode changes. CellWidths
 * serializes the array as a semicolon-separated string. SetCellWidth and GetCellWidth map every
 * column to entry 0 unless the mode is Individual.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using MAT.Document;
using App.Properties;
using MAT.Gauges;
using System.ComponentModel.Design;
using Common.Framework.Localisation;
using Common;

namespace MAT.Gauges
{
    [LocalizedObject("App.MAT.Document.DocumentItems", typeof(TableGauge))]
    public class TableGauge : MAT.Gauges.DataElementGauge
    {
        #region Construction
        public TableGauge()
            :base()
        {
            // The caption height is taken from the current application settings.
            CaptionHeight = Settings.Current.Table_CaptionHeight;
        }
        #endregion

        #region Member Fields

        // default size constants
        private const int cDefaultCellWidth = 50;

        // column widths
        private int[] mCellWidths;

        #endregion

        #region Properties

        #region Appearance

        [RuntimeProperty]
        [DefaultValue(eColumnSize.Auto)]
        [XmlAttribute]
        [Category("Gauge")]
        public eColumnSize ColumnSizeMode
        {
            get { return mColumnSizeMode; }
            set
            {
                if (mColumnSizeMode != value)
                {
                    using (CreateCommandStackFrame("ColumnSizeMode", mColumnSizeMode, ""))
                    {
                        mColumnSizeMode = value;
                        // The widths are resized before both notifications, so CellWidths already
                        // reflects the new mode when it is announced; it is announced because its
                        // string depends on the mode.
                        UpdateCellWidths();
                        OnPropertyChanged("ColumnSizeMode", mColumnSizeMode);
                        OnPropertyChanged("CellWidths", null);
                    }
                }
            }
        }

        #endregion

        #region Layout

        private TableGauge.eColumnSize mColumnSizeMode;

        [DefaultValue("eTableAlignment.Horizontal")]
        [Category("Gauge")]
        [XmlElement]
        [RuntimeProperty]
        public eTableAlignment TableAlignment
        {
            get { return mTableAlignment; }
            set
            {
                if (mTableAlignment != value)
                {
                    using (CreateCommandStackFrame("TableAlignment", mTableAlignment, Resources.strUndoTableAlignmentChanged))
                    {
                        mTableAlignment = value;
                        OnPropertyChanged("TableAlignment", mTableAlignment);
                    }
                }
            }
        }

        private eTableAlignment mTableAlignment;

        #endregion

        #region Wenn's DesignMode gibt

        [DefaultValue("50")]
        [XmlElement]
        public string CellWidths
        {
            get
            {
                // Auto mode and an unallocated array both report the default "50", whatever the
                // array holds.
                if (mCellWidths == null || mColumnSizeMode == eColumnSize.Auto)
                    return cDefaultCellWidth.ToString();
                System.Text.StringBuilder sb = new System.Text.StringBuilder(mCellWidths.Length * 4); //avg/approx
                foreach (int width in mCellWidths)
                    sb.AppendFormat("{0}{1}", sb.Length == 0 ? "" : ";", width);
                return sb.ToString();
            }
            set
            {
                using (CreateCommandStackFrame("CellWidths", CellWidths, Resources.strUndoColumnWidthChanged))
                {
                    String[] widths = value.Split(';');
                    // A missing array is created with one slot per entry in the string. Otherwise
                    // its length is kept, extra entries are ignored, and slots without an entry
                    // keep their values.
                    if (mCellWidths == null)
                        mCellWidths = new int[widths.Length];
                    for (int i = 0; i < Math.Min(widths.Length, mCellWidths.Length); i++)
                    {
                        // A failed parse leaves 0 in the slot through the out argument, which the
                        // next check turns into 50; a successfully parsed 0 is kept. For example,
                        // "60;abc" written into a two-slot array gives {60, 50}.
                        if (!int.TryParse(widths[i], out mCellWidths[i]))
                            if (mCellWidths[i] == 0)
                                mCellWidths[i] = cDefaultCellWidth;
                    }
                    OnPropertyChanged("CellWidths", null);
                }
            }
        }

        public void SetCellWidth(int column, int Width)
        {
            // Outside Individual mode every column shares slot 0.
            if (mColumnSizeMode != eColumnSize.Individual)
                column = 0;
            // A missing array is created with a single slot, which holds the shared width.
            if (mCellWidths == null)
                mCellWidths = new int[1];
            if (mCellWidths[column] != Width)
            {
                // The frame receives the CellWidths string from before the slot is written.
                using (CreateCommandStackFrame("CellWidths", CellWidths, Resources.strUndoColumnWidthChanged))
                {
                    mCellWidths[column] = Width;
                    OnPropertyChanged("CellWidths", null);
                }
            }
        }

        public int GetCellWidth(int column)
        {
            if (mColumnSizeMode != eColumnSize.Individual)
                column = 0;
            // The array must already exist, set up by UpdateCellWidths, SetCellWidth or the
            // CellWidths setter.
            return mCellWidths[column];
        }
        #endregion

        #endregion

        #region Logic

        protected override void OnChannelChanged()
        {
            // The widths are resized for the newly bound value before the base handling runs.
            UpdateCellWidths();
            base.OnChannelChanged();
        }

        private void UpdateCellWidths()
        {
            IValueGetArray arrayValue = this.Value as IValueGetArray;
            // Values that are not arrays leave the widths as they are.
            if (arrayValue == null)
                return;
            int defaultWidth = cDefaultCellWidth;
            int oldWidthsCount = 0;
            int widthsCount = mColumnSizeMode == eColumnSize.Individual ? arrayValue.Length : 1;
            if (mCellWidths == null)
                mCellWidths = new int[widthsCount];
            else
            {
                oldWidthsCount = mCellWidths.Length;
                if (oldWidthsCount == 1)
                    defaultWidth = mCellWidths[0];//keep the size of the old width (for smooth transition between partable modes)
                // Array.Resize keeps existing entries and truncates when shrinking. For example,
                // going from a single width of 80 to Individual mode with three elements yields
                // {80, 80, 80}, while going from three widths to one keeps only the first.
                Array.Resize<int>(ref mCellWidths, widthsCount);
            }
            // Only slots added by the resize are filled. When the array shrinks, oldWidthsCount is
            // at least the new length and the loop does nothing.
            for (int i = oldWidthsCount; i < mCellWidths.Length; i++)
                mCellWidths[i] = defaultWidth;
        }


        #endregion

        #region Nested Types

        // size mode
        public enum eColumnSize
        {
            Auto,
            Same,
            Individual,
        }

        #endregion
    }
}
