/*
 * Bit and number-base helpers for integers given as ints or decimal strings. The ReplaceBit
 * methods set or clear one bit with a shifted mask, and the 16-bit ones truncate to 16 bits. The
 * Convert methods parse a decimal string and format it in another base. Binary and hex output is
 * zero-padded to the type's full width, and binary can be split into bytes. ExtractBitFromInt32
 * reads one bit from the padded 32-bit binary text.
 */
using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    public static class ValueTobaseNumberHelper
    {
        /// <summary>
        /// Replaces the value of the bit.
        /// </summary>
        /// <param name="number">The number to change.</param>
        /// <param name="bitIndex">Index of the bit.</param>
        /// <param name="bitValue">if set to <c>true</c> [bit value].</param>
        public static short Int16ReplaceBit(this int number, int bitIndex, bool bitValue)
        {
            // The ushort cast keeps only the low 16 bits, so 0x12345 becomes 0x2345 before the bit
            // change.
            ushort number2 = (ushort)number;
            if (bitValue)
            {
                // The final short cast reinterprets bit 15 as the sign: setting bit 15 of 0x7FFF
                // gives 0xFFFF, returned as -1.
                return (short)(number2 | (1 << bitIndex));
            }
            else
            {
                // Clearing uses the inverted mask: clearing bit 0 of 5 gives 4.
                return (short)(number2 & (~(1 << bitIndex)));
            }
        }

        public static ushort UInt16ReplaceBit(this int number, int bitIndex, bool bitValue)
        {
            ushort number2 = (ushort)number;
            if (bitValue)
            {
                return (ushort)(number2 | (1 << bitIndex));
            }
            else
            {
                return (ushort)(number2 & (~(1 << bitIndex)));
            }
        }

        public static int Int32ReplaceBit(this int number, int bitIndex, bool bitValue)
        {
            int number2 = number;
            if (bitValue)
            {
                // Shift counts on int use only their low five bits, so bitIndex 32 acts like 0,
                // and bitIndex 31 sets the sign bit.
                return number2 | (1 << bitIndex);
            }
            else
            {
                return number2 & (~(1 << bitIndex));
            }
        }

        /// <summary>
        /// Bits are counted from the least significant end, so the index is mirrored into the
        /// string. For "5" the text ends in 0101: bit 0 maps to position 31 and gives "1".
        /// Unparseable text or a bit of 32 or more gives an empty string.
        /// </summary>
        public static string ExtractBitFromInt32(string number, int bit)
        {
            string bitBinaryString = ConvertFromInt32(number, 2);
            if (bitBinaryString.Length > bit)
            {
                bit = bitBinaryString.Length - (bit + 1);
                return bitBinaryString[bit].ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return string.Empty;
            }
        }

        ///<summary>
        /// Splits a string into substrings of specified length.
        /// </summary>
        /// <param name="str">String to split.</param>
        /// <param name="chunkSize">Chunk size. Must be great than 0.</param>
        private static IEnumerable<string> WholeChunks(string str, int chunkSize)
        {
            // The string length must be a multiple of chunkSize, or the last Substring call
            // throws; the callers pass 8 with 16- or 32-character text.
            for (int i = 0; i < str.Length; i += chunkSize)
                yield return str.Substring(i, chunkSize);
        }

        #region Conversion with bases

        public static string ConvertFromInt16(this string number, int numBase, bool split = false)
        {
            string binaryString = string.Empty;
            short num;
            // Input that is not a decimal short, such as "40000", returns an empty string.
            if (short.TryParse(number, out num))
            {
                // Negative numbers come out in two's complement, so -1 in base 16 is "ffff",
                // upper-cased below to "FFFF".
                binaryString = System.Convert.ToString(num, numBase);
                if (numBase == 2)
                {
                    binaryString = binaryString.ToUpper(CultureInfo.InvariantCulture).PadLeft(16, '0');
                    // With split set, 5 in base 2 becomes "00000000 00000101".
                    if (split)
                        binaryString = string.Join(" ", WholeChunks(binaryString, 8));
                }
                else if (numBase == 16)
                {
                    binaryString = binaryString.ToUpper(CultureInfo.InvariantCulture).PadLeft(4, '0');
                }
            }
            return binaryString;
        }

        public static string ConvertFromInt32(this string number, int numBase, bool split = false)
        {
            string binaryString = string.Empty;
            int num;
            if (int.TryParse(number, out num))
            {
                // Other bases, such as 8 or 10, are returned without padding or case change.
                binaryString = System.Convert.ToString(num, numBase);
                if (numBase == 2)
                {
                    binaryString = binaryString.ToUpper(CultureInfo.InvariantCulture).PadLeft(32, '0');
                    if (split)
                        binaryString = string.Join(" ", WholeChunks(binaryString, 8));
                }
                else if (numBase == 16)
                {
                    // Hex is padded to eight digits: 255 gives "000000FF".
                    binaryString = binaryString.ToUpper(CultureInfo.InvariantCulture).PadLeft(8, '0');
                }
            }
            return binaryString;
        }

        #endregion Conversion with bases
    }
}
