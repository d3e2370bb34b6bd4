using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Tells which SMS encoding a text fits: the GSM 7-bit default alphabet (with its extension table)
    /// or Unicode (UCS-2, characters of the basic multilingual plane only).
    /// </summary>
    public static class EncodingHelper
    {
        /// <summary>
        /// The characters of the GSM 03.38 default alphabet.
        /// </summary>
        private const string GsmBasicCharacters =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

        /// <summary>
        /// The characters of the GSM 03.38 extension table (sent with an escape).
        /// </summary>
        private const string GsmExtensionCharacters = "\f^{}\\[~]|€";

        /// <summary>
        /// Gets whether every character of <paramref name="text"/> belongs to the GSM alphabet.
        /// </summary>
        public static bool IsGsm(string text)
        {
            return string.IsNullOrEmpty(text)
                || text.All(c => GsmBasicCharacters.IndexOf(c) >= 0 || GsmExtensionCharacters.IndexOf(c) >= 0);
        }

        /// <summary>
        /// Gets whether <paramref name="text"/> can be sent as Unicode (UCS-2): no surrogate halves,
        /// so no character outside the basic multilingual plane.
        /// </summary>
        public static bool IsUnicode(string text)
        {
            return string.IsNullOrEmpty(text) || !text.Any(char.IsSurrogate);
        }
    }
}
