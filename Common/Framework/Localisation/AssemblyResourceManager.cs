/*
 * Adapts a ResourceManager built from a base name and assembly to IResourceManager, passing reads
 * straight through.
 */
using System.Resources;

namespace Common.Framework.Localisation
{
    public class AssemblyResourceManager : IResourceManager
    {
        protected ResourceManager mResourceManager;

        /// <summary>
        /// Lookups follow the calling thread's CurrentUICulture, as ResourceManager does by
        /// default.
        /// </summary>
        public AssemblyResourceManager(string basename, System.Reflection.Assembly assembly)
        {
            mResourceManager = new ResourceManager(basename, assembly);
        }

        #region IResourceManager Member

        public string GetString(string resourceName)
        {
            return mResourceManager.GetString(resourceName);
        }

        /// <summary>
        /// Writes are ignored, so text set through LocalizedStore lives only in its string cache.
        /// </summary>
        public void SetString(string resourceName, string text)
        {
        }

        public object GetObject(string resourceName)
        {
            return mResourceManager.GetObject(resourceName);
        }

        #endregion

        public ResourceManager ResourceManager
        {
            get { return mResourceManager; }
        }
    }
}
