/*
 * Maps numbers to texts through a list of value and text pairs, with a default entry for unmatched
 * lookups in either direction.
 */
using System.Collections.Generic; 

namespace Common.Formatter
{
	public class StringTableFormatter : FormatterBase, IFormatter
	{
		protected struct sEntry
		{
			internal double Value;
			internal string Text;
		}

		protected sEntry mDefaultEntry = new sEntry();
		protected List<sEntry> mStringTable = new List<sEntry>();

		public StringTableFormatter()
			:
			base(ePredefinedFormatter.None)
		{
		}


		public StringTableFormatter(ePredefinedFormatter type)
			:
			base(type)
		{
		}

		public void SetDefaultEntry(double value, string text)
		{
			mDefaultEntry.Value = value;
			mDefaultEntry.Text = text;
			// The default is also added to the table, so its text and value match like any other
			// entry. If this is never called, unmatched lookups give null text and 0.
			mStringTable.Add(mDefaultEntry);
		}

		public void Add(double value, string text)
		{
			sEntry nextEntry = new sEntry();
			nextEntry.Value = value;
			nextEntry.Text = text;

			mStringTable.Add(nextEntry);
		}

		public string ToString(double value)
		{
			foreach (sEntry entry in mStringTable)
			{
				// Exact double comparison; when values repeat, the first matching entry wins.
				if (entry.Value == value)
				{
					return entry.Text;
				}
			}

			return mDefaultEntry.Text;
		}


		public double FromString(string text)
		{
			foreach (sEntry entry in mStringTable)
			{
				// The comparison ignores case, so 'TRUE' matches 'True'.
				if (string.Compare(entry.Text, text, true) == 0)
				{
					return entry.Value;
				}
			}

			return mDefaultEntry.Value;
		}
	}
}
