/*
 * Gives access to a firmware archive, a password-protected zip file, by path: streams for named
 * entries, name and extension searches, the A2L description, and writing new entries back.
 * Instances are cached per lower-cased full path in a static table of weak references.
 * CreateInstance therefore hands back a live instance for the same path and builds a new one only
 * when none is alive. Setting FullName opens the archive, and the private ZipFile property reopens
 * it lazily while it is still closed. Dispose closes the archive and removes the cache entry if it
 * points to this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;

namespace MAT
{
    public class FirmwareInformation : IDisposable
    {
        #region IDisposable Members

        public const string FileExtension = ".mata2l";
        private string mFullName;
        private ZipFile mZipFile;

        /// <summary>
        /// Keys are lower-cased paths, so lookups ignore case; values are weak, so cached instances
        /// can still be collected when nothing else holds them.
        /// </summary>
        private static Dictionary<string, WeakReference> s_LoadedFirmwareInformation = new Dictionary<string, WeakReference>(11);

        public static FirmwareInformation CreateInstance(MAT.Document.Firmware firmware)
        {
            string strFirmwareFolder = MATProject.FirmwareRepository;
            // The path is FirmwareRepository\DeviceClassName\Name.mata2l, the same layout from
            // which Folder, DeviceClass and Name read the parts back.
            strFirmwareFolder = Path.Combine(strFirmwareFolder, firmware.DeviceClassName);
            strFirmwareFolder = Path.Combine(strFirmwareFolder, firmware.Name);
            strFirmwareFolder += FirmwareInformation.FileExtension;
            return CreateInstance(strFirmwareFolder);
        }

        public static FirmwareInformation CreateInstance(string fullName)
        {
            // Try to find the matching FirmwareInformation
            FirmwareInformation firmwareInformation = FindInstance(fullName);
            // Create a new instance
            if (firmwareInformation == null)
            {
                // Build named instance
                firmwareInformation = new FirmwareInformation(fullName);
            }
            return firmwareInformation;
        }

        public static FirmwareInformation FindInstance(string fullName)
        {
            WeakReference r;
            // An entry whose target has been collected counts as absent, and the caller then
            // builds a fresh instance that overwrites it.
            if (s_LoadedFirmwareInformation.TryGetValue(fullName.ToLower(), out r) && r.IsAlive)
            {
                return r.Target as FirmwareInformation;
            }
            return null;
        }

        private FirmwareInformation(string fullName)
        {
            // Setting FullName opens the archive first; the registration below then replaces any
            // entry OpenArchive made for this path.
            FullName = fullName;
            // Register instance.
            s_LoadedFirmwareInformation[FullName.ToLower()] = new WeakReference(this);
        }

        public void Dispose()
        {
            if (mZipFile != null)
            {
                mZipFile.Close();
                mZipFile = null;
            }
            // Unregister this instance if we are registered
            if (FindInstance(mFullName) == this)
            {
                // Only the instance registered under the path removes the entry, so disposing a
                // stale duplicate leaves a newer live instance cached.
                s_LoadedFirmwareInformation.Remove(mFullName.ToLower());
            }
        }

        #endregion

        #region Properties

        public string FullName
        {
            get { return mFullName; }
            set { mFullName = value; OpenArchive(); }
        }
        #endregion

        #region Methods

        public void AddStream(string fileName, Stream stream)
        {
            // Each call is its own update transaction, so every added stream is committed to the
            // archive file before the method returns.
            mZipFile.BeginUpdate();
            mZipFile.Add(new ZipStreamWrapper(stream), fileName);
            mZipFile.CommitUpdate();
        }

        public void AddFile(string fileName)
        {
            mZipFile.BeginUpdate();
            mZipFile.Add(fileName);
            mZipFile.CommitUpdate();
        }

        public string FileName
        {
            get { return Path.GetFileName(mFullName); }
        }

        public string Name
        {
            get { return Path.GetFileNameWithoutExtension(mFullName); }
        }

        public string Folder
        {
            get { return Path.GetDirectoryName(mFullName); }
        }

        public string DeviceClass
        {
            // For Repo\Engine\FW1.mata2l, Folder is Repo\Engine and DeviceClass is Engine.
            get { return Path.GetFileName(Folder); }
        }

        public Stream OpenStream(string filename)
        {
            if (mZipFile == null)
                return null;

            try
            {
                // Zip entry names use forward slashes, so platform separators in the request are
                // converted before lookup; a missing entry returns null while read errors become
                // FileNotFoundException.
                ZipEntry zipentry = mZipFile.GetEntry(filename.Replace(Path.DirectorySeparatorChar, '/'));
                if (zipentry == null)
                    return null;

                return mZipFile.GetInputStream(zipentry);
            }
            catch (Exception e)
            {
                throw new FileNotFoundException(string.Format(App.Properties.Resources.strZipOpenStreamError, mFullName, filename), e);
            }
        }

        public string[] GetFiles(string regularExpression)
        {
            // Where the separator is a backslash, an escaped backslash in the pattern becomes an
            // escaped forward slash, so patterns written with Windows paths match zip entry names;
            // errors while enumerating are swallowed and return the matches found so far.
            Regex regex = new Regex(regularExpression.Replace(string.Format("{0}{0}", Path.DirectorySeparatorChar), "\\/"));
            List<string> files = new List<string>();
            if (ZipFile != null)
            {
                try
                {
                    foreach (ZipEntry zipentry in mZipFile)
                    {
                        if (regex.IsMatch(zipentry.Name))
                        {
                            files.Add(zipentry.Name);
                        }
                    }
                }
                catch
                {
                }
            }
            return files.ToArray();
        }

        public string GetFileByExtension(string fileExtension)
        {
            if (ZipFile != null)
            {
                foreach (ZipEntry zipentry in mZipFile)
                {
                    // Returns the first entry in archive order whose name ends with the extension,
                    // compared case-insensitively under the current culture.
                    if (zipentry.Name.EndsWith(fileExtension, StringComparison.CurrentCultureIgnoreCase))
                        return zipentry.Name;
                }
            }
            return null;
        }

        public Stream OpenA2LStream()
        {
            if (ZipFile != null)
            {
                try
                {
                    foreach (ZipEntry zipentry in mZipFile)
                    {
                        // The first .a2l entry in archive order wins; any error while opening it
                        // yields null.
                        if (zipentry.Name.EndsWith(".a2l", StringComparison.OrdinalIgnoreCase))
                            return mZipFile.GetInputStream(zipentry);
                    }
                }
                catch
                { }
            }
            return null;
        }

        private ZipFile ZipFile
        {
            get
            {
                if (mZipFile == null)
                    OpenArchive();
                return mZipFile;
            }
        }

        public void OpenArchive()
        {
            try
            {
                if (mZipFile != null)
                    return;
                // A missing file or a failure while opening leaves mZipFile null, which OpenStream
                // and the search methods treat as an empty archive; the early return above keeps
                // an open archive from being replaced.
                if (File.Exists(mFullName))
                {
                    // Register instance
                    if (FindInstance(mFullName) == null)
                    {
                        s_LoadedFirmwareInformation[mFullName.ToLower()] = new WeakReference(this);
                    }
                    // Open archive with standard user password
                    mZipFile = new ZipFile(mFullName);
                    mZipFile.Password = "<zip-password>";
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
