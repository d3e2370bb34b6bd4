using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// Which controller I/O may serve one signal of a pulse generator: bit n of <see cref="Mask"/> set = I/O n
    /// may; <see cref="DefaultValue"/> is the bit used by default.
    /// </summary>
    [Serializable]
    public class PropertyMapping
    {
        /// <summary>
        /// Gets or sets the I/O that may serve the signal, one bit each.
        /// </summary>
        public int Mask { get; set; }

        /// <summary>
        /// Gets or sets whether the user may choose the I/O (write) or it is fixed (read).
        /// </summary>
        public AccessRight Access { get; set; }

        /// <summary>
        /// Gets or sets whether the signal must have an I/O ("not used" is not offered).
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// Gets or sets the I/O used by default.
        /// </summary>
        public int DefaultValue { get; set; }
    }
}
