/*
 * Shows a number of seconds as hh:mm:ss, with hours allowed above 24, and reads such text back to
 * seconds.
 */
using System;
using System.Xml.Serialization; 

namespace Common.Formatter
{
	#region Documentation

	/// <summary>
	/// Custom class for displaying system time.
	/// </summary>

	#endregion

	public class TimeFormatter : FormatterBase, IFormatter
	{
		#region CONSTRUCTION

		public TimeFormatter()
			: base(ePredefinedFormatter.Timehhmmss)
		{
		}

		#endregion

		#region METHODS

		public string ToString(double value)
		{
			TimeSpan timeSpan = new TimeSpan((long)value * TimeSpan.TicksPerSecond);

			// Fractions of a second are dropped; for example 90061 seconds gives '25:01:01'.
			return string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
		}


		public double FromString(string text)
		{
			TimeSpan timeSpan;
			string[] tokens = text.Split(':');
			int hours;

			// Hour counts are split into days first, because TimeSpan would read the hours of
			// '25:01:01' as days; so that becomes '1.1:01:01', which is 90061 seconds.
			if (tokens.Length == 3 && int.TryParse(tokens[0], out hours) && TimeSpan.TryParse(string.Format("{0}.{1}:{2}", hours / 24, hours % 24, string.Join(":", tokens, 1, tokens.Length - 1)), out timeSpan))
			{
				return timeSpan.Ticks / TimeSpan.TicksPerSecond;
			}

			if (TimeSpan.TryParse(text, out timeSpan))
			{
				return timeSpan.Ticks / TimeSpan.TicksPerSecond;
			}

			// Anything else goes to double.Parse, which throws on non-numeric text.
			return double.Parse(text);
		}

		#endregion
	}
}
