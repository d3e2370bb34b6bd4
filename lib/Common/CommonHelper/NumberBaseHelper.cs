using System;
using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonHelper
{
    /// <summary>
    /// Numbers written in the bases of the PLC language: decimal, "16#" hexadecimal, "2#" binary.
    /// </summary>
    public static class NumberBaseHelper
    {
        private const string HexadecimalPrefix = "16#";
        private const string BinaryPrefix = "2#";

        /// <summary>
        /// Gets a value indicating whether a text is written as a hexadecimal number ("16#...").
        /// </summary>
        public static bool IsAHexadecimal(string value)
        {
            return value != null && value.Trim().StartsWith(HexadecimalPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets a value indicating whether a text is written as a binary number ("2#...").
        /// </summary>
        public static bool IsABinary(string value)
        {
            return value != null && value.Trim().StartsWith(BinaryPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Reads a "16#" hexadecimal number; false when the text is no such number or too great.
        /// </summary>
        public static bool HexaToInt(string value, out int result)
        {
            result = 0;
            if (!IsAHexadecimal(value))
            {
                return false;
            }
            string digits = value.Trim().Substring(HexadecimalPrefix.Length);
            long number;
            if (digits.Length == 0 || !long.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number)
                || number > int.MaxValue)
            {
                return false;
            }
            result = (int)number;
            return true;
        }

        /// <summary>
        /// Reads a "2#" binary number; false when the text is no such number or too great.
        /// </summary>
        public static bool BinaryToInt(string value, out int result)
        {
            result = 0;
            if (!IsABinary(value))
            {
                return false;
            }
            string digits = value.Trim().Substring(BinaryPrefix.Length);
            if (digits.Length == 0)
            {
                return false;
            }
            long number = 0;
            foreach (char digit in digits)
            {
                if (digit != '0' && digit != '1')
                {
                    return false;
                }
                number = number * 2 + (digit - '0');
                if (number > int.MaxValue)
                {
                    return false;
                }
            }
            result = (int)number;
            return true;
        }

        /// <summary>
        /// Reads a number written in any of the bases as an unsigned 16-bit value; 0 when the text is
        /// no number of that range.
        /// </summary>
        public static ushort NumberToUshort(string value)
        {
            int number;
            bool read = IsAHexadecimal(value) ? HexaToInt(value, out number)
                : IsABinary(value) ? BinaryToInt(value, out number)
                : int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
            return read && number >= ushort.MinValue && number <= ushort.MaxValue ? (ushort)number : (ushort)0;
        }

        /// <summary>
        /// Gets the ';'-separated decimal text of the 16-bit words held by a buffer, each word read low
        /// byte first; an odd last byte is a word of its own.
        /// </summary>
        public static string UShortArrayToString(byte[] buffer)
        {
            var words = new List<string>();
            for (int i = 0; buffer != null && i < buffer.Length; i += 2)
            {
                int word = buffer[i] | (i + 1 < buffer.Length ? buffer[i + 1] << 8 : 0);
                words.Add(word.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(";", words);
        }
    }
}
