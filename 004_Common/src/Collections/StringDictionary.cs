/*
 * A Dictionary keyed and valued by strings, with the usual default and capacity constructors.
 */
using System.Collections.Generic;

namespace Common.Collections
{
	#region Documentation

	#endregion

	public class StringDictionary : Dictionary<string, string>
	{
		#region Construction

		public StringDictionary()
		{
		}


		public StringDictionary(int capacity)
			: base(capacity)
		{
		}

		#endregion
	}
}
