/*
 * Root of a parsed A2L tree: it has no element keyword and no positional arguments, binds PROJECT
 * by keyword, and takes its version from the two-slot ASAP2_VERSION keyword.
 */
namespace Common.A2L
{
    using System;

    [A2LAttribute(null, 0)]
    public class A2LFile : A2LElement, IDisposable
    {
        /// <summary>
        /// Joins the two parts with a dot; for example, high 1 and low 61 give "1.61".
        /// </summary>
        public string Version
        {
            get
            {
                return string.Format("{0}.{1}", mVersionHigh, mVersionLow);
            }
        }

        A2LProject mProject;
        [A2LKeyword("PROJECT")]
        public A2LProject Project
        {
            get { return this.mProject; }
            set { this.mProject = value; }
        }

        int mVersionHigh;
        /// <summary>
        /// Slot 0 of ASAP2_VERSION; VersionLow below fills slot 1 of the same keyword entry.
        /// </summary>
        [A2LKeyword("ASAP2_VERSION", ArrayIndex = 0, ArraySize = 2)]
        public int VersionHigh
        {
            get { return this.mVersionHigh; }
            set { this.mVersionHigh = value; }
        }

        int mVersionLow;
        [A2LKeyword("ASAP2_VERSION", ArrayIndex = 1, ArraySize = 2)]
        public int VersionLow
        {
            get { return this.mVersionLow; }
            set { this.mVersionLow = value; }
        }

        #region IDisposable
        public void Dispose()
        {
        }
        #endregion
    }
}
