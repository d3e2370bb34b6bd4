using System.Globalization;
using System.Text;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// Readable names of the kinds of program elements, for the messages shown to the user.
    /// </summary>
    public static class ProgramElementTypeFormatter
    {
        /// <summary>
        /// The name of the kind in words: "RisingEdgeContact" gives "Rising edge contact",
        /// "COIL_SET" gives "Coil set".
        /// </summary>
        public static string ToString(ProgramElementTypes elementType)
        {
            string name = elementType.ToString();
            var words = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    words.Append(' ');
                    continue;
                }
                bool wordStart = i > 0 && char.IsUpper(c) && name[i - 1] != '_'
                                 && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1])));
                if (wordStart)
                {
                    words.Append(' ');
                }
                words.Append(words.Length == 0 ? char.ToUpper(c, CultureInfo.InvariantCulture) : char.ToLower(c, CultureInfo.InvariantCulture));
            }
            return words.ToString();
        }
    }
}
