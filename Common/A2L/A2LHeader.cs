/*
 * Internal model of a HEADER element: its single positional argument fills Name, and VERSION and
 * PROJECT_NO are bound by keyword into the two string properties.
 */
using System;

namespace Common.A2L
{
    [A2LAttribute("HEADER", 1)]
    class A2LHeader : A2LElement
    {
        #region Properties
        string mName;
        [A2LParameter(0)]
        public string Name
        {
            get { return this.mName; }
            set { this.mName = value; }
        }

        string mVersion;
        [A2LKeyword("VERSION")]
        public string Version
        {
            get { return this.mVersion; }
            set { this.mVersion = value; }
        }

        string mProjectNo;
        [A2LKeyword("PROJECT_NO")]
        public string ProjectNo
        {
            get { return this.mProjectNo; }
            set { this.mProjectNo = value; }
        }

        #endregion
    }
}
