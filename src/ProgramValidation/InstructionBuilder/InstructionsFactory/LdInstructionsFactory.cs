using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Represents instruction factory for LD, LD(, LDN, LD(N, LDF, LD(F, LDR, LD(R
    /// </summary>
    public sealed class LdInstructionsFactory : InstructionsBaseFactory
    {
        #region constructor

        public LdInstructionsFactory()
        {
            // InvalidateAll clears held state so the base class rebuilds the patterns and
            // entities.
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
            // LD = %M[x]
            this.AddPart(UnaryOperator, @"(LD\s|LD\(\s)");
            //Check if operand is 0 or 1 
            this.AddPart(UnaryOperand, @"(0|1)");
            //Check if operand is %MXi 
            this.AddPart(UnaryOperand, @"%[X]\d+");
            //Check if operand contains word 
            this.AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);
            // Only LD accepts system bits; the index after the dot is limited to 0 to 255, e.g.
            // %SC3.17 or %SC0.255, while %SC0.256 fails.
            this.AddPart(UnaryOperand, @"(%SC(\d+)\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5]))");

            this.MemorizeRegex();

            // LDN = %M[x]
            this.AddPart(UnaryOperator, @"(LDN\s|LD\(N\s)");
            //Check if operand is %MXi 
            this.AddPart(UnaryOperand, @"%[X]\d+");
            //Check if operand contains word 
            this.AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.ReadWrite);

            // LDN has no 0 or 1 constant, so a negated constant load is rejected.
            this.MemorizeRegex();

            // LDF = %M[x]
            this.AddPart(UnaryOperator, @"(LDF\s|LD\(F\s)");
            //Check if operand contains word 
            this.AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);

            // Edge loads accept only edge bit objects.
            this.MemorizeRegex();

            // LDR = %M[x]
            this.AddPart(UnaryOperator, @"(LDR\s|LD\(R\s)");
            //Check if operand contains word 
            this.AddPart(UnaryOperand, ObjectType.BitRisingFallingEdge, ObjectAccessType.ReadWrite);

            this.MemorizeRegex();
        }
#pragma warning restore 109

        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Bracketed LD forms are registered beside the plain ones, as for AND and OR.
            this.OperatorEntities.Add(new BasicOperatorEntity("LD"));
            this.OperatorEntities.Add(new BasicOperatorEntity("LD("));
            this.OperatorEntities.Add(new BasicOperatorEntity("LDN"));
            this.OperatorEntities.Add(new BasicOperatorEntity("LD(N"));
            this.OperatorEntities.Add(new BasicOperatorEntity("LDF"));
            this.OperatorEntities.Add(new BasicOperatorEntity("LD(F"));
            this.OperatorEntities.Add(new BasicOperatorEntity("LDR"));
            this.OperatorEntities.Add(new BasicOperatorEntity("LD(R"));
        }

        #endregion
    }
}
