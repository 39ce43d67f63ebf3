/*
 * A Dictionary keyed and valued by strings, with the usual default and capacity constructors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Collections
{
	#region Documentation

	#endregion

	[Serializable]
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


		protected StringDictionary(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion
	}
}
