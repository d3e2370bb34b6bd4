using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    ///  Represents instructions that performs instructions OR, OR(, ORN, OR(N, ORF, OR(F, ORR, OR(R
    /// </summary>
    public sealed class OrInstructionsFactory : InstructionsBaseFactory
    {
        #region constructor

        public OrInstructionsFactory()
        {
            // InvalidateAll starts the factory with nothing held, the same as the other
            // instruction factories.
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
            // OR
            this.AddPart(UnaryOperator, @"(OR\s|OR\(\s)");
            //Check if operand is 0 or 1
            this.AddPart(UnaryOperand, @"(0|1)");
            //Check if operand is %MXi
            this.AddPart(UnaryOperand, @"%[X]\d+");
            //Check if operand contains word
            this.AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);

            // The OR pattern covers OR and OR( together; both accept 0 or 1, %X steps and bit
            // objects.
            this.MemorizeRegex();

            // ORN
            this.AddPart(UnaryOperator, @"(ORN\s|OR\(N\s)");
            //Check if operand is %MXi
            this.AddPart(UnaryOperand, @"%[X]\d+");
            //Check if operand contains word
            this.AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);

            // ORN has no constant operand, matching ANDN and LDN.
            this.MemorizeRegex();

            // ORF
            this.AddPart(UnaryOperator, @"(ORF\s|OR\(F\s)");

            // The ORF and ORR forms take only edge bit objects.
            this.AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);

            this.MemorizeRegex();

            // ORR
            this.AddPart(UnaryOperator, @"(ORR\s|OR\(R\s)");

            this.AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);

            this.MemorizeRegex();
        }
#pragma warning restore 109
        
        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Each entry matches an operator text that BuildRegex recognises, including the
            // bracketed forms.
            this.OperatorEntities.Add(new BasicOperatorEntity("OR"));
            this.OperatorEntities.Add(new BasicOperatorEntity("OR("));
            this.OperatorEntities.Add(new BasicOperatorEntity("ORN"));
            this.OperatorEntities.Add(new BasicOperatorEntity("OR(N"));
            this.OperatorEntities.Add(new BasicOperatorEntity("ORF"));
            this.OperatorEntities.Add(new BasicOperatorEntity("OR(F"));
            this.OperatorEntities.Add(new BasicOperatorEntity("ORR"));
            this.OperatorEntities.Add(new BasicOperatorEntity("OR(R"));
        }

        #endregion
    }
}
