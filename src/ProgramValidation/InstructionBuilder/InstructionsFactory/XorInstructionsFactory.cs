/*
 * Describes the four XOR-family instructions, each made of a keyword, whitespace and one operand.
 * XOR and XORN accept an %X address or a bit object. XORF and XORR accept only an object that
 * supports rising and falling edges. Each keyword gets one pattern and one basic operator entity
 * with the same name.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Xor instructions
    /// </summary>
    public sealed class XorInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public XorInstructionsFactory()
        {
            InvalidateAll();
        }

        #region Protected overriden method

        /// <summary>
        /// Construct regex
        /// </summary>
        protected override void BuildRegex()
        {
            // "\s" requires whitespace right after the keyword. For "XORN %M1", the XOR pattern
            // fails at N and only the XORN pattern applies.
            AddPart(UnaryOperator, @"XOR\s", false);
            // The %X form and the readable or writable bit-object form are both added to the same
            // UnaryOperand part before the pattern is memorized.
            AddPart(UnaryOperand, @"%[X]\d+");
            AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);
            MemorizeRegex();

            AddPart(UnaryOperator, @"XORN\s");
            AddPart(UnaryOperand, @"%[X]\d+");
            AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);
            MemorizeRegex();

            AddPart(UnaryOperator, @"XORF\s");
            // XORF allows only an edge-capable bit and has no %X alternative.
            AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);
            MemorizeRegex();

            AddPart(UnaryOperator, @"XORR\s");
            AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);
            MemorizeRegex();
        }

        /// <summary>
        /// Construct operator entities models
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The entity names are the keywords without the trailing whitespace that the patterns
            // require.
            OperatorEntities.Add(new BasicOperatorEntity("XOR", false));
            OperatorEntities.Add(new BasicOperatorEntity("XORN", false));
            OperatorEntities.Add(new BasicOperatorEntity("XORF", false));
            OperatorEntities.Add(new BasicOperatorEntity("XORR", false));
        }

        #endregion
    }
}
