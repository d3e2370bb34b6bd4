using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Entities
{
    /// <summary>
    /// The character that ends (or fills) a string in PLC words for a CPU's <see cref="StringEndChars"/> setting.
    /// </summary>
    public static class StringEndCharsExtensions
    {
        /// <summary>
        /// Gets the end character: the 0 character when strings end with one; with no end character,
        /// the 0 character when <paramref name="zeroWhenNone"/> is set, else a space (the filler).
        /// </summary>
        public static char ToChar(this StringEndChars stringEndChars, bool zeroWhenNone)
        {
            if (stringEndChars == StringEndChars.None && !zeroWhenNone)
            {
                return ' ';
            }

            return '\0';
        }
    }
}
