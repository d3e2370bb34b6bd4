using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Business.Helpers
{
    /// <summary>
    /// The order of PLC addresses: letters, then numbers as numbers ("%MW2" before "%MW10").
    /// </summary>
    public static class AddressComparer
    {
        /// <summary>
        /// Gets the comparer of addresses in ascending order.
        /// </summary>
        public static readonly IComparer<string> Instance = new MemoryComparator(true);
    }
}
