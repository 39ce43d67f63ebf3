/*
 * A property change that carries the changed object and the new value along with the name.
 */
using System.ComponentModel;

namespace Common
{
	public class ItemPropertyChangedEventArgs : PropertyChangedEventArgs
	{
		public ItemPropertyChangedEventArgs(string propertyName, object value)
			: this(null, propertyName, value)
		{
		}

		public ItemPropertyChangedEventArgs(object instance, string propertyName, object value)
			: base(propertyName)
		{
			Instance = instance;
			Value = value;
		}

		public object Instance { get; private set; }

		public object Value { get; private set; }
	}
}
