using System.Collections;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Extensions
{
    /// <summary>
    /// Reading of bit masks.
    /// </summary>
    public static class BitArrayExtensions
    {
        /// <summary>
        /// Gets the positions of the bits that are set, in ascending order.
        /// </summary>
        /// <param name="bits">The bits.</param>
        public static int[] GetTrueBitsPosition(this BitArray bits)
        {
            var positions = new List<int>();
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i])
                {
                    positions.Add(i);
                }
            }
            return positions.ToArray();
        }
    
        /// <summary>
        /// Gets the position of the first bit that has <paramref name="value"/>, or -1 where none has.
        /// </summary>
        public static int GetFirstBitWithValue(this BitArray bits, bool value)
        {
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == value)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
