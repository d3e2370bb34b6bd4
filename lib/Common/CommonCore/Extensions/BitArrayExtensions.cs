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
    }
}
