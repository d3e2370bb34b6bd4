using System.IO;
using System.Xml;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml
{
    /// <summary>
    /// XML document that loads through <see cref="XmlTextReaderSecure"/>: no DTD, no external resource.
    /// </summary>
    public class XmlDocumentSecure : XmlDocument
    {
        /// <summary>
        /// Creates an empty document that resolves no external resource.
        /// </summary>
        public XmlDocumentSecure()
        {
            XmlResolver = null;
        }

        /// <summary>
        /// Loads the file at <paramref name="filename"/>.
        /// </summary>
        public override void Load(string filename)
        {
            using (var reader = new XmlTextReaderSecure(filename))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Loads the stream.
        /// </summary>
        public override void Load(Stream inStream)
        {
            using (var reader = new XmlTextReaderSecure(inStream))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Loads the text.
        /// </summary>
        public override void Load(TextReader txtReader)
        {
            using (var reader = new XmlTextReaderSecure(txtReader))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Loads the XML text.
        /// </summary>
        public override void LoadXml(string xml)
        {
            using (var reader = new XmlTextReaderSecure(new StringReader(xml)))
            {
                Load(reader);
            }
        }
    }
}
