using System.IO;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator
{
    /// <summary>
    /// Writes the common layout of the UMS files: an optional header (the tag "UMS", the file kind
    /// and the version), then little-endian counts and UTF-16 strings each preceded by its length.
    /// </summary>
    internal sealed class UmsWriter
    {
        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _writer;

        /// <summary>
        /// Starts a file of the given kind.
        /// </summary>
        public UmsWriter(byte kind, int version, bool withHeader)
        {
            _writer = new BinaryWriter(_stream, Encoding.Unicode);
            if (withHeader)
            {
                _writer.Write(Encoding.ASCII.GetBytes("UMS"));
                _writer.Write(kind);
                _writer.Write(version);
            }
        }

        /// <summary>
        /// Writes a count.
        /// </summary>
        public void WriteCount(int count)
        {
            _writer.Write(count);
        }

        /// <summary>
        /// Writes a string as its length in characters then its UTF-16 characters.
        /// </summary>
        public void WriteString(string value)
        {
            value = value ?? string.Empty;
            _writer.Write((ushort)value.Length);
            _writer.Write(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// Writes one UTF-16 character.
        /// </summary>
        public void WriteChar(char value)
        {
            _writer.Write((ushort)value);
        }

        /// <summary>
        /// Gets the bytes written.
        /// </summary>
        public byte[] ToArray()
        {
            _writer.Flush();
            return _stream.ToArray();
        }
    }
}
