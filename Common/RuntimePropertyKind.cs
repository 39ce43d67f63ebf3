/*
 * Kinds of runtime properties; RuntimePropertyAttribute.Match and the property grid's filter
 * combine them as flags.
 */
using System;

namespace Common
{
	[Flags]
	public enum RuntimePropertyKind
	{
		None = 0,
		Normal = 0x01,
		Full = 0x02,
		ReadOnly = 0x04,
		Debug = 0x08,
		GetOnly = 0x10,
		IdentityReadOnly = 0x20,
		ExecuteOnly = 0x40,
		Resource = 0x80,
		Skin = 0x100,
		Ignore = 0x200
	}
}
