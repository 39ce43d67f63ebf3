/*
 * A WinForms control that edits a recording setup. Two grids list its recording entries with an
 * editable interval: types assignable to IDataCharacteristic go to the array grid, the rest to the
 * scalar grid. A bottom panel sets the folder, the file-name template and the server/vehicle pair,
 * writes each edit back to the setup and shows a resolved file-name preview. Events from the
 * worksheet and its setup keep the grids in step, and each grid row keeps its entry in Tag so rows
 * can be found and removed by identity. The combo boxes' recent-value lists live in application
 * settings, are shared through each combo's Tag and are stored back when the control loses its
 * parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using Common;
using Common.Framework;
using Common.Framework.Document;

using MatDataCore = MAT.Data;

using MAT.Recording;

namespace MAT.GuiLayer
{
	[Visualizer(typeof(MeasurementWorksheet))]
	public class MeasurementWorksheetControl : UserControl, IWorksheetControl
	{
		/// <summary>
		/// Caret position and selection length in cmbFileName, captured when its drop-down closes
		/// without a choice or when it loses focus; lbWildcards_DoubleClick replaces this range
		/// with the chosen placeholder.
		/// </summary>
		private int mFileNameSelectionStart = 0;
		private int mFileNameSelectionLength = 0;
		/// <summary>
		/// Set only by the worksheet constructor; the parameterless constructor leaves both null,
		/// which is why the pattern and preview methods check Setup for null.
		/// </summary>
		private readonly MeasurementWorksheet Worksheet;
		private readonly MAT.Document.RecordingSetup Setup;
		private IMainView mMainView = null;
		/// <summary>
		/// Reused list handed to the main view as the selection container whenever focus enters the
		/// control.
		/// </summary>
		private SmartList<DocumentItem> mSelectedItems = new SmartList<DocumentItem>();
		/// <summary>
		/// Auto-complete sources filled from the settings lists in InitComboBoxes;
		/// UpdateAutoCompleteMRU adds new texts at the front.
		/// </summary>
		private AutoCompleteStringCollection mFileNameAutoCompleteSource = new AutoCompleteStringCollection();
		private AutoCompleteStringCollection mServersAutoCompleteSource = new AutoCompleteStringCollection();
		private AutoCompleteStringCollection mVehicleAutoCompleteSource = new AutoCompleteStringCollection();
		/// <summary>
		/// Pairs of localized display text and the placeholder to insert; bound to lbWildcards so
		/// Key is shown and Value comes back as SelectedValue.
		/// </summary>
		private List<KeyValuePair<string, string>> mFileWildcards = new List<KeyValuePair<string, string>>();
		/// <summary>
		/// Data sources of the three combo boxes, filled from the settings lists; the file-name
		/// list falls back to three default templates.
		/// </summary>
		private List<string> mPreparedFileNames = new List<string>();
		private List<string> mServersMRU = new List<string>();
		private List<string> mVehiclesMRU = new List<string>();
		/// <summary>
		/// Listens to groupBox3's window messages, which include the notifications of its child
		/// cmbFileName.
		/// </summary>
		private SCComboBox ComboBoxListener = new SCComboBox();
		/// <summary>
		/// While true, UpdateMeasurementSetupFilePattern writes nothing, so the TextChanged events
		/// fired while combo boxes are bound and filled one by one cannot push half-loaded values
		/// into the setup.
		/// </summary>
		private bool mIsCreating = true;

        /// <summary>
        /// Builds the controls without a worksheet: no events are registered and Setup stays null.
        /// </summary>
        public MeasurementWorksheetControl()
		{
			InitializeComponent();
		    InitFileWildCards();
            InitComboBoxes();
		}

        /// <summary>
        /// Needs lbWildcards to exist, so it runs after InitializeComponent.
        /// </summary>
        private void InitFileWildCards()
        {
            mFileWildcards.Clear();
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_year, "{year}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_month, "{month}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_day, "{day}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_hour, "{hour}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_minute, "{minute}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_second, "{second}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_name, "{name}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_serialnumber, "{serialnumber}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_deviceclass, "{deviceclass}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_firmware, "{firmware}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_filecounter, "{filecounter}"));
            mFileWildcards.Add(new KeyValuePair<string, string>(App.Properties.Resources.RecordingPattern_configname, "{configname}"));
            lbWildcards.DataSource = mFileWildcards;
            lbWildcards.DisplayMember = "Key";
            lbWildcards.ValueMember = "Value";
        }

		/// <summary>
		/// RegisterEvents needs the fields set and groupBox3 created. InitComboBoxes loads the
		/// controls while writeback is off. After that, UpdateMeasurementSetupFilePattern writes
		/// the loaded texts back in normalized form, and the preview is computed.
		/// </summary>
		public MeasurementWorksheetControl(MeasurementWorksheet worksheet)
		{
            InitializeComponent();
			this.Worksheet = worksheet;
			this.Setup = worksheet.MeasurementSetup;
			this.Text = worksheet.Text;
			this.mMainView = worksheet.Document.MainView;

            RegisterEvents();

		    InitFileWildCards();
            InitComboBoxes();

			this.Visible = true;
            UpdateMeasurementSetupFilePattern();
            UpdateFileNamePreview();
		}

        /// <summary>
        /// Keeps what itemSource already holds, appends the non-empty strings from the settings
        /// list, then copies every non-empty item of itemSource into the auto-complete list.
        /// </summary>
        private void CopyMRU(System.Collections.Specialized.StringCollection mruList, List<string> itemSource, AutoCompleteStringCollection autoCompleteList)
        {
            foreach (string mruItem in mruList)
            {
                if (!string.IsNullOrEmpty(mruItem))
                {
                    itemSource.Add(mruItem);
                }
            }

            foreach (string item in itemSource)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    autoCompleteList.Add(item);
                }
            }
        }

		/// <summary>
		/// Null settings lists are replaced first so they can be used as Tag without checks. Each
		/// Tag holds the same collection object as the setting, so UpdateAutoCompleteMRU edits the
		/// stored list directly.
		/// </summary>
		private void InitComboBoxes()
		{
			if (App.Properties.Settings.Current.RecordingFilenameMRU == null)
            {
                App.Properties.Settings.Current.RecordingFilenameMRU = new System.Collections.Specialized.StringCollection();
            }
			if (App.Properties.Settings.Current.RecordingFolderMRU == null)
			{
				App.Properties.Settings.Current.RecordingFolderMRU = new System.Collections.Specialized.StringCollection();
			}
			if (App.Properties.Settings.Current.RecordingServerMRU == null)
			{
				App.Properties.Settings.Current.RecordingServerMRU = new System.Collections.Specialized.StringCollection();
			}
			if (App.Properties.Settings.Current.RecordingVehicleMRU == null)
			{
				App.Properties.Settings.Current.RecordingVehicleMRU = new System.Collections.Specialized.StringCollection();
			}
            cmbFileName.Tag = App.Properties.Settings.Current.RecordingFilenameMRU;
			cmbServer.Tag = App.Properties.Settings.Current.RecordingServerMRU;
			cmbVehicle.Tag = App.Properties.Settings.Current.RecordingVehicleMRU;

			CopyMRU(App.Properties.Settings.Current.RecordingFilenameMRU, mPreparedFileNames, mFileNameAutoCompleteSource);
		    // With no remembered file names, three default templates are offered instead.
		    if (mPreparedFileNames.Count == 0)
		    {
		        mPreparedFileNames.Add("{year}-{month}-{day} {name} {filecounter}");
                mPreparedFileNames.Add("{year}-{month}-{day} {hour}-{minute}-{second} {name} {filecounter}");
          	    mPreparedFileNames.Add("{deviceclass} #{serialnumber}-{firmware}-{name}{filecounter}");
		    }
            cmbFileName.DataSource = mPreparedFileNames;
			// FindString selects the first item that starts with the most recent name, or sets -1
			// (no selection) when none does.
			if (App.Properties.Settings.Current.RecordingFilenameMRU.Count > 0)
			{
				cmbFileName.SelectedIndex = cmbFileName.FindString(App.Properties.Settings.Current.RecordingFilenameMRU[0]);
			}
			cmbFileName.AutoCompleteCustomSource = this.mFileNameAutoCompleteSource;

        	CopyMRU(App.Properties.Settings.Current.RecordingServerMRU, mServersMRU, mServersAutoCompleteSource);
            cmbServer.DataSource = mServersMRU;
      		cmbServer.AutoCompleteCustomSource = this.mServersAutoCompleteSource;

        	CopyMRU(App.Properties.Settings.Current.RecordingVehicleMRU, mVehiclesMRU, mVehicleAutoCompleteSource);
            cmbVehicle.DataSource = mVehiclesMRU;
             cmbVehicle.AutoCompleteCustomSource = this.mVehicleAutoCompleteSource;

			// Runs after the data sources are bound so the setup's values, not the bound
			// selection, end up in the boxes.
			ParseRecordingPattern();

			this.mIsCreating = false;
		}

		/// <summary>
		/// Reading groupBox3.Handle creates the handle if needed, so the listener can subclass it
		/// and see cmbFileName's WM_COMMAND notifications.
		/// </summary>
		private void RegisterEvents()
		{
			this.Worksheet.PropertyChanged += worksheet_PropertyChanged;
			this.Setup.RecordingEntries.ListChanged += MeasurementEntries_ListChanged;
			this.Setup.PropertyChanged += MeasurementSetup_PropertyChanged;
			this.ComboBoxListener.AssignHandle(this.groupBox3.Handle);
			this.ComboBoxListener.SelEndCancel += ComboBoxListener_SelEndCancel;
		}

		/// <summary>
		/// Counterpart of RegisterEvents. It also stores the Tag collections, as edited by
		/// UpdateAutoCompleteMRU, back into the settings.
		/// </summary>
		private void UnregisterEvents()
		{
			this.ComboBoxListener.ReleaseHandle();
			this.Setup.PropertyChanged -= MeasurementSetup_PropertyChanged;
			this.Setup.RecordingEntries.ListChanged -= MeasurementEntries_ListChanged;
			this.Worksheet.PropertyChanged -= worksheet_PropertyChanged;
			App.Properties.Settings.Current.RecordingFilenameMRU = this.cmbFileName.Tag as System.Collections.Specialized.StringCollection;
			App.Properties.Settings.Current.RecordingServerMRU = this.cmbServer.Tag as System.Collections.Specialized.StringCollection;
			App.Properties.Settings.Current.RecordingVehicleMRU = this.cmbVehicle.Tag as System.Collections.Specialized.StringCollection;
		}

		/// <summary>
		/// Removal from the parent is treated as the end of use: handlers are detached so the
		/// worksheet and setup stop calling into the control.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (this.Parent == null)
			{
				UnregisterEvents();
			}
		}

		/// <summary>
		/// On a MeasurementSetup or Created change, and only once the worksheet is created, both
		/// grids are cleared and rebuilt from the entries, and the pattern controls are reloaded.
		/// </summary>
		private void worksheet_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "MeasurementSetup":
				case "Created":
					if (this.Worksheet.Created)
					{
						this.dgwMeasureArrayLabels.Rows.Clear();
						this.dgwMeasurementScalarLabels.Rows.Clear();
						foreach (MAT.Document.RecordingEntry entry in this.Setup.RecordingEntries)
						{
							AddGridRow(entry);
						}
						ParseRecordingPattern();
					}
					break;
			}
		}

		/// <summary>
		/// ReadOnly disables the control and colours the parent tab Tomato. Text copies the setup
		/// text to the parent workbook. Both casts expect those parent types.
		/// </summary>
		private void MeasurementSetup_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "ReadOnly":
					this.Enabled = !this.Worksheet.ReadOnly;
					(this.Parent as MeasurementWorkbookControl).TabbedDocument.BackColor = this.Enabled ? System.Drawing.SystemColors.Control : System.Drawing.Color.Tomato;
					break;
				case "Text":
					(this.Worksheet.Parent as MeasurementWorkbook).Text = this.Setup.Text;
					break;
			}
		}

		/// <summary>
		/// Sets SelectedIndex to -1 before Text so the bound list item does not replace the
		/// template. The first group is greedy, so "srv/a/b" gives server "srv/a" and vehicle "b";
		/// an empty WdsTemplate leaves both boxes as they are.
		/// </summary>
		private void ParseRecordingPattern()
		{
			if (this.Setup == null)
			{
				return;
			}
			edlFolder.Text = this.Setup.FileFolder;
			this.cmbFileName.SelectedIndex = -1;
            this.cmbFileName.Text = this.Setup.FileTemplate;
			if (!string.IsNullOrEmpty(this.Setup.WdsTemplate))
			{
				Match match = Regex.Match(this.Setup.WdsTemplate, "^(.*)/(.*)$");
				if (match.Groups.Count == 3)
				{
					cmbServer.Text = match.Groups[1].Value;
					cmbVehicle.Text = match.Groups[2].Value;
				}
			}
		}

		/// <summary>
		/// ItemAdded adds one row and ItemChanged refreshes only the interval cell. After
		/// ItemDeleted the index no longer points at the entry, so both grids are scanned for rows
		/// whose entry has left the list.
		/// </summary>
		private void MeasurementEntries_ListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					AddGridRow(this.Setup.RecordingEntries[e.NewIndex]);
					break;
				case ListChangedType.ItemChanged:
					if (e.NewIndex > -1)
					{
						DataGridViewRow changedRow = FindGridRow(this.Setup.RecordingEntries[e.NewIndex]);
						if (changedRow != null)
						{
							changedRow.Cells[1].Value = this.Setup.RecordingEntries[e.NewIndex].Interval;
						}
					}
					break;
				case ListChangedType.ItemDeleted:
					RemoveOrphanRows(this.dgwMeasurementScalarLabels);
					RemoveOrphanRows(this.dgwMeasureArrayLabels);
					break;
			}
		}

		/// <summary>
		/// Matches by reference identity of the Tag and returns the first hit in the scalar grid,
		/// then the array grid, or null.
		/// </summary>
		private DataGridViewRow FindGridRow(object entry)
		{
			foreach (DataGridView dgw in new DataGridView[] { this.dgwMeasurementScalarLabels, this.dgwMeasureArrayLabels })
			{
				foreach (DataGridViewRow row in dgw.Rows)
				{
					if (object.ReferenceEquals(row.Tag, entry))
					{
						return row;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Walks backwards so a removal does not shift rows still to be checked. With rows 0 to 3,
		/// removing 3 and then 1 leaves 0 and 2 valid.
		/// </summary>
		private void RemoveOrphanRows(DataGridView dgw)
		{
			for (int index = dgw.Rows.Count - 1; index >= 0; index--)
			{
				if (!this.Setup.RecordingEntries.Contains(dgw.Rows[index].Tag as MAT.Document.IRecordingEntry))
				{
					dgw.Rows.RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Only data in the "IDataElement[]" format gets the Copy effect; any other drag keeps its
		/// default effect and is refused.
		/// </summary>
		private void dgwMeasurementLabels_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent("IDataElement[]"))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Rows are not added here; pasting into the setup raises ItemAdded, which adds them.
		/// </summary>
		private void dgwMeasurementLabels_DragDrop(object sender, DragEventArgs e)
		{
			MatDataCore.IDataElement[] elements = (MatDataCore.IDataElement[])e.Data.GetData("IDataElement[]");
			if (elements != null)
			{
				for (int i = 0; i < elements.Length; i++)
				{
					this.Setup.Paste(elements[i]);
				}
			}
		}

		/// <summary>
		/// Selected rows are copied first because removing an entry raises ItemDeleted, whose
		/// RemoveOrphanRows changes SelectedRows. Rows still attached to this grid afterwards are
		/// removed directly; a row already removed has a null DataGridView.
		/// </summary>
		private void dgwMeasurementLabels_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				DataGridView dgw = sender as DataGridView;
                SmartList<DataGridViewRow> selectedRows = new SmartList<DataGridViewRow>();
				for (int index = 0; index < dgw.SelectedRows.Count; index++)
				{
					selectedRows.Add(dgw.SelectedRows[index]);
				}
				for (int index = 0; index < selectedRows.Count; index++)
				{
					this.Setup.RecordingEntries.Remove(selectedRows[index].Tag as MAT.Document.RecordingEntry);
				}
				for (int index = 0; index < selectedRows.Count; index++)
				{
					if (selectedRows[index].DataGridView == dgw)
					{
						dgw.Rows.RemoveAt(selectedRows[index].Index);
					}
				}
			}
		}

		/// <summary>
		/// Does nothing without a main view, and skips assigning the same list again.
		/// </summary>
		public void SetSelectionContainer(IList selectionContainer)
		{
			if (this.mMainView != null
				&& !object.ReferenceEquals(this.mMainView.SelectionContainer, selectionContainer))
			{
				this.mMainView.SelectionContainer = selectionContainer;
			}
		}

		/// <summary>
		/// Array-grid types are tested first. The name cell is grey and read-only, and the interval
		/// cell stays editable, checked in CellEndEdit.
		/// </summary>
		private void AddGridRow(MAT.Document.IRecordingEntry entry)
		{
			DataGridViewRow row = null;
			if (typeof(MatDataCore.IDataCharacteristic).IsAssignableFrom(entry.LabelType))
			{
				int rowIndex = this.dgwMeasureArrayLabels.Rows.Add();
				row = this.dgwMeasureArrayLabels.Rows[rowIndex];
			}
			else if (typeof(MatDataCore.IDataCharacteristicDouble).IsAssignableFrom(entry.LabelType)
					 || typeof(MatDataCore.IDataElement).IsAssignableFrom(entry.LabelType))
			{
				row = this.dgwMeasurementScalarLabels.Rows[this.dgwMeasurementScalarLabels.Rows.Add(1)];
			}

			DataGridViewCellStyle cellsyle = new DataGridViewCellStyle();
			cellsyle.BackColor = Color.LightGray;
			row.Tag = entry;
			row.Cells[0].Value = entry.LabelName;
			row.Cells[0].ReadOnly = true;
			row.Cells[0].Style = cellsyle;
			row.Cells[1].Value = entry.Interval;
		}

		IWorksheet IWorksheetControl.Worksheet
		{
			get { return this.Worksheet; }
		}

		/// <summary>
		/// Returns the worksheet, not the control.
		/// </summary>
		protected object GetThisObject()
		{
			return this.Worksheet;
		}

		public bool IsLocked
		{
			get
			{
				return this.Worksheet.IsLocked;
			}
		}

		public IMainView MainView
		{
			get { return mMainView; }
		}

		/// <summary>
		/// Drops on the control's own surface paste into the worksheet; drops on the grids go to
		/// the setup through their own handlers.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			MatDataCore.IDataElement[] elements = (MatDataCore.IDataElement[])drgevent.Data.GetData("IDataElement[]");
			if (elements != null)
			{
				for (int i = 0; i < elements.Length; i++)
				{
					this.Worksheet.Paste(elements[i]);
				}
			}
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			if (drgevent.Data.GetDataPresent("IDataElement[]"))
			{
				drgevent.Effect = DragDropEffects.Copy;
			}
		}

		/// <summary>
		/// Entering the control makes the worksheet the main view's only selected item.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			this.mSelectedItems.Clear();
			this.mSelectedItems.Add(this.Worksheet);
			this.SetSelectionContainer(this.mSelectedItems);
		}

		/// <summary>
		/// Shared by both grids. Convert.ToInt32 turns null into 0, throws on text such as "abc" or
		/// "12.5", and negatives are rejected. For example, "-5" shows the message and restores the
		/// old interval, while "250" sets Interval to 250.
		/// </summary>
		private void dgwMeasurementScalarLabels_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			DataGridView dgw = sender as DataGridView;
			MAT.Document.RecordingEntry entry = dgw.Rows[e.RowIndex].Tag as MAT.Document.RecordingEntry;
			bool errorOccurred = false;
			int newValue = entry.Interval;
			try
			{
				newValue = Convert.ToInt32(dgw.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                if (newValue < 0)
                {
                    errorOccurred = true;
                }
			}
			catch
			{
				errorOccurred = true;
			}
			finally
			{
				if (errorOccurred)
				{
					MessageBox.Show(string.Format(App.Properties.Resources.strIntervalValueError, dgw.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
					dgw.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = entry.Interval;
				}
				else
				{
					entry.Interval = newValue;
				}
			}
		}

		/// <summary>
		/// Shared TextChanged handler of the folder box, server and vehicle.
		/// </summary>
		private void edlFileNameConfig_TextChanged(object sender, EventArgs e)
		{
            UpdateMeasurementSetupFilePattern();
            UpdateFileNamePreview();
		}

		private void UpdateFileNamePreview()
		{
			if (this.Setup == null)
			{
				return;
			}
            string templateFile = string.Format("file://{0}", System.IO.Path.Combine(edlFolder.Text, cmbFileName.Text));
            string resolvedName = string.Empty;
            if (MATPlugin.PlugIn.CurrentDataProvider != null)
            {
                resolvedName = RecordingManager.GenerateFilename(templateFile, MATPlugin.PlugIn.CurrentDataProvider.IDataProvider, Setup);
            }
            else
            {
                resolvedName = RecordingManager.GenerateFilename(templateFile, null, Setup);
            }
            lNamePreview.Text = resolvedName.Substring(7);
		}

        /// <summary>
        /// Writes "server/vehicle", the form ParseRecordingPattern splits. For example, "srv1" and
        /// "car7" give "srv1/car7", and two empty boxes give "/".
        /// </summary>
        private void UpdateMeasurementSetupFilePattern()
        {
            if (!mIsCreating && this.Setup != null)
            {
                this.Setup.FileFolder = edlFolder.Text;
                this.Setup.FileTemplate = cmbFileName.Text;
            	this.Setup.WdsTemplate = string.Format("{0}/{1}", cmbServer.Text, cmbVehicle.Text);
            }
        }

		/// <summary>
		/// Cancelling keeps the folder. A new path goes through TextChanged, which updates the
		/// setup and the preview.
		/// </summary>
		private void btnSelectFolder_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog fd = new FolderBrowserDialog())
			{
				if (fd.ShowDialog() == DialogResult.OK)
				{
					edlFolder.Text = fd.SelectedPath;
				}
			}
		}

		/// <summary>
		/// The stored range is clamped because the text may have shrunk since it was captured. For
		/// "abc{name}" with start 3 and length 6, "{year}" gives "abc{year}" with the caret at 9.
		/// SelectedItem is cleared so the list does not override the new text.
		/// </summary>
		private void lbWildcards_DoubleClick(object sender, EventArgs e)
		{
			if (lbWildcards.SelectedIndices.Count > 0)
			{
				string wildcard = lbWildcards.SelectedValue.ToString();
				string currentFileNamePattern = cmbFileName.Text;
				this.mFileNameSelectionStart = Math.Min(this.mFileNameSelectionStart, currentFileNamePattern.Length);
				this.mFileNameSelectionLength = Math.Min(this.mFileNameSelectionLength, currentFileNamePattern.Length - this.mFileNameSelectionStart);
				currentFileNamePattern = currentFileNamePattern.Remove(this.mFileNameSelectionStart, this.mFileNameSelectionLength);
				currentFileNamePattern = currentFileNamePattern.Insert(this.mFileNameSelectionStart, wildcard);
				this.cmbFileName.SelectedItem = null;
				cmbFileName.Text = currentFileNamePattern;
				this.cmbFileName.Select();
				this.cmbFileName.Select(mFileNameSelectionStart + wildcard.Length, 0);
			}
		}

		/// <summary>
		/// Auto-complete gets new non-empty text at the front, and assigning null and then the list
		/// again re-applies the changed source. The MRU list drops any old copy, trims to 9 and
		/// inserts at the front, so it keeps at most 10 entries. For example, [a,b,c] with "b"
		/// gives [b,a,c].
		/// </summary>
		private void UpdateAutoCompleteMRU(ComboBox comboBox)
		{
			AutoCompleteStringCollection autoCompleteList = comboBox.AutoCompleteCustomSource;
			System.Collections.Specialized.StringCollection comboBoxMRUList = comboBox.Tag as System.Collections.Specialized.StringCollection;

			if (!string.IsNullOrEmpty(comboBox.Text) && autoCompleteList != null)
			{
				if (!autoCompleteList.Contains(comboBox.Text))
				{
					autoCompleteList.Insert(0, comboBox.Text);
					comboBox.AutoCompleteCustomSource = null;
					comboBox.AutoCompleteCustomSource = autoCompleteList;
				}
				if (comboBoxMRUList.Contains(comboBox.Text))
				{
					comboBoxMRUList.Remove(comboBox.Text);
				}
				while (comboBoxMRUList.Count > 9)
				{
					comboBoxMRUList.RemoveAt(9);
				}
				comboBoxMRUList.Insert(0, comboBox.Text);
			}
		}

		/// <summary>
		/// File-name edits take the same writeback and preview path as the other boxes.
		/// </summary>
		private void cmbFileName_TextChanged(object sender, EventArgs e)
		{
            UpdateMeasurementSetupFilePattern();
			UpdateFileNamePreview();
		}

		/// <summary>
		/// Reads cmbFileName whichever combo box raised the notification; groupBox3 holds only that
		/// one.
		/// </summary>
		private void ComboBoxListener_SelEndCancel(object sender, EventArgs e)
		{
			this.mFileNameSelectionStart = cmbFileName.SelectionStart;
			this.mFileNameSelectionLength = cmbFileName.SelectionLength;
		}

		/// <summary>
		/// Every combo box records its current text in its MRU lists when it loses focus.
		/// </summary>
		private void Combobox_Leave(object sender, EventArgs e)
		{
			// Mono sends no CBN_SELENDCANCEL: the insert position of the wildcards is also taken here
			if (sender == cmbFileName)
				ComboBoxListener_SelEndCancel(sender, e);
			UpdateAutoCompleteMRU(sender as ComboBox);
		}

		/// <summary>
		/// Detaches events and stores the MRU lists as OnParentChanged does, but only when
		/// disposing with a components container.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
				UnregisterEvents();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Both grids share the drag, key and edit handlers. groupBox3 holds the folder box and
		/// cmbFileName, which is why the message listener is attached to it.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasurementWorksheetControl));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.dgwMeasurementScalarLabels = new System.Windows.Forms.DataGridView();
			this.colLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colInterval = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.dgwMeasureArrayLabels = new System.Windows.Forms.DataGridView();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.panBottom = new System.Windows.Forms.Panel();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.lbWildcards = new System.Windows.Forms.ListBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.lNamePreview = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.cmbVehicle = new System.Windows.Forms.ComboBox();
			this.cmbServer = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.edlFolder = new System.Windows.Forms.TextBox();
			this.lFileConfigHeader = new System.Windows.Forms.Label();
			this.lFolderConfigHeader = new System.Windows.Forms.Label();
			this.btnSelectFolder = new System.Windows.Forms.Button();
			this.cmbFileName = new System.Windows.Forms.ComboBox();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgwMeasurementScalarLabels)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgwMeasureArrayLabels)).BeginInit();
			this.panBottom.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.AccessibleDescription = null;
			this.splitContainer1.AccessibleName = null;
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.BackgroundImage = null;
			this.splitContainer1.Font = null;
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.AccessibleDescription = null;
			this.splitContainer1.Panel1.AccessibleName = null;
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			this.splitContainer1.Panel1.BackgroundImage = null;
			this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
			this.splitContainer1.Panel1.Font = null;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.AccessibleDescription = null;
			this.splitContainer1.Panel2.AccessibleName = null;
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Panel2.BackgroundImage = null;
			this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
			this.splitContainer1.Panel2.Font = null;
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.dgwMeasurementScalarLabels);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// dgwMeasurementScalarLabels
			// 
			this.dgwMeasurementScalarLabels.AccessibleDescription = null;
			this.dgwMeasurementScalarLabels.AccessibleName = null;
			this.dgwMeasurementScalarLabels.AllowDrop = true;
			this.dgwMeasurementScalarLabels.AllowUserToAddRows = false;
			this.dgwMeasurementScalarLabels.AllowUserToDeleteRows = false;
			this.dgwMeasurementScalarLabels.AllowUserToOrderColumns = true;
			this.dgwMeasurementScalarLabels.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dgwMeasurementScalarLabels, "dgwMeasurementScalarLabels");
			this.dgwMeasurementScalarLabels.BackgroundImage = null;
			this.dgwMeasurementScalarLabels.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgwMeasurementScalarLabels.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colLabel,
            this.colInterval});
			this.dgwMeasurementScalarLabels.Font = null;
			this.dgwMeasurementScalarLabels.Name = "dgwMeasurementScalarLabels";
			this.dgwMeasurementScalarLabels.RowHeadersVisible = false;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dgwMeasurementScalarLabels.RowsDefaultCellStyle = dataGridViewCellStyle1;
			this.dgwMeasurementScalarLabels.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgwMeasurementScalarLabels.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgwMeasurementScalarLabels_CellEndEdit);
			this.dgwMeasurementScalarLabels.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgwMeasurementLabels_DragEnter);
			this.dgwMeasurementScalarLabels.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgwMeasurementLabels_KeyUp);
			this.dgwMeasurementScalarLabels.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgwMeasurementLabels_DragDrop);
			// 
			// colLabel
			// 
			resources.ApplyResources(this.colLabel, "colLabel");
			this.colLabel.Name = "colLabel";
			// 
			// colInterval
			// 
			resources.ApplyResources(this.colInterval, "colInterval");
			this.colInterval.Name = "colInterval";
			// 
			// groupBox2
			// 
			this.groupBox2.AccessibleDescription = null;
			this.groupBox2.AccessibleName = null;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.BackgroundImage = null;
			this.groupBox2.Controls.Add(this.dgwMeasureArrayLabels);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// dgwMeasureArrayLabels
			// 
			this.dgwMeasureArrayLabels.AccessibleDescription = null;
			this.dgwMeasureArrayLabels.AccessibleName = null;
			this.dgwMeasureArrayLabels.AllowDrop = true;
			this.dgwMeasureArrayLabels.AllowUserToAddRows = false;
			this.dgwMeasureArrayLabels.AllowUserToDeleteRows = false;
			this.dgwMeasureArrayLabels.AllowUserToOrderColumns = true;
			this.dgwMeasureArrayLabels.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dgwMeasureArrayLabels, "dgwMeasureArrayLabels");
			this.dgwMeasureArrayLabels.BackgroundImage = null;
			this.dgwMeasureArrayLabels.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgwMeasureArrayLabels.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
			this.dgwMeasureArrayLabels.Font = null;
			this.dgwMeasureArrayLabels.Name = "dgwMeasureArrayLabels";
			this.dgwMeasureArrayLabels.RowHeadersVisible = false;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.dgwMeasureArrayLabels.RowsDefaultCellStyle = dataGridViewCellStyle2;
			this.dgwMeasureArrayLabels.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dgwMeasureArrayLabels.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgwMeasurementScalarLabels_CellEndEdit);
			this.dgwMeasureArrayLabels.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgwMeasurementLabels_DragEnter);
			this.dgwMeasureArrayLabels.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgwMeasurementLabels_KeyUp);
			this.dgwMeasureArrayLabels.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgwMeasurementLabels_DragDrop);
			// 
			// dataGridViewTextBoxColumn1
			// 
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			// 
			// dataGridViewTextBoxColumn2
			// 
			resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			// 
			// panBottom
			// 
			this.panBottom.AccessibleDescription = null;
			this.panBottom.AccessibleName = null;
			resources.ApplyResources(this.panBottom, "panBottom");
			this.panBottom.BackgroundImage = null;
			this.panBottom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panBottom.Controls.Add(this.groupBox6);
			this.panBottom.Controls.Add(this.groupBox5);
			this.panBottom.Controls.Add(this.groupBox4);
			this.panBottom.Controls.Add(this.groupBox3);
			this.panBottom.Font = null;
			this.panBottom.Name = "panBottom";
			// 
			// groupBox6
			// 
			this.groupBox6.AccessibleDescription = null;
			this.groupBox6.AccessibleName = null;
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.BackgroundImage = null;
			this.groupBox6.Controls.Add(this.lbWildcards);
			this.groupBox6.Font = null;
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// lbWildcards
			// 
			this.lbWildcards.AccessibleDescription = null;
			this.lbWildcards.AccessibleName = null;
			resources.ApplyResources(this.lbWildcards, "lbWildcards");
			this.lbWildcards.BackgroundImage = null;
			this.lbWildcards.Font = null;
			this.lbWildcards.FormattingEnabled = true;
			this.lbWildcards.Name = "lbWildcards";
			this.lbWildcards.DoubleClick += new System.EventHandler(this.lbWildcards_DoubleClick);
			// 
			// groupBox5
			// 
			this.groupBox5.AccessibleDescription = null;
			this.groupBox5.AccessibleName = null;
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.BackgroundImage = null;
			this.groupBox5.Controls.Add(this.lNamePreview);
			this.groupBox5.Font = null;
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// lNamePreview
			// 
			this.lNamePreview.AccessibleDescription = null;
			this.lNamePreview.AccessibleName = null;
			resources.ApplyResources(this.lNamePreview, "lNamePreview");
			this.lNamePreview.Font = null;
			this.lNamePreview.Name = "lNamePreview";
			// 
			// groupBox4
			// 
			this.groupBox4.AccessibleDescription = null;
			this.groupBox4.AccessibleName = null;
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.BackgroundImage = null;
			this.groupBox4.Controls.Add(this.cmbVehicle);
			this.groupBox4.Controls.Add(this.cmbServer);
			this.groupBox4.Controls.Add(this.label3);
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Font = null;
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// cmbVehicle
			// 
			this.cmbVehicle.AccessibleDescription = null;
			this.cmbVehicle.AccessibleName = null;
			resources.ApplyResources(this.cmbVehicle, "cmbVehicle");
			this.cmbVehicle.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.cmbVehicle.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.cmbVehicle.BackgroundImage = null;
			this.cmbVehicle.Font = null;
			this.cmbVehicle.FormattingEnabled = true;
			this.cmbVehicle.Name = "cmbVehicle";
			this.cmbVehicle.Leave += new System.EventHandler(this.Combobox_Leave);
			this.cmbVehicle.TextChanged += new System.EventHandler(this.edlFileNameConfig_TextChanged);
			// 
			// cmbServer
			// 
			this.cmbServer.AccessibleDescription = null;
			this.cmbServer.AccessibleName = null;
			resources.ApplyResources(this.cmbServer, "cmbServer");
			this.cmbServer.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.cmbServer.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.cmbServer.BackgroundImage = null;
			this.cmbServer.Font = null;
			this.cmbServer.FormattingEnabled = true;
			this.cmbServer.Name = "cmbServer";
			this.cmbServer.Leave += new System.EventHandler(this.Combobox_Leave);
			this.cmbServer.TextChanged += new System.EventHandler(this.edlFileNameConfig_TextChanged);
			// 
			// label3
			// 
			this.label3.AccessibleDescription = null;
			this.label3.AccessibleName = null;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Font = null;
			this.label3.Name = "label3";
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			// 
			// groupBox3
			// 
			this.groupBox3.AccessibleDescription = null;
			this.groupBox3.AccessibleName = null;
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.BackgroundImage = null;
			this.groupBox3.Controls.Add(this.edlFolder);
			this.groupBox3.Controls.Add(this.lFileConfigHeader);
			this.groupBox3.Controls.Add(this.lFolderConfigHeader);
			this.groupBox3.Controls.Add(this.btnSelectFolder);
			this.groupBox3.Controls.Add(this.cmbFileName);
			this.groupBox3.Font = null;
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// edlFolder
			// 
			this.edlFolder.AccessibleDescription = null;
			this.edlFolder.AccessibleName = null;
			resources.ApplyResources(this.edlFolder, "edlFolder");
			this.edlFolder.BackgroundImage = null;
			this.edlFolder.Font = null;
			this.edlFolder.Name = "edlFolder";
			this.edlFolder.TextChanged += new System.EventHandler(this.edlFileNameConfig_TextChanged);
			// 
			// lFileConfigHeader
			// 
			this.lFileConfigHeader.AccessibleDescription = null;
			this.lFileConfigHeader.AccessibleName = null;
			resources.ApplyResources(this.lFileConfigHeader, "lFileConfigHeader");
			this.lFileConfigHeader.Font = null;
			this.lFileConfigHeader.Name = "lFileConfigHeader";
			// 
			// lFolderConfigHeader
			// 
			this.lFolderConfigHeader.AccessibleDescription = null;
			this.lFolderConfigHeader.AccessibleName = null;
			resources.ApplyResources(this.lFolderConfigHeader, "lFolderConfigHeader");
			this.lFolderConfigHeader.Font = null;
			this.lFolderConfigHeader.Name = "lFolderConfigHeader";
			// 
			// btnSelectFolder
			// 
			this.btnSelectFolder.AccessibleDescription = null;
			this.btnSelectFolder.AccessibleName = null;
			resources.ApplyResources(this.btnSelectFolder, "btnSelectFolder");
			this.btnSelectFolder.BackgroundImage = null;
			this.btnSelectFolder.Font = null;
			this.btnSelectFolder.Name = "btnSelectFolder";
			this.btnSelectFolder.UseVisualStyleBackColor = true;
			this.btnSelectFolder.Click += new System.EventHandler(this.btnSelectFolder_Click);
			// 
			// cmbFileName
			// 
			this.cmbFileName.AccessibleDescription = null;
			this.cmbFileName.AccessibleName = null;
			resources.ApplyResources(this.cmbFileName, "cmbFileName");
			this.cmbFileName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.cmbFileName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			this.cmbFileName.BackgroundImage = null;
			this.cmbFileName.Font = null;
			this.cmbFileName.FormattingEnabled = true;
			this.cmbFileName.Name = "cmbFileName";
			this.cmbFileName.Leave += new System.EventHandler(this.Combobox_Leave);
			this.cmbFileName.TextChanged += new System.EventHandler(this.cmbFileName_TextChanged);
			// 
			// MeasurementWorksheetControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.panBottom);
			this.Font = null;
			this.Name = "MeasurementWorksheetControl";
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgwMeasurementScalarLabels)).EndInit();
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgwMeasureArrayLabels)).EndInit();
			this.panBottom.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panBottom;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.DataGridView dgwMeasurementScalarLabels;
		private System.Windows.Forms.DataGridViewTextBoxColumn colLabel;
		private System.Windows.Forms.DataGridViewTextBoxColumn colInterval;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.DataGridView dgwMeasureArrayLabels;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private System.Windows.Forms.ListBox lbWildcards;
		private System.Windows.Forms.Label lFileConfigHeader;
		private System.Windows.Forms.Label lFolderConfigHeader;
		private System.Windows.Forms.TextBox edlFolder;
		private System.Windows.Forms.Label lNamePreview;
		private System.Windows.Forms.Button btnSelectFolder;
		private System.Windows.Forms.ComboBox cmbFileName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cmbVehicle;
		private System.Windows.Forms.ComboBox cmbServer;
		private System.Windows.Forms.GroupBox groupBox6;

		/// <summary>
		/// Subclasses a window to watch the WM_COMMAND notifications it receives from child
		/// controls.
		/// </summary>
		private class SCComboBox : NativeWindow
		{
			private const int WM_COMMAND = 0x0111;
			private const int CBN_SELENDCANCEL = 10;
			public event EventHandler SelEndCancel;

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_COMMAND)
				{
					// The high word of WParam carries the notification code. For WParam
					// 0x000A03E9, shifting by 16 and masking gives 10, so SelEndCancel is raised.
					if (((m.WParam.ToInt32() >> 16) & 0xffff) == CBN_SELENDCANCEL && this.SelEndCancel != null)
					{
						this.SelEndCancel(this, EventArgs.Empty);
					}
				}
				// Every message is still passed on so the group box keeps its normal handling.
				base.WndProc(ref m);
			}
		}
	}
}
