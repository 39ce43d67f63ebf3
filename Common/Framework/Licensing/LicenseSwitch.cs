/*
 * A named license entry that can be marked disabled, serialised as XML attributes; LicenseManager
 * treats a disabled entry as absent.
 */
using System.ComponentModel;

namespace Common.Framework.Licensing
{
    public class LicenseSwitch : XmlSerializable, ILicense
    {
		string mName;
		string mDescription;
		bool mDisabled;

		[System.Xml.Serialization.XmlAttribute()]
		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		[System.Xml.Serialization.XmlAttribute()]
		[DefaultValue(false)]
		public string Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}

		[System.Xml.Serialization.XmlAttribute()]
		[DefaultValue(false)]
		public bool Disabled
		{
			get { return mDisabled; }
			set { mDisabled = value; }
		}
    }
}
