namespace Common.Framework
{
    using System;

    /// <summary>
    /// A component for deciding whether to load a plugin.
    /// </summary>
    /// <remarks>
    /// This class is loaded in a separate application domain, so that an assembly can be
    /// checked for a loadable IAppPlugin without loading that assembly in the main
    /// application domain.
    /// </remarks>
    public class RemotePluginLoader : MarshalByRefObject
    {
        /// <summary>
        /// The name of the IAppPlugin implementation if there is one.
        /// </summary>
        /// <returns>
        /// null if there isn't one.
        /// </returns>
        public string GetPluginTypeName(string AssemblyName)
        {
            try
            {
                System.Reflection.Assembly MyAssembly = System.Reflection.Assembly.Load(AssemblyName);

                foreach(Type aType in MyAssembly.GetExportedTypes())
                {
                    if(typeof(IAppPlugin).IsAssignableFrom(aType) && !aType.IsAbstract)
                    {
                        IAppPlugin aPlugin = (IAppPlugin)MyAssembly.CreateInstance(aType.FullName);
                        if(aPlugin != null && aPlugin.CanLoad())
                        {
                            return aType.FullName;
                        }
                    }
                }
            }
            catch(Exception)
            {
                // If we can't load the assembly or something like that, that fine.
            }
            return null;
        }
    }
}
