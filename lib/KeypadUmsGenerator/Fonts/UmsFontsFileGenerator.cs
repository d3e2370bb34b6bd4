/*
 * Builds the fonts UMS content from the state stored by Initialize, which must run before
 * Generate; a null character array gives a failed result. Generate merges the given characters
 * with the optional printable ASCII range, drops duplicates, sorts them, then writes the count and
 * each 16-bit code through a kind-2 UmsWriter.
 */
using System.Collections.Generic;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Fonts
{
    /// <summary>
    /// Writes the fonts file: the count of characters, then each character in ascending order.
    /// </summary>
    public class UmsFontsFileGenerator : IUmsFontsFileGenerator
    {
        private char[] _characters;
        private int _version;
        private bool _includeAscii;

        /// <inheritdoc />
        public void Initialize(char[] characters, int version, bool includeAscii)
        {
            _characters = characters;
            _version = version;
            _includeAscii = includeAscii;
        }

        /// <inheritdoc />
        public IUmsFileGenerationResult Generate(bool withHeader)
        {
            if (_characters == null)
            {
                return new UmsFileGenerationResult(null);
            }

            IEnumerable<char> characters = _characters;
            if (_includeAscii)
            {
                // Range(0x20, 0x5F) yields 95 codes, 0x20 through 0x7E, so the space character is
                // included and DEL is not.
                characters = characters.Concat(Enumerable.Range(0x20, 0x5F).Select(code => (char)code));
            }
            // Distinct runs before the count is taken, so a character passed in and also added
            // from the ASCII range is counted and written once; ordering is by numeric char code.
            char[] sorted = characters.Distinct().OrderBy(character => character).ToArray();
            var writer = new UmsWriter(2, _version, withHeader);
            writer.WriteCount(sorted.Length);
            foreach (char character in sorted)
            {
                writer.WriteChar(character);
            }
            return new UmsFileGenerationResult(writer.ToArray());
        }
    }
}
