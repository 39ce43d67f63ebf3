/*
 * Holds a SYSTEM_CONSTANT as two string arguments, a name and its value, with the value kept as
 * text.
 */
namespace Common.A2L
{
  [A2LAttribute("SYSTEM_CONSTANT", 2)]
  public class A2LSystemConstant : A2LElement
  {
    // Parameters
    string mName;
    string mValue;
    [A2LParameter(0)] public string Name { get { return mName; } set { mName = value; } }
    [A2LParameter(1)] public string Value { get { return mValue; } set { mValue = value; } }
  }
}
