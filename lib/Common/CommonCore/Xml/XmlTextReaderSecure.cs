using System.IO;
using System.Xml;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Xml
{
    /// <summary>
    /// XML reader that refuses document type definitions and resolves no external resource, so a
    /// file can't make it read other files or expand entities.
    /// </summary>
    public class XmlTextReaderSecure : XmlTextReader
    {
        /// <summary>
        /// Reads the file at <paramref name="path"/>.
        /// </summary>
        public XmlTextReaderSecure(string path)
            : base(path, new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            Secure();
        }

        /// <summary>
        /// Reads the stream.
        /// </summary>
        public XmlTextReaderSecure(Stream stream)
            : base(stream)
        {
            Secure();
        }

        /// <summary>
        /// Reads the text.
        /// </summary>
        public XmlTextReaderSecure(TextReader reader)
            : base(reader)
        {
            Secure();
        }

        /// <summary>
        /// Tells whether an <see cref="XmlException"/> message is the one given for a refused DTD.
        /// </summary>
        public static bool IsDtdExceptionMessage(string message)
        {
            return !string.IsNullOrEmpty(message)
                && message.IndexOf("DTD", System.StringComparison.OrdinalIgnoreCase) >= 0
                && message.IndexOf("prohibit", System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void Secure()
        {
            DtdProcessing = DtdProcessing.Prohibit;
            XmlResolver = null;
        }
    }
}
