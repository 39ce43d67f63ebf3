/*
 * Builds a list of device classes from the subfolders of the firmware repository, each holding the
 * firmware descriptions loaded from its *.mata2l files. Enum creates the repository folder if
 * needed and makes one entry per subfolder. Setting FullName derives the folder name and loads the
 * files at once. Files that fail to load are skipped, and Dispose passes disposal on to every
 * loaded entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace MAT
{
    public class DeviceClassInformation : System.IDisposable
    {
        private string mFullName;
        private string mName = string.Empty;

        #region -> A2LFiles

        private List<FirmwareInformation> mA2LFiles = new List<FirmwareInformation>();

        #endregion

        #region -> static Enum

        public static List<DeviceClassInformation> Enum()
        {
            List<DeviceClassInformation> list = new List<DeviceClassInformation>();
            try
            {
                // Creating a missing repository means the first call returns an empty list instead
                // of failing.
                if (!Directory.Exists(MATProject.FirmwareRepository))
                    Directory.CreateDirectory(MATProject.FirmwareRepository);

                string[] dirs = Directory.GetDirectories(MATProject.FirmwareRepository);
                foreach (string fullname in dirs)
                {
                    #region -> Create DeviceClassInformation

                    // The constructor reads the folder's files right away, so every subfolder is
                    // loaded during enumeration.
                    list.Add(new DeviceClassInformation(fullname));

                    #endregion
                }
            }
            catch (DirectoryNotFoundException)
            {
                // ignoriere, wenn Repository nicht gefunden wird
            }

            return list;
        }

        #endregion

        #region .ctor

        public DeviceClassInformation(string fullName)
        {
            FullName = fullName;
        }

        #endregion

        #region -> Dispose

        /// <summary>
        /// The loaded entries are disposed but stay in A2LFiles.
        /// </summary>
        public void Dispose()
        {
            foreach (FirmwareInformation fi in A2LFiles)
                fi.Dispose();
        }

        #endregion

        #region Properties

        public string FullName
        {
            get { return mFullName; }
            set
            {
                mFullName = value;
                if (Directory.Exists(mFullName))
                {
                    // The name is the last path segment; for example, Repo/DevA gives DevA.
                    mName = Path.GetFileName(mFullName);
                    EnumerateA2LFiles();
                }
                else
                    mName = string.Empty;
            }
        }

        public string Name
        {
            get { return mName; }
        }

        public List<FirmwareInformation> A2LFiles
        {
            get { return mA2LFiles; }
        }

        private void EnumerateA2LFiles()
        {
            // The list is cleared first so that setting FullName again replaces its contents
            // instead of appending to them.
            mA2LFiles.Clear();
            try
            {
                string[] files = Directory.GetFiles(mFullName, "*.mata2l");
                foreach (string fullname in files)
                {
                    // The catch is placed around each file, so one unreadable file is skipped
                    // while the remaining files still load.
                    try
                    {
                        FirmwareInformation fi = FirmwareInformation.CreateInstance(fullname);
                        mA2LFiles.Add(fi);
                    }
                    catch (Exception)
                    {
                        // ignoriere fehlerhafte Datei, weitere Dateien laden
                    }
                }



            }
            catch (DirectoryNotFoundException)
            {
                // ignoriere, wenn Verzeichnis nicht gefunden wird
            }
            catch (Exception)
            {
                // ignoriere sonstige Fehler
            }
        }

        #endregion

    }
}
