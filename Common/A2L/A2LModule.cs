/*
 * Holds MODULE: a name and a comment as two positional values, with the MOD_COMMON and MOD_PAR
 * blocks attached as single child elements.
 */
namespace Common.A2L
{
    [A2LAttribute("MODULE", 2)]
    public class A2LModule : A2LElement
    {
        private string mName;
        private string mComment;
        private A2LModCommon mModCommon;
        private A2LModPar mModPar;

        [A2LParameterAttribute(0)]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        [A2LParameterAttribute(1)]
        public string Comment
        {
            get { return mComment; }
            set { mComment = value; }
        }

        /// <summary>
        /// A single-element property, so the loader assigns it instead of adding to a list; a
        /// second MOD_COMMON in the same module replaces the first.
        /// </summary>
        [A2LKeywordAttribute("MOD_COMMON")]
        public A2LModCommon ModCommon
        {
            get { return mModCommon; }
            set { mModCommon = value; }
        }

        [A2LKeywordAttribute("MOD_PAR")]
        public A2LModPar ModPar
        {
            get { return mModPar; }
            set { mModPar = value; }
        }
    }
}
