using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>Provides a helper that encapsulates some *TryParse* methods</summary>
    public static class TryParseHelper
    {
        /// <summary>Converts the specified string representation of a number to its 32-bit signed integer equivalent.</summary>
        /// <param name="value">A string containing a number to convert.</param>
        /// <returns>A 32-bit signed integer equivalent to the number contained in value.</returns>
        public static int TryParseInt(string value)
        {
            // Zero is returned for null, empty or unparsable input, so callers cannot tell a
            // failed parse from a real zero.
            var result = 0;
            
            // Only a lowercase "0x" prefix selects hex parsing; "0X1F" falls to the decimal branch
            // and yields zero.
            if (value != null && value.StartsWith("0x"))
            {
                // Remove the first two characters, as they're used to identify an hexadecimal string.
                var stringLength = value.Length;
                value = (value.Substring(2, stringLength - 2));
                
                // "0x1F" parses as 31. HexNumber allows no sign, so "0x-1" yields zero, while
                // "0xFFFFFFFF" yields -1 because the hex digits are read as raw 32-bit bits.
                int.TryParse(value, NumberStyles.HexNumber, null, out result);
            }
            else
            {
                // Decimal parsing uses the current culture, and values outside the Int32 range
                // yield zero rather than throwing.
                int.TryParse(value, out result);
            }

            return result;
        }

        /// <summary>Converts the specified string representation of a logical value to its Boolean equivalent.</summary>
        /// <param name="value">A string containing the value to convert.</param>
        /// <returns>true if value is equivalent to TrueString; false if value is equivalent to FalseString.</returns>
        public static bool TryParseBool(string value)
        {
            bool result;
            // Null, empty or unrecognised text leaves result false, so false is both a parsed
            // value and the failure value.
            bool.TryParse(value, out result);
            return result;
        }
    }
}
