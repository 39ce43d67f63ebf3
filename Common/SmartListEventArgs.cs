/*
 * Tells which item a SmartList added or removed, and where. A handler of an addition may cancel it.
 */
using System;

namespace Common
{
	public enum SmartListAction
	{
		ItemAdded,
		ItemRemoved,

		Add = ItemAdded,
		Insert = ItemAdded,
		Remove = ItemRemoved
	}

	public class SmartListEventArgs : EventArgs
	{
		public SmartListEventArgs(SmartListAction action, int index, object item)
		{
			Action = action;
			Index = index;
			Item = item;
		}

		public SmartListAction Action { get; private set; }

		public int Index { get; private set; }

		public object Item { get; private set; }

		public bool Canceled { get; set; }
	}
}
