using System;
using System.Xml;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Helpers
{
    /// <summary>
    /// Writes a value as an XML element through the adapter of its type.
    /// </summary>
    public static class ReadWriteXmlHelper
    {
        private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";
        private const string XsdNamespace = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Writes <paramref name="value"/> as the element <paramref name="nodeName"/>, without namespace
        /// declarations, so the same value always gives the same text.
        /// </summary>
        public static void WriteObjectCustom(XmlWriter writer, ITypeSerializerProvider provider, Version projectVersion, bool forCompilation, string nodeName, object value)
        {
            WriteObject(writer, provider, projectVersion, forCompilation, nodeName, value, false);
        }

        /// <summary>
        /// Writes <paramref name="value"/> as the element <paramref name="nodeName"/> declaring the xsi and
        /// xsd namespaces on it.
        /// </summary>
        public static void WriteObjectWithNamespaceAttributes(XmlWriter writer, ITypeSerializerProvider provider, Version projectVersion, bool forCompilation, string nodeName, object value)
        {
            WriteObject(writer, provider, projectVersion, forCompilation, nodeName, value, true);
        }

        private static void WriteObject(XmlWriter writer, ITypeSerializerProvider provider, Version projectVersion, bool forCompilation, string nodeName, object value, bool withNamespaces)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var adapter = provider.GetSerializerAdapter(value.GetType(), projectVersion, forCompilation);
            adapter.XmlNodeName = nodeName;
            adapter.Value = value;

            writer.WriteStartElement(nodeName);
            if (withNamespaces)
            {
                writer.WriteAttributeString("xmlns", "xsi", null, XsiNamespace);
                writer.WriteAttributeString("xmlns", "xsd", null, XsdNamespace);
            }

            adapter.WriteXml(writer);
            writer.WriteEndElement();
        }
    }
}
