/*
 * Describes the PROJECT element: a name and a comment given as arguments, plus one MODULE keyword.
 */
namespace Common.A2L
{
  [A2LAttribute("PROJECT", 2)]
  public class A2LProject : A2LElement
  {
    // Parameters
    string mName;
    string mComment;
    A2LModule mModule;

    [A2LParameter(0)] public string Name { get { return mName; } set { mName = value; } }
    [A2LParameter(1)] public string Comment { get { return mComment; } set { mComment = value; } }

    [A2LKeyword("MODULE")]
    public A2LModule Module
    {
      get { return mModule; }
      set
      {
        // Once a module is set, later assignments are ignored.
        if (mModule == null)
          mModule = value;
      }
    }
  }
}
