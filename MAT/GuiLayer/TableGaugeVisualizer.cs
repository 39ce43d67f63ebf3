/*
 * Stands in for the missing visualizer of the TableGauge: a LabelVisualizer that shows the values
 * of an array label in a grid, headed by the element headers of the label. With the horizontal
 * alignment the values stand in one row with a column per element, with the vertical one in one
 * column with a row per element. Column widths follow the gauge's ColumnSizeMode: Auto fills the
 * control, Same gives every column the first cell width, Individual each column its own; a column
 * sized by the user is written back with SetCellWidth. Values of a writable array can be edited in
 * the cells.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using App.Properties;

using Common.Controls;
using Common.Framework.Document;

using MAT.Data;
using MAT.Document;
using MAT.Gauges;

namespace MAT.GuiLayer
{
    /// <summary>
    /// mGridUpdating marks grid changes made by code, so that dgvTable_ColumnWidthChanged writes
    /// back only widths the user changed.
    /// </summary>
    [Visualizer(typeof(TableGauge))]
    public class TableGaugeVisualizer : LabelVisualizer
    {
        /// <summary>
        /// Used both for the bounds of new gauges in CreateInstance and as the control's own size
        /// in InitializeComponent.
        /// </summary>
        private static readonly Size cDefaultSize = new Size(300, 70);

        private DataGridView dgvTable;
        private bool mGridUpdating;

        /// <summary>
        /// The new gauge gets a placeholder label name and default bounds at the given location
        /// before it is added to the worksheet.
        /// </summary>
        public static TableGauge CreateInstance(object parent, IToolListItem item, Point location)
        {
            TableGauge tableGauge = new TableGauge();
            tableGauge.LabelName = "<Label>";
            tableGauge.Bounds = new Rectangle(location, cDefaultSize);
            WorksheetControl.AddGauge(parent, tableGauge);
            return tableGauge;
        }

        public TableGaugeVisualizer(TableGauge tableGauge)
            : base(tableGauge)
        {
            InitializeComponent();
            BackColor = SystemColors.Control;
        }

        #region Properties

        public TableGauge Gauge
        {
            // Null when mGauge is not a TableGauge.
            get { return mGauge as TableGauge; }
        }

        /// <summary>
        /// These write-only setters discard the value and refresh the grid from the gauge's current
        /// settings.
        /// </summary>
        public TableGauge.eColumnSize ColumnSizeMode
        {
            set { UpdateColumnWidths(); }
        }

        public eTableAlignment TableAlignment
        {
            set { BuildTable(); }
        }

        public string CellWidths
        {
            set { UpdateColumnWidths(); }
        }

        /// <summary>
        /// Null when no label is bound or its value is not an array; BuildTable then leaves the
        /// grid empty.
        /// </summary>
        private IValueGetArray ArrayValue
        {
            get { return mGauge.Value as IValueGetArray; }
        }

        private bool IsHorizontal
        {
            // Every alignment other than Vertical counts as horizontal.
            get { return Gauge.TableAlignment != eTableAlignment.Vertical; }
        }

        #endregion

        #region Overrides

        protected override void OnDataElementChanged()
        {
            BuildTable();
            base.OnDataElementChanged();
        }

        protected override void OnValueUpdate(ValueChangedEventArgs e)
        {
            UpdateCells();
            base.OnValueUpdate(e);
        }

        protected override bool CanDrop(IDataElement[] dragElements, IDataElement element)
        {
            // Only array elements can be dropped onto this gauge.
            return element is IValueGetArray;
        }

        protected override void SaveDefaultSettings()
        {
            Settings.Current.Table_CaptionHeight = Gauge.CaptionHeight;
        }

        #endregion

        #region Table

        /// <summary>
        /// Builds the rows and columns for the gauge's array and its alignment
        /// </summary>
        private void BuildTable()
        {
            // Columns added here raise ColumnWidthChanged, so the flag stays set until the finally
            // block; the early return on an empty array still runs it and leaves an empty grid.
            IValueGetArray array = ArrayValue;
            mGridUpdating = true;
            try
            {
                dgvTable.Rows.Clear();
                dgvTable.Columns.Clear();
                if (array == null || array.Length <= 0)
                    return;

                IValueSet valueSet = array as IValueSet;
                // Cells are editable only when the array is an IValueGetSetArray and, if it is
                // also an IValueSet, is not marked ReadOnlyUI.
                dgvTable.ReadOnly = !(array is IValueGetSetArray) || (valueSet != null && valueSet.ReadOnlyUI);

                if (IsHorizontal)
                {
                    for (int i = 0; i < array.Length; i++)
                        dgvTable.Columns.Add(CreateColumn(array.GetHeader(i)));
                    dgvTable.Rows.Add();
                    dgvTable.ColumnHeadersVisible = true;
                    dgvTable.RowHeadersVisible = false;
                }
                else
                {
                    // The single column is headed by the unit, but column headers are hidden in
                    // this layout; each row header shows an element header instead.
                    dgvTable.Columns.Add(CreateColumn(array.Unit));
                    dgvTable.Rows.Add(array.Length);
                    for (int i = 0; i < array.Length; i++)
                        dgvTable.Rows[i].HeaderCell.Value = array.GetHeader(i);
                    dgvTable.ColumnHeadersVisible = false;
                    dgvTable.RowHeadersVisible = true;
                }
            }
            finally
            {
                mGridUpdating = false;
            }
            // Runs after the flag is cleared, because UpdateColumnWidths sets and clears the flag
            // itself.
            UpdateColumnWidths();
            UpdateCells();
            // Clears the cell that the grid marks after a rebuild, so no cell starts out selected.
            dgvTable.CurrentCell = null;
            dgvTable.ClearSelection();
        }

        private static DataGridViewColumn CreateColumn(string headerText)
        {
            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn();
            column.HeaderText = headerText;
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            // Matches the 10-pixel lower bound in GetCellWidth.
            column.MinimumWidth = 10;
            return column;
        }

        /// <summary>
        /// Maps an element index to its cell in either layout, or returns null when the grid has no
        /// such cell.
        /// </summary>
        private DataGridViewCell GetCell(int index)
        {
            if (IsHorizontal)
            {
                if (dgvTable.Rows.Count == 0 || index >= dgvTable.Columns.Count)
                    return null;
                return dgvTable.Rows[0].Cells[index];
            }
            if (index >= dgvTable.Rows.Count || dgvTable.Columns.Count == 0)
                return null;
            return dgvTable.Rows[index].Cells[0];
        }

        private int GetIndex(DataGridViewCell cell)
        {
            return IsHorizontal ? cell.ColumnIndex : cell.RowIndex;
        }

        /// <summary>
        /// Shows the current values; a cell being edited keeps the user's text
        /// </summary>
        private void UpdateCells()
        {
            IValueGetArray array = ArrayValue;
            if (array == null)
                return;
            int cellCount = IsHorizontal ? dgvTable.Columns.Count : dgvTable.Rows.Count;
            // A change in array length rebuilds the grid; BuildTable then calls back here, and the
            // counts match that time.
            if (cellCount != array.Length)
            {
                BuildTable();
                return;
            }
            mGridUpdating = true;
            try
            {
                for (int i = 0; i < array.Length; i++)
                {
                    DataGridViewCell cell = GetCell(i);
                    // A cell in edit mode is skipped so that the user's unfinished input is not
                    // overwritten.
                    if (cell != null && !cell.IsInEditMode)
                        cell.Value = array.GetText(i, mGauge.Formatter);
                }
            }
            finally
            {
                mGridUpdating = false;
            }
        }

        private int GetCellWidth(int column)
        {
            try
            {
                // A stored width below 10 is raised to 10; if the gauge throws one of the
                // exceptions caught below, the column gets 50.
                return Math.Max(10, Gauge.GetCellWidth(column));
            }
            catch (NullReferenceException)
            {
            }
            catch (IndexOutOfRangeException)
            {
            }
            return 50;
        }

        private void UpdateColumnWidths()
        {
            if (Gauge == null || dgvTable.Columns.Count == 0)
                return;
            mGridUpdating = true;
            try
            {
                // Fill lets the grid share the control's width among the columns; otherwise each
                // column takes the width the gauge returns for its index.
                if (Gauge.ColumnSizeMode == TableGauge.eColumnSize.Auto)
                {
                    dgvTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                }
                else
                {
                    dgvTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                    foreach (DataGridViewColumn column in dgvTable.Columns)
                        column.Width = GetCellWidth(column.Index);
                }
            }
            finally
            {
                mGridUpdating = false;
            }
        }

        #endregion

        #region Event handlers

        private void dgvTable_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Ignores width changes made by code, those raised before the gauge is created, and
            // all changes in Auto mode, where the grid itself computes the widths.
            if (mGridUpdating || !mGauge.Created || Gauge.ColumnSizeMode == TableGauge.eColumnSize.Auto)
                return;
            try
            {
                Gauge.SetCellWidth(e.Column.Index, e.Column.Width);
            }
            catch (IndexOutOfRangeException)
            {
            }
        }

        private void dgvTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            IValueGetSetArray array = mGauge.Value as IValueGetSetArray;
            DataGridViewCell cell = dgvTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (array != null)
            {
                try
                {
                    // The text is parsed with the gauge's Formatter; a failed parse or write is
                    // reported in a message box instead of being thrown.
                    array.SetText(GetIndex(cell), Convert.ToString(cell.Value), mGauge.Formatter);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Resources.msgInputErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            // Runs whether or not the write succeeded, so a rejected entry is replaced by the
            // current value.
            UpdateCells();
        }

        /// <summary>
        /// The grid marks its first cell on showing; only a cell the user works on stays marked
        /// </summary>
        private void dgvTable_ClearSelection(object sender, EventArgs e)
        {
            // Only an unfocused grid that is not editing loses its selection, so a cell the user
            // is working on stays marked.
            if (!dgvTable.Focused && !dgvTable.IsCurrentCellInEditMode)
            {
                dgvTable.CurrentCell = null;
                dgvTable.ClearSelection();
            }
        }

        private void dgvTable_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Stops the grid from showing its own error dialog for a cell value it cannot handle.
            e.ThrowException = false;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The grid fills Panel2 of the inherited splitContainer; editing starts on a keystroke or
        /// F2, and the four grid events are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvTable = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTable)).BeginInit();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Panel1MinSize = 1;
            this.splitContainer.Panel2.Controls.Add(this.dgvTable);
            this.splitContainer.Panel2MinSize = 1;
            // 
            // dgvTable
            // 
            this.dgvTable.AllowUserToAddRows = false;
            this.dgvTable.AllowUserToDeleteRows = false;
            this.dgvTable.AllowUserToResizeRows = false;
            this.dgvTable.BackgroundColor = SystemColors.Control;
            this.dgvTable.BorderStyle = BorderStyle.None;
            this.dgvTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTable.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.dgvTable.Dock = DockStyle.Fill;
            this.dgvTable.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            this.dgvTable.MultiSelect = false;
            this.dgvTable.Name = "dgvTable";
            this.dgvTable.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dgvTable.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dgvTable.TabIndex = 0;
            this.dgvTable.ColumnWidthChanged += new DataGridViewColumnEventHandler(this.dgvTable_ColumnWidthChanged);
            this.dgvTable.CellEndEdit += new DataGridViewCellEventHandler(this.dgvTable_CellEndEdit);
            this.dgvTable.DataError += new DataGridViewDataErrorEventHandler(this.dgvTable_DataError);
            this.dgvTable.VisibleChanged += new EventHandler(this.dgvTable_ClearSelection);
            this.dgvTable.Leave += new EventHandler(this.dgvTable_ClearSelection);
            // 
            // TableGaugeVisualizer
            // 
            this.Name = "TableGaugeVisualizer";
            this.Size = cDefaultSize;
            ((System.ComponentModel.ISupportInitialize)(this.dgvTable)).EndInit();
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
