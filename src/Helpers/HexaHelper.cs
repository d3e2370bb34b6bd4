/*
 * Converts hexadecimal text written with a '#' prefix, optionally '16#', such as "16#1A2B" or
 * "#1A2B", into 16-bit, 32-bit and float values. IsAHexadecimal checks the shape of the text. The
 * three converters each strip the prefix and parse what is left. They report failure by returning
 * false with a zero result instead of throwing.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    using System.Linq;
    using System.Text.RegularExpressions;
    using System;
    using System.Globalization;

    public static class HexaHelper
    {
        public enum IntType
        {
            Int32,
            Int16,
        }

        #region StaticMethods

        /// <summary>
        /// Tests if the given string represents an hexadecimal
        /// </summary>
        /// <param name="hexadecimal">Hexadecimal must contains at least 1 hex character and be lower or equal to 8 hex character (4 for word, 8 for dword)</param>
        public static bool IsAHexadecimal(string hexadecimal)
        {
            // Null or empty input is rejected here before Split, which would throw on null.
            if (string.IsNullOrEmpty(hexadecimal))
            {
                return false;
            }

            // Only the text after the last '#' is length-checked: more than 8 digits cannot fit a
            // 32-bit double word, so "16#123456789" returns false.
            var parts = hexadecimal.Split('#');

            if (parts.Any())
            {
                var last = parts.Last();
                if (last.Length > 8)
                {
                    return false;
                }
            }

            // The pattern is not anchored, so the string passes when a '#' followed by at least
            // one hex digit appears anywhere in it; text without any '#' fails.
            var regEx = new Regex(@"\s*(16)?#[0-9a-fA-F]+\s*", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant); // The first part is optional
            return regEx.IsMatch(hexadecimal);
        }

        public static bool HexaToInt(string hexadecimal, out short result)
        {
            try
            {
                // "16#" is tried before a bare "#" so that its "16" is not left in front of the
                // digits.
                if (hexadecimal.Contains("16#"))
                {
                    hexadecimal = hexadecimal.Replace("16#", string.Empty);
                }
                else if (hexadecimal.Contains("#"))
                {
                    hexadecimal = hexadecimal.Replace("#", string.Empty);
                }

                // A word holds at most four hex digits; longer text returns false rather than
                // overflowing ushort.
                if (hexadecimal.Length > 4)
                {
                    result = 0;
                    return false;
                }

                // Parsing as unsigned and then casting keeps the bit pattern, so "16#FFFF" gives
                // 65535 and then -1.
                result = (short)ushort.Parse(hexadecimal, NumberStyles.HexNumber);
                return true;
            }
            catch (Exception)
            {
                // Null input (Contains throws), empty text and non-hex characters all end here
                // with result 0.
                result = 0;
                return false;
            }
        }

        public static bool HexaToDInt(string hexadecimal, out int result)
        {
            try
            {
                if (hexadecimal.Contains("16#"))
                {
                    hexadecimal = hexadecimal.Replace("16#", string.Empty);
                }
                else if (hexadecimal.Contains("#"))
                {
                    hexadecimal = hexadecimal.Replace("#", string.Empty);
                }

                // Only text longer than four digits is accepted, so "16#FF" returns false with 0,
                // while nine or more significant digits overflow uint and fall to the catch.
                if (hexadecimal.Length > 4)
                {
                    // In the default unchecked context "16#FFFFFFFF" parses to 4294967295 and
                    // casts to -1.
                    result = (int)uint.Parse(hexadecimal, NumberStyles.HexNumber);
                    return true;
                }

                result = 0;
                return false;
            }
            catch (Exception)
            {
                result = 0;
                return false;
            }
        }

        public static bool HexaToFloat(string hexadecimal, out float result)
        {
            try
            {
                if (hexadecimal.Contains("16#"))
                {
                    hexadecimal = hexadecimal.Replace("16#", string.Empty);
                }
                else if (hexadecimal.Contains("#"))
                {
                    hexadecimal = hexadecimal.Replace("#", string.Empty);
                }

                // Unlike HexNumber above, AllowHexSpecifier permits no surrounding whitespace.
                // There is no length check here, so an overflow lands in the catch.
                var num = uint.Parse(hexadecimal, NumberStyles.AllowHexSpecifier);
                var bytes = BitConverter.GetBytes(num);

                // GetBytes and ToSingle use the same machine byte order, so the integer's bits are
                // read as an IEEE 754 single: "16#3F800000" yields 1.0.
                result = BitConverter.ToSingle(bytes, 0);
                return true;
            }
            catch(Exception)
            {
                result = 0;
                return false;
            }
        }

        #endregion
    }
}
