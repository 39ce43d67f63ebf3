/*
 * Lists the outcomes of comparing two data setup items, from equal to incompatible.
 */
using Common;
using MAT.Document;
using MAT.Data;
using Common.Framework;

namespace MAT.GuiLayer
{
	public enum eCompareResult
	{
		Equal = 0,
		MissingLeft = 1,
		MissingRight = 2,
		UnEqualTypes = 3,
		DifferentValues = 4,
		A2LIncompatible = 5,
		Unknown = 6,
		DifferentParameterName = MissingRight
	}
}
