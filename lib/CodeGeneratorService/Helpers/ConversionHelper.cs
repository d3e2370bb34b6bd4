namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Helpers
{
    /// <summary>
    /// Conversions between the values of the program and the words of the controller (BCD, bits).
    /// </summary>
    public static class ConversionHelper
    {
        /// <summary>
        /// Converts a decimal value into BCD (2026 gives 0x2026).
        /// </summary>
        public static int ToBcd(int value)
        {
            int result = 0;
            int shift = 0;
            while (value > 0)
            {
                result |= (value % 10) << shift;
                value /= 10;
                shift += 4;
            }

            return result;
        }

        /// <summary>
        /// Converts a BCD value back into decimal (0x2026 gives 2026).
        /// </summary>
        public static int FromBcd(int bcd)
        {
            int result = 0;
            int factor = 1;
            while (bcd > 0)
            {
                result += (bcd & 0xF) * factor;
                bcd >>= 4;
                factor *= 10;
            }

            return result;
        }

        /// <summary>
        /// Gives the two last decimal digits of the value in BCD, for the low byte of a word (4 gives 0x04).
        /// </summary>
        public static int ReturnTwoLastDigits(int value)
        {
            return ToBcd(value % 100);
        }

        /// <summary>
        /// Gives the two last decimal digits of the value in BCD, for the high byte of a word (7 gives 0x0700).
        /// </summary>
        public static int ReturnTwoFirstDigits(int value)
        {
            return ToBcd(value % 100) << 8;
        }

        /// <summary>
        /// Converts a value into an unsigned one; a negative value gives 0.
        /// </summary>
        public static uint ToUint(int value)
        {
            return value < 0 ? 0u : (uint)value;
        }

        /// <summary>
        /// Tells whether the bit <paramref name="bitIndex"/> of the word is set.
        /// </summary>
        public static bool GetBitFromWord(int word, int bitIndex)
        {
            return ((word >> bitIndex) & 1) == 1;
        }
    }
}
