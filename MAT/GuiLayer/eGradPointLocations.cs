/*
 * Names six positions along the top and bottom edges of a rectangle.
 */
namespace MAT.GuiLayer
{
	public enum eGradPointLocations
	{
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		BottomLeft = 3,
		BottomCenter = 4,
		BottomRight = 5,
	}
}
