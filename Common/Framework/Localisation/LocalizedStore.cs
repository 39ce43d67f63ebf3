/*
 * Holds process-wide localisation state: resource managers registered under aliases, a cache of
 * resolved strings, and one property descriptor collection per type name. Strings and objects are
 * addressed as "alias.name", which is split to pick a manager and a resource. Descriptor
 * collections start empty and are filled by LocalizedObjectAttribute.GetProperties; the static
 * constructor and Clear queue a background pass that does this for attributed types under the
 * caller's UI culture.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Common.Framework;
using System.Reflection;
using System;

namespace Common.Framework.Localisation
{
    public static class LocalizedStore
    {
        private static Dictionary<string, PropertyDescriptorCollection> mDictionary = new Dictionary<string, PropertyDescriptorCollection>();
        private static Dictionary<string, IResourceManager> mResourceManagers = new Dictionary<string, IResourceManager>();
        private static Dictionary<string, string> mStringCache = new Dictionary<string, string>();

        /// <summary>
        /// Returns the shared collection for the type, creating it empty on first request; the
        /// caller fills it while locking on the collection itself.
        /// </summary>
        internal static PropertyDescriptorCollection GetCollection(string TypeName)
        {
            PropertyDescriptorCollection Collection;
            lock (mDictionary)
            {
                //check if the collection already exists:
                if (!mDictionary.TryGetValue(TypeName, out Collection))
                {
                    //add a new, empty collection, which will be
                    //filled inside the LocalizedObjectAttribute
                    Collection = new PropertyDescriptorCollection(null);
                    mDictionary.Add(TypeName, Collection);
                }
            }
            return Collection;
        }

        /// <summary>
        /// Empties existing collections in place, so references already handed out go empty too,
        /// then drops cached strings and queues a fresh fill.
        /// </summary>
        public static void Clear()
        {
            foreach (KeyValuePair<string, PropertyDescriptorCollection> pair in mDictionary)
                pair.Value.Clear();
            mDictionary.Clear();
            mStringCache.Clear();

            LocalizeAll();
        }

        public static void AddResourceManager(string alias, string baseName, Assembly assembly)
        {
            AddResourceManager(alias, new AssemblyResourceManager(baseName, assembly));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the alias is already registered.
        /// </summary>
        public static void AddResourceManager(string alias, IResourceManager resourceManager)
        {
            mResourceManagers.Add(alias, resourceManager);
        }

        public static void RemoveResourceManager(string alias)
        {
            mResourceManagers.Remove(alias);
        }

        /// <summary>
        /// Example: "Main.Title" gives manager "Main" and resource "Title"; "Title" or "A.B.C" fail
        /// on the part count, and an unknown alias fails after resourceName is set.
        /// </summary>
        private static bool SplitAlias(string alias, out IResourceManager resourceManager, out string resourceName)
        {
            string[] names = alias.Split(new char[]{'.'});
            if(names.Length != 2)
            {
                resourceManager = null;
                resourceName = string.Empty;
                return false;
            }
            resourceName = names[1];
            if (!mResourceManagers.TryGetValue(names[0], out resourceManager))
            {
                return false;
            }
            return true;
        }

        public static string GetString(string alias)
        {
            string s;
            if (mStringCache.TryGetValue(alias, out s))
                return s;

            IResourceManager resourceManager;
            string resourceName;
            // Unresolvable aliases and lookups that throw return an empty string and are not
            // cached; a successful lookup is cached even when it returns null.
            if (!SplitAlias(alias, out resourceManager, out resourceName))
                return string.Empty;

            try
            {
                s = resourceManager.GetString(resourceName);
                mStringCache.Add(alias, s);
                return s;
            }
            catch
            {
            }
            return string.Empty;
        }

        public static void SetString(string alias, string text)
        {
            // The cache is written first, so GetString returns this text even when the alias maps
            // to no manager.
            mStringCache[alias] = text;
            IResourceManager resourceManager;
            string resourceName;
            if (!SplitAlias(alias, out resourceManager, out resourceName))
                return;

            resourceManager.SetString(resourceName, text);
        }

        public static bool Contains(string alias)
        {
            return !string.IsNullOrEmpty(GetString(alias));
        }

        /// <summary>
        /// Objects are not cached; each call goes to the manager.
        /// </summary>
        public static object GetObject(string alias)
        {
            IResourceManager resourceManager;
            string resourceName;
            if (!SplitAlias(alias, out resourceManager, out resourceName))
                return null;

            try
            {
                return resourceManager.GetObject(resourceName);
            }
            catch
            {
            }
            return null;
        }

        static LocalizedStore()
        {
            LocalizeAll();
        }

        private static void LocalizeAll()
        {
            // Dummycall to force intializing of Attribute-Class to enable descendants to localize
            // base class Properties
            System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                // The pool thread has its own culture, so the caller's UI culture is passed in as
                // state and applied before any lookup.
                System.Threading.Thread.CurrentThread.CurrentUICulture = (System.Globalization.CultureInfo)state;
                // This runs after the caller returns; a GetProperties call that reaches an empty
                // collection first fills it itself under the same lock.
                foreach (TypeHelper.Pair<LocalizedObjectAttribute> pair in TypeHelper.ForEachType<LocalizedObjectAttribute>(true))
                    pair.Attribute.GetProperties();
            }, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }
    }
}
