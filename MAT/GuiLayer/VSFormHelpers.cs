/*
 * Static layout helpers that turn a container, an object size and an alignment into a top-left
 * drawing position, plus a mapping from gradient anchor names to pixel points. Every positioning
 * overload funnels into the SizeF-based GetObjectLocationF. That method does the alignment
 * arithmetic relative to the container's origin. Overloads taking a rectangle then add its X and Y
 * offset. The Point-returning overloads truncate the fractional result to integers.
 */
using System.Drawing;

namespace MAT.GuiLayer
{
	public static class VSFormHelpers
	{
		/// <summary>
		/// Each axis resolves to 0 (near edge), half the free space (centre) or all of the free
		/// space (far edge); e.g. container 100x40, object 30x10, MiddleCenter gives (35, 15). An
		/// object larger than the container yields negative coordinates.
		/// </summary>
		public static System.Drawing.PointF GetObjectLocationF(System.Drawing.SizeF containerSize, System.Drawing.SizeF objectSize, System.Drawing.ContentAlignment alignment)
		{
			System.Drawing.PointF pointF = new System.Drawing.PointF();
			switch (alignment)
			{
				case System.Drawing.ContentAlignment.BottomCenter:
					{
						pointF = new System.Drawing.PointF((containerSize.Width - objectSize.Width) / 2, containerSize.Height - objectSize.Height);
						break;
					}
				case System.Drawing.ContentAlignment.BottomLeft:
					{
						pointF = new System.Drawing.PointF(0f, containerSize.Height - objectSize.Height);
						break;
					}
				case System.Drawing.ContentAlignment.BottomRight:
					{
						pointF = new System.Drawing.PointF(containerSize.Width - objectSize.Width, containerSize.Height - objectSize.Height);
						break;
					}
				case System.Drawing.ContentAlignment.MiddleCenter:
					{
						pointF = new System.Drawing.PointF((containerSize.Width - objectSize.Width) / 2, (containerSize.Height - objectSize.Height) / 2);
						break;
					}
				case System.Drawing.ContentAlignment.MiddleLeft:
					{
						pointF = new System.Drawing.PointF(0f, (containerSize.Height - objectSize.Height) / 2);
						break;
					}
				case System.Drawing.ContentAlignment.MiddleRight:
					{
						pointF = new System.Drawing.PointF(containerSize.Width - objectSize.Width, (containerSize.Height - objectSize.Height) / 2);
						break;
					}
				case System.Drawing.ContentAlignment.TopCenter:
					{
						pointF = new System.Drawing.PointF((containerSize.Width - objectSize.Width) / 2, 0f);
						break;
					}
				case System.Drawing.ContentAlignment.TopLeft:
					{
						pointF = new System.Drawing.PointF(0f, 0f);
						break;
					}
				case System.Drawing.ContentAlignment.TopRight:
					{
						pointF = new System.Drawing.PointF(containerSize.Width - objectSize.Width, 0f);
						break;
					}
				// An alignment value outside the nine named cases leaves the point at (0, 0).
				default:
					{
						break;
					}
			}
			return pointF;
		}

		/// <summary>
		/// Aligns within the rectangle's size, then shifts by its origin; e.g. bounds at (10, 20),
		/// size 100x40, object 30x10, MiddleCenter gives (45, 35).
		/// </summary>
		public static System.Drawing.PointF GetObjectLocationF(System.Drawing.RectangleF bounds, System.Drawing.SizeF objectSize, System.Drawing.ContentAlignment alignment)
		{
			System.Drawing.PointF pointF = VSFormHelpers.GetObjectLocationF(new System.Drawing.SizeF(bounds.Width, bounds.Height), objectSize, alignment);
			pointF.X += bounds.X;
			pointF.Y += bounds.Y;
			return pointF;
		}

		/// <summary>
		/// The cast to int truncates toward zero, so 17.8 becomes 17 and -2.5 becomes -2.
		/// </summary>
		public static System.Drawing.Point GetObjectLocation(System.Drawing.RectangleF bounds, System.Drawing.SizeF objectSize, System.Drawing.ContentAlignment alignment)
		{
			System.Drawing.PointF pointF = VSFormHelpers.GetObjectLocationF(new System.Drawing.SizeF(bounds.Width, bounds.Height), objectSize, alignment);
			pointF.X += bounds.X;
			pointF.Y += bounds.Y;
			return new System.Drawing.Point((int)pointF.X, (int)pointF.Y);
		}

		public static System.Drawing.Point GetObjectLocation(System.Drawing.Rectangle bounds, System.Drawing.Size objectSize, System.Drawing.ContentAlignment alignment)
		{
			System.Drawing.PointF pointF = VSFormHelpers.GetObjectLocationF(new System.Drawing.SizeF(bounds.Width, bounds.Height), new System.Drawing.SizeF(objectSize.Width, objectSize.Height), alignment);
			pointF.X += bounds.X;
			pointF.Y += bounds.Y;
			return new System.Drawing.Point((int)pointF.X, (int)pointF.Y);
		}

		/// <summary>
		/// Whole-number sizes are widened to float, so centring keeps the half pixel until the
		/// final truncation; e.g. free space 5 gives 2.5, then 2.
		/// </summary>
		public static System.Drawing.Point GetObjectLocation(System.Drawing.Size containerSize, System.Drawing.Size objectSize, System.Drawing.ContentAlignment alignment)
		{
			System.Drawing.PointF pointF = VSFormHelpers.GetObjectLocationF(new System.Drawing.SizeF(containerSize.Width, containerSize.Height), new System.Drawing.SizeF(objectSize.Width, objectSize.Height), alignment);
			return new System.Drawing.Point((int)pointF.X, (int)pointF.Y);
		}

		public static System.Drawing.Point GetObjectLocation(System.Drawing.SizeF containerSize, System.Drawing.SizeF objectSize, System.Drawing.ContentAlignment alignment)
		{
			System.Drawing.PointF objectLocationF = VSFormHelpers.GetObjectLocationF(containerSize, objectSize, alignment);
			return new System.Drawing.Point((int)objectLocationF.X, (int)objectLocationF.Y);
		}

		/// <summary>
		/// Returns points relative to (0, 0), ignoring the rectangle's X and Y, and uses Width - 1
		/// and Height - 1 so the far anchors sit on the last pixel column and row rather than just
		/// outside them.
		/// </summary>
		public static System.Drawing.Point GetGradPointLocation(System.Drawing.Rectangle containerBounds, eGradPointLocations gradpointLocation)
		{
			switch (gradpointLocation)
			{
				case eGradPointLocations.TopLeft:
					{
						return new System.Drawing.Point(0, 0);
					}
				case eGradPointLocations.TopCenter:
					{
						// Integer division rounds down; a width of 100 gives (99 / 2) = 49.
						return new System.Drawing.Point((containerBounds.Width - 1) / 2, 0);
					}
				case eGradPointLocations.TopRight:
					{
						return new System.Drawing.Point(containerBounds.Width - 1, 0);
					}
				case eGradPointLocations.BottomLeft:
					{
						return new System.Drawing.Point(0, containerBounds.Height - 1);
					}
				case eGradPointLocations.BottomCenter:
					{
						return new System.Drawing.Point((containerBounds.Width - 1) / 2, containerBounds.Height - 1);
					}
				case eGradPointLocations.BottomRight:
					{
						return new System.Drawing.Point(containerBounds.Width - 1, containerBounds.Height - 1);
					}
				// An unlisted anchor value falls back to the top-left point.
				default:
					{
						return new System.Drawing.Point(0, 0);
					}
			}
		}
	}
}
