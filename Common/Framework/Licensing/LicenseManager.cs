/*
 * Holds the application's licenses in memory, keyed by name, as one process-wide instance reached
 * through Current, and stores them as XML through AppXmlReader and AppXmlWriter. Initialize must
 * run before Current is used: it loads the named file or starts empty, and it fixes the file that
 * Save writes to. Import merges licenses from another file into Current. GetLicense hides disabled
 * entries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Common.Framework.Serialisation;
using Common.Framework.ImportExport;

namespace Common.Framework.Licensing
{
    public class LicenseManager : XmlSerializable
    {
		/// <summary>
		/// Null until Initialize is called.
		/// </summary>
		static LicenseManager mCurrent = null;
		string mFilename = null;
		/// <summary>
		/// Names are compared by the default string comparer, so lookups are case-sensitive.
		/// </summary>
		Dictionary<string, ILicense> mLicenses = new Dictionary<string, ILicense>();
		
		public static LicenseManager Current
		{
			get { return LicenseManager.mCurrent; }
		}

		public static void Initialize(string filename)
		{
			// Try to read
			mCurrent = Load(filename);
			if (mCurrent == null)
			{
				// Create new one
				mCurrent = new LicenseManager();
			}
			// Set filename. Whatever came from the file
			// is temporary and may not be used
			mCurrent.mFilename = filename;
		}

		/// <summary>
		/// Returns null instead of throwing when the file cannot be opened or parsed, since every
		/// exception is swallowed below.
		/// </summary>
		private static LicenseManager Load(string filename)
		{
			LicenseManager lm = null;
			Stream fileStream = null;
			AppXmlReader appXmlReader = null;
			try
			{
				fileStream = OpenFileStreamEvent.OpenFile(typeof(LicenseManager), null, filename);
				appXmlReader = new AppXmlReader(fileStream);
				lm = appXmlReader.Deserialize(
						typeof(LicenseManager), null) as LicenseManager;
			}
			catch (Exception)
			{
				// Ignore errors
			}
			finally
			{
				if (appXmlReader != null)
				{
					appXmlReader.Close();
				}
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			if (lm != null)
			{
				lm.mFilename = filename;
			}
			return lm;
		}

		internal bool Import(string filename)
		{
			LicenseManager lm = Load(filename);
			if (lm == null)
			{
				return false;
			}
			// Licenses go into Current through Add. A name already present in Current throws
			// ArgumentException, and licenses added before it stay in place.
			foreach (ILicense license in lm.mLicenses.Values)
			{
				LicenseManager.Current.Add(license);
			}
			return true;
		}

		internal void Remove(ILicense license)
		{
			// Removing a name that is not present does nothing.
			mLicenses.Remove(license.Name);
		}

		internal bool Save()
		{
			// Passing Current as the export object makes OpenFile create or overwrite the file
			// unless a subscriber supplies a stream. This call sits outside the try, so a failure
			// to open propagates to the caller.
			Stream fileStream = OpenFileStreamEvent.OpenFile(
				typeof(LicenseManager), 
				LicenseManager.Current,
				LicenseManager.Current.mFilename);
			AppXmlWriter appXmlWriter = null;
			try
			{
				appXmlWriter = new AppXmlWriter(fileStream);
				appXmlWriter.Serialize(LicenseManager.Current);
				// succeeded
				return true;
			}
			catch (Exception)
			{
				// Ignore errors
			}
			finally
			{
				if (appXmlWriter != null)
				{
					appXmlWriter.Close();
				}
			}
			// failed
			return false;
		}

		[System.Xml.Serialization.XmlElement()]
		public ILicense[] Licenses
		{
			get 
			{
				// Returns a copy, so changes to the array do not affect the stored map.
				ILicense[] licenses = new ILicense[mLicenses.Count];
				mLicenses.Values.CopyTo(licenses, 0);
				return licenses;
			}
			set
			{
				// All existing licenses are replaced. A duplicate name in the new set throws
				// ArgumentException from Add after the map has already been cleared.
				mLicenses.Clear();
				foreach (ILicense license in value)
				{
					Add(license);
				}
			}
		}

		private void Add(ILicense license)
		{
			mLicenses.Add(license.Name, license);
		}

		public ILicense GetLicense(string name)
		{
			ILicense license = null;
			mLicenses.TryGetValue(name, out license);
			// An unknown name and a disabled license both give null.
			if (license == null || license.Disabled)
			{
				return null;
			}
			return license;
		}

		public T GetLicense<T>(string name) where T : class
		{
			// The result is also null when the license exists but is not of type T.
			return GetLicense(name) as T;
		}
	}
}
