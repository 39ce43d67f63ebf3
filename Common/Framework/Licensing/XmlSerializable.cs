/*
 * Base class whose IXmlSerializable members report no schema and hand XML reading and writing of
 * the derived object to AppXmlReader and AppXmlWriter.
 */
namespace Common.Framework.Licensing
{
    /// <summary>
    /// Base class for classes serialised with the application's XML serialiser
    /// </summary>
    public class XmlSerializable : System.Xml.Serialization.IXmlSerializable
    {
        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            return null;
        }

        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            // Here this is the runtime derived instance, so the reader receives, for example, a
            // LicenseManager rather than the base class.
            Common.Framework.Serialisation.AppXmlReader.ReadXml(reader, this);
        }

        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            Common.Framework.Serialisation.AppXmlWriter.WriteXml(writer, this);
        }
    }
}
