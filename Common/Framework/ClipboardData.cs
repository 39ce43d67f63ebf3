using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Common.Framework.ImportExport;

namespace Common.Framework
{
	/// <summary>
	/// Copies of items for the clipboard and for drag and drop. Each item is kept as its exported
	/// XML, so a paste always makes a new object and the copy does not follow later changes of
	/// the original.
	/// </summary>
	public class ClipboardData
	{
		static readonly ClipboardData mCurrentCopyData = new ClipboardData();

		/// <summary>
		/// The last data put on the clipboard, for when the system clipboard cannot hand back
		/// objects of this process
		/// </summary>
		static ClipboardData mClipboard;

		List<byte[]> mItems = new List<byte[]>();
		List<Type> mTypes = new List<Type>();
		DataObject mDataObject = new DataObject();

		public static ClipboardData CurrentCopyData
		{
			get { return mCurrentCopyData; }
		}

		/// <summary>
		/// What SetToClipboard puts on the system clipboard, besides the copied items
		/// </summary>
		public DataObject DataObject
		{
			get { return mDataObject; }
		}

		public int Count
		{
			get { return mItems.Count; }
		}

		public Type GetType(int index)
		{
			return mTypes[index];
		}

		/// <summary>
		/// Asks the item to add itself
		/// </summary>
		public void Copy(IClipboardCommands item)
		{
			item.Copy(this);
		}

		/// <summary>
		/// Adds a copy of the object as it is now
		/// </summary>
		public void Add(object item)
		{
			MemoryStream stream = new MemoryStream();
			Exporter.ToStream(item, stream);
			mItems.Add(stream.ToArray());
			mTypes.Add(item.GetType());
		}

		/// <summary>
		/// Pastes a new copy of item index into the target. Returns the pasted object, or null
		/// when a BeforePaste handler cancelled it or the target did not take it.
		/// </summary>
		public object Paste(IClipboardCommands target, int index)
		{
			object pasteObject = Importer.FromStream(null, new MemoryStream(mItems[index]));
			PasteEventArgs eventArgs = new PasteEventArgs(this, target, pasteObject);
			target.OnBeforePaste(eventArgs);
			if (eventArgs.Cancel || !target.Paste(eventArgs.PasteObject))
				return null;
			return eventArgs.PasteObject;
		}

		public void Clear()
		{
			mItems.Clear();
			mTypes.Clear();
			mDataObject = new DataObject();
		}

		public void SetToClipboard()
		{
			ClipboardData copy = new ClipboardData();
			copy.mItems.AddRange(mItems);
			copy.mTypes.AddRange(mTypes);
			mClipboard = copy;
			mDataObject.SetData(typeof(ClipboardData), copy);
			Clipboard.SetDataObject(mDataObject);
		}

		/// <summary>
		/// Takes the items of the data on the clipboard
		/// </summary>
		public void GetFromClipboard()
		{
			IDataObject dataObject = Clipboard.GetDataObject();
			ClipboardData data = (dataObject == null ? null : dataObject.GetData(typeof(ClipboardData)) as ClipboardData) ?? mClipboard;
			Clear();
			if (data != null)
			{
				mItems.AddRange(data.mItems);
				mTypes.AddRange(data.mTypes);
			}
		}
	}
}
