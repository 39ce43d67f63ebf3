using System;

namespace Common.Framework.Document
{
	/// <summary>
	/// What a smart list registers with
	/// </summary>
	[Flags]
	public enum eSmartListRegisterMode : int
	{
		CommandStack = 1,
		DocumentCommands = 2,
	}
}
