using System;
using System.Globalization;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Numbers written in the IEC forms the I/O scanner dialogs accept: decimal, "16#FF" (hexadecimal)
    /// and "2#101" (binary).
    /// </summary>
    public static class NumberBaseHelper
    {
        private const string HexaPrefix = "16#";
        private const string BinaryPrefix = "2#";

        /// <summary>
        /// Gets a value indicating whether the text is written as a hexadecimal number ("16#...").
        /// </summary>
        public static bool IsAHexadecimal(string value)
        {
            return value != null && value.Trim().StartsWith(HexaPrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets a value indicating whether the text is written as a binary number ("2#...").
        /// </summary>
        public static bool IsABinary(string value)
        {
            return value != null && value.Trim().StartsWith(BinaryPrefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads a hexadecimal number ("16#FF", underscores allowed between digits).
        /// </summary>
        /// <returns>False when the digits aren't hexadecimal or don't fit an int.</returns>
        public static bool HexaToInt(string value, out int result)
        {
            result = 0;
            if (!IsAHexadecimal(value))
            {
                return false;
            }
            var digits = value.Trim().Substring(HexaPrefix.Length).Replace("_", string.Empty);
            return digits.Length > 0 && int.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Reads a binary number ("2#101", underscores allowed between digits).
        /// </summary>
        /// <returns>False when the digits aren't binary or don't fit an int.</returns>
        public static bool BinaryToInt(string value, out int result)
        {
            result = 0;
            if (!IsABinary(value))
            {
                return false;
            }
            var digits = value.Trim().Substring(BinaryPrefix.Length).Replace("_", string.Empty);
            if (digits.Length == 0 || digits.Length > 31 || digits.Any(c => c != '0' && c != '1'))
            {
                return false;
            }
            result = Convert.ToInt32(digits, 2);
            return true;
        }

        /// <summary>
        /// Reads a number in any of the three forms and keeps its low 16 bits; text that isn't a
        /// number gives 0.
        /// </summary>
        public static ushort NumberToUshort(string value)
        {
            int number;
            if (IsAHexadecimal(value))
            {
                HexaToInt(value, out number);
            }
            else if (IsABinary(value))
            {
                BinaryToInt(value, out number);
            }
            else if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                number = 0;
            }
            return unchecked((ushort)number);
        }

        /// <summary>
        /// Writes bytes as 16-bit words (low byte first) in decimal, separated by ';', the form of an
        /// initialization value. An odd last byte makes a word of its own.
        /// </summary>
        public static string UShortArrayToString(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return string.Empty;
            }
            var words = new string[(bytes.Length + 1) / 2];
            for (var i = 0; i < words.Length; i++)
            {
                var low = bytes[2 * i];
                var high = 2 * i + 1 < bytes.Length ? bytes[2 * i + 1] : (byte)0;
                words[i] = ((ushort)(low | (high << 8))).ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(";", words);
        }
    }
}
