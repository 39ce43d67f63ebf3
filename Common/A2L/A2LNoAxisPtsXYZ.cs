/*
 * One class serves the NO_AXIS_PTS_X, _Y and _Z record-layout entries, each with two arguments: a
 * position and a data type.
 */
namespace Common.A2L
{
  [A2LAttribute("NO_AXIS_PTS_X", 2)]
  [A2LAttribute("NO_AXIS_PTS_Y", 2)]
  [A2LAttribute("NO_AXIS_PTS_Z", 2)]
  public class A2LNoAxisPtsXYZ : A2LElement
  {
    // Parameters
    int mPosition;
    eA2LDataType mDataType;
    [A2LParameter(0)] public int Position { get { return mPosition; } set { mPosition = value; } }
    [A2LParameter(1)] public eA2LDataType DataType { get { return mDataType; } set { mDataType = value; } }
  }
}
