/*
 * One line of the program's message log. An entry that is made visible is added to
 * SystemLogListView, and later changes to its kind, text or source update that row.
 */
using System;
using System.Windows.Forms;

namespace Common
{
	public class LogEntry
	{
		/// <summary>
		/// Update uses the kind's name as the row's ImageKey, so each kind shows the image stored
		/// under its name, and a Fail row shows the Error image.
		/// </summary>
		public enum eLogKind
		{
			Info,
			Warning,
			Error,
			Event,
			Fail,
			Success,
			USB,

			Information = Info,
			ERR = Error
		}

		public enum ePriority
		{
			Normal = 0,
			Info = 50,
			Debug = 99
		}

		/// <summary>
		/// Must be assigned before entries are created: while it is null, setting Visible does
		/// nothing and the entry stays hidden.
		/// </summary>
		public static ListView SystemLogListView;

		eLogKind mLogKind;
		string mDescription;
		string mSource;
		ListViewItem mItem;
		/// <summary>
		/// The list the row was added to; Update posts to this list, not to SystemLogListView.
		/// </summary>
		ListView mList;

		public static LogEntry Create(eLogKind logKind, ePriority priority, string source, string description)
		{
			return Create(logKind, (int)priority, source, description);
		}

		public static LogEntry Create(eLogKind logKind, int priority, string source, string description)
		{
			LogEntry entry = new LogEntry();
			entry.mLogKind = logKind;
			entry.mSource = source;
			entry.mDescription = description;
			entry.Visible = true;
			return entry;
		}

		public eLogKind LogKind
		{
			get { return mLogKind; }
			set { mLogKind = value; Update(); }
		}

		public string Description
		{
			get { return mDescription; }
			set { mDescription = value; Update(); }
		}

		public string Source
		{
			get { return mSource; }
			set { mSource = value; Update(); }
		}

		public bool Visible
		{
			get { return mItem != null; }
			set
			{
				ListView list = SystemLogListView;
				if (value == Visible || list == null)
					return;
				if (value)
				{
					ListViewItem item = mItem = new ListViewItem(new string[] { "", "" });
					mList = list;
					// Posted ahead of Update, so when called from another thread the row is added
					// on the list's thread before it is filled.
					Invoke(list, () => list.Items.Add(item));
					Update();
				}
				else
				{
					ListViewItem item = mItem;
					// Cleared before the removal is posted, so Visible reads false at once and
					// later Update calls skip the row.
					mItem = null;
					Invoke(list, () => list.Items.Remove(item));
				}
			}
		}

		/// <summary>
		/// Runs on the list's thread after the row was added there
		/// </summary>
		void Update()
		{
			ListViewItem item = mItem;
			if (item == null)
				return;
			// The delegate reads the fields when it runs, so a queued update shows the latest
			// values.
			Invoke(mList, delegate
			{
				item.Text = mDescription;
				item.SubItems[1].Text = mSource;
				item.ImageKey = mLogKind == eLogKind.Fail ? eLogKind.Error.ToString() : mLogKind.ToString();
				item.EnsureVisible();
			});
		}

		static void Invoke(Control control, MethodInvoker action)
		{
			// A disposed control drops the action. Off the control's thread, BeginInvoke queues it
			// without waiting; on that thread it runs at once.
			if (control.IsDisposed)
				return;
			if (control.InvokeRequired)
				control.BeginInvoke(action);
			else
				action();
		}
	}
}
