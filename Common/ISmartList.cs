/*
 * The untyped face of SmartList<T>, for code that handles lists of any item type.
 */
using System;
using System.ComponentModel;

namespace Common
{
	public interface ISmartList : IBindingList
	{
		event EventHandler<SmartListEventArgs> ItemAdded;

		event EventHandler<SmartListEventArgs> ItemRemoved;

		event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;
	}
}
