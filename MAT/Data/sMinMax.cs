/*
 * The result of IDataPair.GetMinMax over a section of a channel: the first, last, smallest and
 * largest value in the section, each with the position (time, distance or sample, as the pair's
 * axis) where it occurs.
 */
namespace MAT.Data
{
	public struct sMinMax
	{
		public double First;
		public double FirstPosition;
		public double Last;
		public double LastPosition;
		public double Min;
		public double MinPosition;
		public double Max;
		public double MaxPosition;
	}
}
