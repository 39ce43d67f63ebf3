using System;

namespace Common.Framework.Document
{
	/// <summary>
	/// PropertyValueHelper does not copy a property with this mark to the visualizer
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyValueHelperIgnoreAttribute : Attribute
	{
	}
}
