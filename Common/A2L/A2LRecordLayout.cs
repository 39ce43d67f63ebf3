/*
 * Holds a RECORD_LAYOUT: its name as the single argument, with optional axis-count, axis-point and
 * function-value entries as keywords. Each entry is stored as its own element object, and each
 * field starts null.
 */
namespace Common.A2L
{
  [A2LAttribute("RECORD_LAYOUT", 1)]
  public class A2LRecordLayout : A2LElement, IA2LNamedElement
  {
    // Parameters
    string mName;
    A2LNoAxisPtsXYZ mNoAxisPtsX;
    A2LNoAxisPtsXYZ mNoAxisPtsY;
    A2LNoAxisPtsXYZ mNoAxisPtsZ;
    A2LAxisPtsXYZ mAxisPtsX;
    A2LAxisPtsXYZ mAxisPtsY;
    A2LAxisPtsXYZ mAxisPtsZ;
    A2LFncValues mFncValues;
    [A2LParameter(0)] public string Name { get { return mName; } set { mName = value; } }
    /// <summary>
    /// All three NO_AXIS_PTS properties use the A2LNoAxisPtsXYZ type, which is registered for all
    /// three keywords. Which axis an entry belongs to is known only from the property that holds
    /// it.
    /// </summary>
    [A2LKeyword("NO_AXIS_PTS_X")] public A2LNoAxisPtsXYZ NoAxisPtsX { get { return mNoAxisPtsX; } set { mNoAxisPtsX = value; } }
    [A2LKeyword("NO_AXIS_PTS_Y")] public A2LNoAxisPtsXYZ NoAxisPtsY { get { return mNoAxisPtsY; } set { mNoAxisPtsY = value; } }
    [A2LKeyword("NO_AXIS_PTS_Z")] public A2LNoAxisPtsXYZ NoAxisPtsZ { get { return mNoAxisPtsZ; } set { mNoAxisPtsZ = value; } }
    [A2LKeyword("AXIS_PTS_X")] public A2LAxisPtsXYZ AxisPtsX { get { return mAxisPtsX; } set { mAxisPtsX = value; } }
    [A2LKeyword("AXIS_PTS_Y")] public A2LAxisPtsXYZ AxisPtsY { get { return mAxisPtsY; } set { mAxisPtsY = value; } }
    [A2LKeyword("AXIS_PTS_Z")] public A2LAxisPtsXYZ AxisPtsZ { get { return mAxisPtsZ; } set { mAxisPtsZ = value; } }
    [A2LKeyword("FNC_VALUES")] public A2LFncValues FncValues { get { return mFncValues; } set { mFncValues = value; } }
  }
}
