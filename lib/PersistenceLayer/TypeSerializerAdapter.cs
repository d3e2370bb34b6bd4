using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer
{
    /// <summary>
    /// Adapter that writes its value with a plain <see cref="XmlSerializer"/> as the only child of the
    /// element it is given, and reads it back from there.
    /// </summary>
    public class TypeSerializerAdapter : ITypeSerializerAdapter
    {
        private readonly Type _type;
        private readonly XmlSerializer _serializer;

        /// <summary>
        /// Creates the adapter of <paramref name="type"/> over its serializer.
        /// </summary>
        public TypeSerializerAdapter(Type type, XmlSerializer serializer)
        {
            _type = type;
            _serializer = serializer;
            XmlNodeName = type.Name;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets the name of the element that holds the value.
        /// </summary>
        public string XmlNodeName { get; set; }

        /// <summary>
        /// No schema.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the value from the element the reader is on and moves past its end.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                Value = null;
                reader.Read();
                return;
            }

            int depth = reader.Depth;
            reader.ReadStartElement();
            reader.MoveToContent();
            Value = null;
            if (reader.NodeType == XmlNodeType.Element && _serializer.CanDeserialize(reader))
            {
                Value = _serializer.Deserialize(reader);
            }

            while (!reader.EOF && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                reader.Skip();
            }

            if (!reader.EOF)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the value inside the element the writer is in.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            if (Value == null)
            {
                return;
            }

            if (!_type.IsInstanceOfType(Value))
            {
                throw new InvalidOperationException(string.Format("{0} is not a {1}", Value.GetType().FullName, _type.FullName));
            }

            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            _serializer.Serialize(writer, Value, namespaces);
        }
    }
}
