/*
 * Holds the main window plugin used to marshal document changes, exposes settings such as the
 * firmware repository and log folder, and reads license flags once at type initialization. Its
 * static constructor hooks the import/export file-open event. Every file opened or saved through
 * that framework therefore passes through OpenFileStreamEventArgs_OpenFileStream, which reads
 * zip-packed or plain files and writes new files as password-protected zips. GetQuantisation and
 * GetFormatter convert an A2L conversion method into the application's quantisation and number
 * formatter, supporting only identical and linear methods.
 */
using System;
using System.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Xml.XPath;

namespace MAT
{
    public static class MATProject
    {
        /// <summary>
        /// Prefix for resource keys, combined with a name after a colon as in StringResource +
        /// ":Interval_Changed".
        /// </summary>
        public const string StringResource = "App.MAT.Project.Properties.DocumentItems";
        public const string ZipPassword = "<zip-password>";

        private static MainWindowPlugin mMATPlugin;
        public static MainWindowPlugin MATPlugin
        {
            get { return mMATPlugin; }
            set { mMATPlugin = value; }
        }

        // Enable Megaline super functions from License file
        public static readonly bool Megaline;

        // Enable Velverix functions from License file
        public static readonly bool Velverix;

        /// <summary>
        /// Runs before the first use of any MATProject member; the license manager is initialized
        /// before any GetLicense call, using the path CommonAppDataPath\&lt;executable
        /// name&gt;.matlic.
        /// </summary>
        static MATProject()
        {
            // Register for opening a file stream
            Common.Framework.ImportExport.OpenFileStreamEvent.OnOpenFile += new EventHandler<Common.Framework.ImportExport.OpenFileStreamEvent>(OpenFileStreamEventArgs_OpenFileStream);
            // Initialize license manager for main exe name
            Common.Framework.Licensing.LicenseManager.Initialize(Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, string.Format("{0}.matlic",
                Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath))));
            // Each flag is true when the license manager returns a license of that name.
            Megaline = (Common.Framework.Licensing.LicenseManager.Current.GetLicense("Megaline") != null);
            Velverix = (Common.Framework.Licensing.LicenseManager.Current.GetLicense("Velverix") != null);
            // Check for Megaline license
            Common.A2L.A2LMegaCharacteristic.IGNORE_A2L_READONLY = Megaline;
            // The Megaline flag also lets A2L characteristics ignore their read-only marking,
            // while EXTEND_INTERNAL_RW follows its own license.
            Common.A2L.A2LMegaCharacteristic.EXTEND_INTERNAL_RW = Common.Framework.Licensing.LicenseManager.Current.GetLicense("EXTEND_INTERNAL_RW") != null;
        }

        /// <summary>
        /// Reading is chosen when the event carries no export object and writing otherwise; on
        /// success e.Stream receives a stream the caller owns, and the finally block closes only
        /// the handles not handed over.
        /// </summary>
        private static void OpenFileStreamEventArgs_OpenFileStream(object sender, Common.Framework.ImportExport.OpenFileStreamEvent e)
        {
            FileStream fileStream = null;
            Stream stream = null;
            ZipFile zipFile = null;
            string fileName = Path.GetFileName(e.FileName);
            try
            {
                // If this is reading
                if (e.ExportObject == null)
                {
                    // Open file
                    fileStream = new FileStream(e.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    // A file that is not a zip archive makes the ZipFile constructor throw
                    // ZipException, which the catch below turns into reading the file as plain
                    // data.
                    try
                    {
                        // Check if we can open it as compresed zip
                        zipFile = new ZipFile(fileStream);
                        // Set password
                        zipFile.Password = ZipPassword;
                        // Try to get an entry with the given name.
                        ZipEntry zipentry = zipFile.GetEntry(fileName);
                        // If no entry is present, check for first one of same type
                        if (zipentry == null)
                        {
                            // Falls back to the first entry ending with the same extension, with
                            // the dot escaped in the pattern; for data.matrs any entry ending in
                            // .matrs matches.
                            Regex regex = new Regex(string.Format(@"\{0}$", Path.GetExtension(fileName)));
                            foreach (ZipEntry entry in zipFile)
                            {
                                if (regex.IsMatch(entry.Name))
                                {
                                    zipentry = entry;
                                    break;
                                }
                            }
                        }

                        // If no entry matches, stream stays null and the event receives no stream.
                        if (zipentry != null)
                        {
                            stream = zipFile.GetInputStream(zipentry);
                            // The entry is copied fully into memory so the zip and file can be
                            // closed here; reading stops early if no more data arrives, leaving
                            // the rest of the buffer zero.
                            byte[] buffer = new byte[zipentry.Size];
                            int totalRead = 0;
                            while (totalRead < buffer.Length)
                            {
                                int read = stream.Read(buffer, totalRead, buffer.Length - totalRead);
                                if (read <= 0)
                                    break;
                                totalRead += read;
                            }
                            stream.Dispose();
                            stream = new MemoryStream(buffer);
                        }
                        zipFile.Close();
                        zipFile = null;
                        fileStream.Dispose();
                        fileStream = null;
                    }
                    catch (ZipException)
                    {
                        if (zipFile != null)
                        {
                            zipFile.Close();
                            zipFile = null;
                        }
                        fileStream.Dispose();
                        // The file is reopened fresh after the failed zip attempt, and this plain
                        // FileStream itself is handed to the caller.
                        fileStream = new FileStream(e.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                        stream = fileStream;
                    }
                }
                else
                {
                    // Open file
                    fileStream = new FileStream(e.FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                    // Create a zip container
                    zipFile = ZipFile.Create(fileStream);
                    // Set stream owner
                    zipFile.IsStreamOwner = true;
                    // Set password
                    zipFile.Password = ZipPassword;
                    // Create export stream
                    stream = new ZipWriterStream(zipFile, fileName, true);
                }
                // Clearing the locals after handing the stream over keeps the finally block from
                // closing the file and zip now owned by the returned stream; on the write path the
                // zip owns the file stream and the writer stream owns the zip.
                e.Stream = stream;
                // Don't dispose zipfile and filestream
                zipFile = null;
                fileStream = null;
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        public static void SaveSettings()
        {
            App.Properties.Settings.Current.Save();
        }

        #region IPluginMain Members

        public static string FirmwareRepository { get { return App.Properties.Settings.Current.FirmwareRepository; } }

        public static string LogFolder
        {
            get { return App.Properties.Settings.Current.LogFolder; }
            set { App.Properties.Settings.Current.LogFolder = value; }
        }

        public static bool HistoryLogEnabled
        {
            get { return App.Properties.Settings.Current.HistoryLogEnabled; }
            set { App.Properties.Settings.Current.HistoryLogEnabled = value; }
        }
        #endregion

        public static MAT.Data.Quantisation GetQuantisation(Common.A2L.A2LCompuMethod compuMethod)
        {
            switch (compuMethod.ConversionType)
            {
                case Common.A2L.eA2LConversionType.Identical:
                    return MAT.Data.Quantisation.Get(MAT.Data.Quantisation.eType.None);
                case Common.A2L.eA2LConversionType.Linear:
                    // Only a method with coefficients 0, 3 and 4 equal to zero and 5 nonzero is
                    // accepted; it yields [2]/[5] and [1]/[5], so coefficients {0, 2, 10, 0, 0, 4}
                    // give {2.5, 0.5}. Any other form throws NotSupported.
                    if (compuMethod.Coeffs[0] == 0 &&
                        compuMethod.Coeffs[3] == 0 &&
                        compuMethod.Coeffs[4] == 0 &&
                        compuMethod.Coeffs[5] != 0)
                    {
                        double[] coeffs = new double[] {
                            compuMethod.Coeffs[2] / compuMethod.Coeffs[5],
                            compuMethod.Coeffs[1] / compuMethod.Coeffs[5]};
                        return MAT.Data.Quantisation.Get(MAT.Data.Quantisation.eType.Linear, coeffs);
                    }
                    break;
            }
            throw new MAT.Data.MATException(MAT.Data.MATException.Code.NotSupported);
        }

        public static Common.IFormatter GetFormatter(Common.A2L.A2LCompuMethod compuMethod)
        {
            switch (compuMethod.ConversionType)
            {
                case Common.A2L.eA2LConversionType.Identical:
                    return Common.FormatterBase.Get(Common.ePredefinedFormatter.RawNumeric);
                case Common.A2L.eA2LConversionType.Linear:
                    // The C-style format is split on %, . and f, so %6.2f gives 6 and 2 and the
                    // default %9.3 gives 9 and 3 for digits and decimals.
                    string[] decimalPlaces = (compuMethod.Format ?? "%9.3").Split(new char[] { '%', '.', 'f' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    return new Common.Formatter.NumberFormatter { Digits = byte.Parse(decimalPlaces[0]), Decimals = byte.Parse(decimalPlaces[1]) };
                default:
                    throw new MAT.Data.MATException(MAT.Data.MATException.Code.NotSupported);
            }
        }
    }
}
