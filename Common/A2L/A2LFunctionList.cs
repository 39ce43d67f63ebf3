/*
 * Represents a FUNCTION_LIST element; Functions carries no binding attribute, so A2LClassInfo
 * registers nothing for it.
 */
using System.Collections.Generic;

namespace Common.A2L
{
    [A2LAttribute("FUNCTION_LIST", 0)]
    public class A2LFunctionList : A2LElement
    {
        List<string> mFunctions;
        public List<string> Functions
        {
            get { return this.mFunctions; }
            set { this.mFunctions = value; }
        }
    }
}
