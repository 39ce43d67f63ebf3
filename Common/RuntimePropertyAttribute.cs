/*
 * Marks a property with a RuntimePropertyKind flag and lets attribute matching treat two such
 * attributes as matching when their flags are equal or share any set bit.
 */
using System;

namespace Common
{
	#region Documentation

	/// <summary>
	/// Attribute used to mark a property as a Common.RuntimeProperty object
	/// </summary>

	#endregion

	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class RuntimePropertyAttribute : Attribute
	{
		#region Attributes

		protected RuntimePropertyKind mFlag;

		#endregion

		#region Construction

		public RuntimePropertyAttribute()
		{
			mFlag = RuntimePropertyKind.Normal;
		}


		public RuntimePropertyAttribute(RuntimePropertyKind flag)
		{
			mFlag = flag;
		}

		#endregion

		#region Properties

		#endregion

		#region Interface IPropertyAttribute

		public override bool Match(object obj)
		{
			RuntimePropertyAttribute arg = obj as RuntimePropertyAttribute;
			if (arg != null)
			{
				// Example: flags 3 and 2 share a bit, so they match, while flags 1 and 2 do not.
				// Attributes of any other type fall back to the base comparison.
				return arg.mFlag == mFlag || (arg.mFlag & mFlag) != 0;
			}
			return base.Match(obj);
		}

		#endregion
	}
}
