/*
 * Holds shared static helpers; the only one compares two arrays by length and elements.
 */
using System;

namespace Common
{
	#region Documentation

	/// <summary>
	/// Collection of static methods used throughout the project
	/// </summary>

	#endregion

	public static class Helpers
	{
		#region Array comparison

		public static bool Equals<T>(T[] a1, T[] a2)
		{
			// Optimization shortcut
			if (a1 == a2)
				return true;

			// Null counts as length zero, so null and an empty array compare equal.
			int length1 = (a1 == null) ? 0 : a1.Length;
			int length2 = (a2 == null) ? 0 : a2.Length;

			// Array sizes must be identical to be equal
			if (length1 != length2)
				return false;

			// Element wise comparison of array elements in case arrays are identical but not the same one
			for (int i=0;i<length1;i++)
			{
				// Elements are compared with object.Equals, so two null elements are equal and
				// value types are boxed.
				if (!object.Equals(a1[i], a2[i]))
					return false;
			}
			return true;
		}
		#endregion
	}
}
