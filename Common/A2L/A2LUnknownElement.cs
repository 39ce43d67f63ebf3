/*
 * Collects the raw string arguments of elements that have no dedicated class.
 */
using System.Collections.Generic;

namespace Common.A2L
{
  [A2LAttribute("A2LUnknownElement", -1)]
  public class A2LUnknownElement : A2LElement
  {
    string mScalar;
    List<string> mArgs;
    public List<string> Args { get { return mArgs; } }

    /// <summary>
    /// The first string is held alone; a second moves both into Args, which stays null until then.
    /// </summary>
    public void AddString(string arg)
    {
      if (mArgs != null)
      {
        mArgs.Add(arg);
        return;
      }
      if (mScalar == null)
      {
        mScalar = arg;
        return;
      }
      mArgs = new List<string>();
      mArgs.Add(mScalar);
      mArgs.Add(arg);
    }
  }
}
