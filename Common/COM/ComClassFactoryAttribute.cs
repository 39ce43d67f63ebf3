/*
 * Pairs a COM class, whose Type.GUID serves as its class ID, with the factory type that
 * ExeCOMServer.Register creates and registers for it.
 */
using System;

namespace Common.COM
{
	#region Documentation

	/// <summary>
	/// Attribute used to mark the class factory for a COM object (used when the class factory
	/// isn't instantiated implicitly in the '.ctor' form of a managed COM object - which
	/// is automatically detected).
	/// </summary>

	#endregion

	public sealed class ComClassFactoryAttribute : Attribute
	{
		public Type ClassType;
		public Type ClassFactoryType;
	}
}
