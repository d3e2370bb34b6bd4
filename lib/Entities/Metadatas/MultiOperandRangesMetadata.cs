using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Where multi-operand instructions and several function blocks a rung were allowed when
    /// the program was sent, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class MultiOperandRangesMetadata
    {
        /// <summary>Several function blocks allowed in one rung.</summary>
        public bool MultiFbAllowed { get; set; }

        /// <summary>Multi-operand instructions allowed in master task and free POUs.</summary>
        public bool MultiOperandInMastAndFreePouRangeAllowed { get; set; }

        /// <summary>Multi-operand instructions allowed in the periodic POU.</summary>
        public bool MultiOperandInFastPouRangeAllowed { get; set; }

        /// <summary>Multi-operand instructions allowed in user functions.</summary>
        public bool MultiOperandInUdfPouRangeAllowed { get; set; }

        /// <summary>Multi-operand instructions allowed in user function blocks.</summary>
        public bool MultiOperandInUdfbPouRangeAllowed { get; set; }

        /// <summary>
        /// The flags from the narrowest range to the widest: user function blocks, user
        /// functions, periodic POU, master task and free POUs, several function blocks.
        /// </summary>
        public bool[] ToArray()
        {
            return new[]
            {
                MultiOperandInUdfbPouRangeAllowed,
                MultiOperandInUdfPouRangeAllowed,
                MultiOperandInFastPouRangeAllowed,
                MultiOperandInMastAndFreePouRangeAllowed,
                MultiFbAllowed
            };
        }
    }
}
