/*
 * Builds the validation patterns and operator entities for the AND family of bit-logic
 * instructions. BuildRegex forms four groups, one each for the plain, N, F and R forms.
 * BuildOperatorEntities registers the eight operator spellings. Both are protected overrides in a
 * sealed class and are never called here, so only InstructionsBaseFactory code runs them.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Basic and contact.
    /// </summary>
    public sealed class AndInstructionsFactory : InstructionsBaseFactory
    {
        #region constructor

        public AndInstructionsFactory()
        {
            this.InvalidateAll();
        }

        #endregion

        #region methods

        /// <summary>
        /// Builds regex.
        /// </summary>
#pragma warning disable 109
        protected override void BuildRegex()
        {
            //And
            this.AddPart(UnaryOperator, @"(AND\s|AND\(\s)");
            //Check if operand is 0 or 1
            this.AddPart(UnaryOperand, @"(0|1)");
            //Check if operand is %MXi
            this.AddPart(UnaryOperand, @"%[X]\d+");
            //Check if operand contains word
            this.AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);

            // Ends the plain AND group. Its operator accepts 'AND' or 'AND(' followed by
            // whitespace. Its operand may be the literal 0 or 1, '%X' plus digits such as '%X12',
            // or a read-write bit object.
            this.MemorizeRegex();

            //And
            this.AddPart(UnaryOperator, @"(ANDN\s|AND\(N\s)");
            //Check if operand is %MXi
            this.AddPart(UnaryOperand, @"%[X]\d+");

            // Unlike plain AND, the ANDN group has no 0 or 1 literal, so 'ANDN 1' can only be
            // accepted through this bit-object part.
            this.AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);

            this.MemorizeRegex();

            //And
            this.AddPart(UnaryOperator, @"(ANDF\s|AND\(F\s)");

            // ANDF and ANDR take only an edge-capable bit operand, with no literal or %X
            // alternative.
            this.AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);

            this.MemorizeRegex();

            //And
            this.AddPart(UnaryOperator, @"(ANDR\s|AND\(R\s)");

            this.AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);

            this.MemorizeRegex();
        }
#pragma warning restore 109

        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Each mnemonic is registered in its plain and bracketed spelling, matching the two
            // operator alternatives in each pattern group without their trailing whitespace.
            this.OperatorEntities.Add(new BasicOperatorEntity("AND"));
            this.OperatorEntities.Add(new BasicOperatorEntity("AND("));
            this.OperatorEntities.Add(new BasicOperatorEntity("ANDN"));
            this.OperatorEntities.Add(new BasicOperatorEntity("AND(N"));
            this.OperatorEntities.Add(new BasicOperatorEntity("ANDF"));
            this.OperatorEntities.Add(new BasicOperatorEntity("AND(F"));
            this.OperatorEntities.Add(new BasicOperatorEntity("ANDR"));
            this.OperatorEntities.Add(new BasicOperatorEntity("AND(R"));
        }

        #endregion
    }
}
