namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    /// Represents an IL operation.
    /// </summary>
    public class ILOperation
    {
        /// <summary>
        /// Gets or sets the IL Instruction type.
        /// </summary>
        public ILInstructions InstructionType { get; set; }

        /// <summary>
        /// Gets or sets the IL Instruction operator.
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// Gets or sets the IL instruction operand.
        /// </summary>
        public string Operand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a
        /// comparison.
        /// </summary>
        public bool IsComparison { get; set; }
    }
}
