/*
 * Holds a Min/Max pair of doubles; Normalize swaps the bounds into order, while Contains and Range
 * also work when they are reversed, and equality compares both bounds exactly.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Common
{
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	[TypeConverter(typeof(sRangeConverter))]
	public struct sRange
	{
		public double Min;
		public double Max;

		public sRange(double min, double max)
		{
			Min = min;
			Max = max;
		}

		public void Normalize()
		{
			if(Min > Max)
			{
				double temp = Min;
				Min = Max;
				Max = temp;
			}
		}

		public bool Contains(double value)
		{
			// Bounds are inclusive in either order: with Min 5 and Max 2, Contains(3) checks 2 <=
			// 3 <= 5 and returns true.
			if(Min <= Max)
				return Min <= value && value <= Max;
			else
				return Max <= value && value <= Min;
		}

		public static bool operator==(sRange o1, sRange o2) => o1.Min == o2.Min && o1.Max == o2.Max;
		public static bool operator!=(sRange o1, sRange o2) => o1.Min != o2.Min || o1.Max != o2.Max;

		public override bool Equals(object o)
		{
			if(!(o is sRange))
				return false;			
			return ((sRange)o)==this;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Signed width; reversed bounds such as Min 5, Max 2 give -3.
		/// </summary>
		public double Range => Max-Min;
	}
}
