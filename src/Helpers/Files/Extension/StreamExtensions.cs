/*
 * Reads and sets a StreamReader's position in characters rather than in bytes of its base stream.
 * GetPosition reads the reader's private buffer fields by reflection; SetPosition turns a
 * character index back into a byte offset and seeks.
 */
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers.Files.Extension
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Subtracts the characters still buffered and unread (charLen - charPos) from the base
        /// stream position. For UTF-16 the bytes are turned into characters after removing a 2-byte
        /// BOM, e.g. position 102, charLen 50, charPos 10 gives (102-2)/2 - 50 + 10 = 10. Other
        /// encodings use the byte position directly as a character count.
        /// </summary>
        public static int GetPosition(this StreamReader reader)
        {
            var charPos = (int)reader.GetType().InvokeMember("charPos", BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, reader, null, CultureInfo.CurrentCulture);
            var charLen = (int)reader.GetType().InvokeMember("charLen", BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField, null, reader, null, CultureInfo.CurrentCulture);
            int reallen = (int)reader.BaseStream.Position;

            if (reader.CurrentEncoding == Encoding.Unicode)
            {
                reallen = (reallen - 2) / 2;
            }

            return reallen - charLen + charPos;
        }

        /// <summary>
        /// Inverse of GetPosition for UTF-16: character 10 becomes byte (10+1)*2 = 22, i.e. 2 BOM
        /// bytes plus 20. The buffer is discarded before seeking so stale characters are not
        /// returned after the jump.
        /// </summary>
        public static void SetPosition(this StreamReader reader, long position)
        {
            if (reader.CurrentEncoding == Encoding.Unicode)
            {
                position = (position + 1) * 2;
            }
            reader.DiscardBufferedData();
            reader.BaseStream.Seek(position, SeekOrigin.Begin);
        }
    }
}
