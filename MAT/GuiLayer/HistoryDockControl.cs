/*
 * Shows a dockable list of history entries for the device selected in the main window, and
 * controls logging to per-device text files. The constructor gives the list view to HistoryEntry,
 * restores saved column widths and listens to the plugin. When the plugin's current device
 * changes, the control moves its Name listener to the new device, informs HistoryEntry and
 * rebuilds the caption. The list is owner-drawn: row painting only adds a selection background,
 * and each cell is drawn by the HistoryEntry stored in the item's Tag.
 */
using Common.Controls;
using Common.Framework.Document;
using Common.Framework.Localisation;
using MAT.Document;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

#pragma warning disable 1591

namespace MAT.GuiLayer
{
    public partial class HistoryDockControl : DockableUserControl, ILocalizable
    {
        public static readonly Guid GUID =  new Guid("850B851B-B21A-4254-9CD7-2DDF862D88F8");
        DeviceInstance mCurrentDeviceInstance;
        string mRootCaption;

        public HistoryDockControl(MainWindowPlugin plugIn)
        {
            InitializeComponent();
			// cannot give correct resource ids in the InitializeComponent method as the names for the columns below get changed!
            colOnline.Name = "colOnline";
            colTime.Name = "colTime";
            colLabel.Name = "colLabel";
            colOldValue.Name = "colOldValue";
            colNewValue.Name = "colNewValue";

			Guid = GUID;

			imgList.Images.Add("online", App.Properties.Resources.DataGridIgnore);
			imgList.Images.Add("offline", App.Properties.Resources.LogErrorSmall);

			plugIn.PropertyChanged += new PropertyChangedEventHandler(MainWindowPlugIn_PropertyChanged);

			// HistoryListView is assigned through the type, so each new panel replaces the list
			// view HistoryEntry writes to.
			HistoryEntry.HistoryListView = hvwMessages;

			App.Properties.Settings config = App.Properties.Settings.Current;

			if(config.TableColumnSizes == null)
			{
				config.TableColumnSizes = new System.Collections.Specialized.StringCollection();
			}

			// Widths are restored for as many columns as there are saved entries. With three saved
			// values and five columns, the last two keep their designer widths. Non-numeric values
			// are skipped, and an exception from one column does not stop the rest.
			for(int i = 0; i< hvwMessages.Columns.Count; i++)
			{
				if(i >= config.TableColumnSizes.Count)
				{
					break;
				}
				try
				{
					string val = App.Properties.Settings.Current.TableColumnSizes[i];
					int newVal;
					if(int.TryParse(val,out newVal))
					{
						hvwMessages.Columns[i].Width = newVal;
					}
				}
				catch { }
			}

			// The bare caption is kept so that refreshCaption can build "root - name" without
			// stacking device names.
			mRootCaption = Caption;
			startStopLoggingBtn.Checked = HistoryEntry.IsLoggingEnabled;
		}

		void MainWindowPlugIn_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch(e.PropertyName)
			{
				case "CurrentDeviceInstance":
				if(sender is MainWindowPlugin)
				{
					// Detaching from the old device stops its Name changes from altering this
					// caption after it is no longer current.
					if(mCurrentDeviceInstance != null)
					{
						mCurrentDeviceInstance.PropertyChanged -= mCurrentDeviceInstance_PropertyChanged;
					}
					mCurrentDeviceInstance = (sender as MainWindowPlugin).CurrentDeviceInstance;

					if(mCurrentDeviceInstance != null)
					{
						mCurrentDeviceInstance.PropertyChanged += new PropertyChangedEventHandler(mCurrentDeviceInstance_PropertyChanged);
					}

					// This is also reached when the new device is null, so HistoryEntry hears
					// about a cleared selection.
					HistoryEntry.OnCurrentDeviceChanged(mCurrentDeviceInstance);

					refreshCaption();
				}
				break;
			}
		}

		void mCurrentDeviceInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch(e.PropertyName)
			{
				case "Name":
				refreshCaption();
				break;
			}
		}

        private void hvwMessages_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if(!e.Item.Selected)
                return;

            Rectangle newRect = e.Bounds;
            // Rows with an image leave the first column unfilled. With bounds at x=0, width 500
            // and a first column of 40, the fill covers x=40 to width 460.
            if(e.Item.ImageIndex != -1)
            {
                newRect.X += hvwMessages.Columns[0].Width;
                newRect.Width -= hvwMessages.Columns[0].Width;
            }

			// An unfocused list gets a light fill instead of the highlight, so the selection stays
			// visible.
			e.Graphics.FillRectangle(hvwMessages.Focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight, newRect);
        }

        private void hvwMessages_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void hvwMessages_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Items without a HistoryEntry in Tag are left blank.
            HistoryEntry entry = e.Item.Tag as HistoryEntry;
            if (entry == null)
                return;

            entry.DrawItem(hvwMessages, e);
        }

        private void ChangeLogDirectory(object sender, EventArgs e)
        {
            ChoseFolderDlg.SelectedPath = MATProject.LogFolder;
            if(ChoseFolderDlg.ShowDialog() == DialogResult.OK)
            {
				// Choosing the folder that is already set does not clear the document list.
				if(MATProject.LogFolder != ChoseFolderDlg.SelectedPath)
				{
					MATProject.LogFolder = ChoseFolderDlg.SelectedPath;
					HistoryEntry.ClearDocumentList();
				}
            }
        }

		private void hvwMessages_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			App.Properties.Settings config = App.Properties.Settings.Current;
			// Every width is rewritten in column order, matching the index order the constructor
			// reads back.
			config.TableColumnSizes.Clear();

			foreach(ColumnHeader val in hvwMessages.Columns)
			{
				config.TableColumnSizes.Add(val.Width.ToString());
			}
		}

		private void openLogBtn_Click(object sender, EventArgs e)
		{
			if(mCurrentDeviceInstance == null)
			{
				return;
			}

			// The log is expected at the device's name plus ".txt" inside the log folder.
			string path = System.IO.Path.Combine(MATProject.LogFolder, mCurrentDeviceInstance.Name + ".txt");

			if(!System.IO.File.Exists(path))
			{
				System.Windows.Forms.MessageBox.Show(string.Format(App.Properties.Resources.msgFileNotFound,path), App.Properties.Resources.msgFileNotFoundCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			System.Diagnostics.Process proc = new System.Diagnostics.Process();
			proc.EnableRaisingEvents = false;
			proc.StartInfo.FileName = path;
			// Mono opens no document through the shell: the desktop's opener gets the file
			if(Environment.OSVersion.Platform == PlatformID.Unix)
			{
				proc.StartInfo.FileName = "xdg-open";
				proc.StartInfo.Arguments = "\"" + path + "\"";
				proc.StartInfo.UseShellExecute = false;
			}
			proc.Start();
		}

		private void refreshCaption()
		{
			// With no device, the caption is left unchanged.
			if (mCurrentDeviceInstance != null)
			{
				Caption = string.Format("{0} - {1}", mRootCaption, mCurrentDeviceInstance.Name);
			}
		}

        #region ILocalizable Members
        public void CultureChanged()
        {
            // The current Caption is taken as the new root before the device name is appended
            // again.
            mRootCaption = Caption;
            refreshCaption();
        }

        #endregion

		private void startStopLoggingBtn_Click(object sender, EventArgs e)
		{
			// The button's checked state mirrors the shared logging flag.
			HistoryEntry.IsLoggingEnabled = !HistoryEntry.IsLoggingEnabled;
			startStopLoggingBtn.Checked = HistoryEntry.IsLoggingEnabled;
		}
    }
}
