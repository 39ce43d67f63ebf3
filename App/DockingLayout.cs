/*
 * Stores named docking layouts in a collection looked up by name. Each layout keeps a default and
 * a current layout string and a set of GUIDs. XML serialization writes only Name and
 * CurrentLayout, because DefaultLayout and AvailableGuids are marked XmlIgnore.
 */
using System;
using System.Collections.ObjectModel;

namespace App
{
	public class DockingLayouts : KeyedCollection<string, DockingLayout>
	{
		/// <summary>
		/// The key is read when an item is added, so a duplicate name makes Add throw. Renaming an
		/// item afterwards does not change its key.
		/// </summary>
		protected override string GetKeyForItem(DockingLayout item)
		{
			return item.Name;
		}
	}

	public class DockingLayout
	{
		private string mName;
		private string mDefaultLayout;
		private string mCurrentLayout;
		private Guid[] mAvailableGuids;

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		[System.Xml.Serialization.XmlIgnore()]
		public string DefaultLayout
		{
			get { return mDefaultLayout; }
			set { mDefaultLayout = value; }
		}

		public string CurrentLayout
		{
			get { return mCurrentLayout; }
			set { mCurrentLayout = value; }
		}

		[System.Xml.Serialization.XmlIgnore()]
		public Guid[] AvailableGuids
		{
			get { return mAvailableGuids; }
			set { mAvailableGuids = value; }
		}

		/// <summary>
		/// Scans the array one element at a time. It returns false when the array is null or empty.
		/// </summary>
		public bool IsAvailableGuid(Guid guid)
		{
			if (mAvailableGuids != null)
			{
				foreach (Guid guid_item in mAvailableGuids)
				{
					if (guid_item == guid)
						return true;
				}
			}
			return false;
		}
	}
}
