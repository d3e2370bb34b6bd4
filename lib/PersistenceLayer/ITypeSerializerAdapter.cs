using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Reads and writes one value of a given type as the content of an XML element.
    /// </summary>
    public interface ITypeSerializerAdapter : IXmlSerializable
    {
        /// <summary>
        /// Gets or sets the value written by WriteXml and read by ReadXml.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets or sets the name of the element that holds the value.
        /// </summary>
        string XmlNodeName { get; set; }
    }
}
