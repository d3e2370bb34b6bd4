/*
 * Defines the S, R, ST and STN instructions for the instruction builder. BuildRegex builds three
 * patterns out of operator and operand parts, and a MemorizeRegex call closes each group of
 * AddPart calls. BuildOperatorEntities then adds one entity for each operator symbol that those
 * patterns use.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// InstructionsFactory for Assignement Instructions.
    /// </summary>
    public sealed class AssignementInstructionsInstructions : InstructionsBaseFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssignementInstructionsInstructions"/> class.
        /// </summary>
        public AssignementInstructionsInstructions()
        {  
            // The constructor does nothing except call the inherited InvalidateAll, and it calls
            // neither BuildRegex nor BuildOperatorEntities.
            InvalidateAll();
        }

        #region protected Method

        #region Regex
        /// <summary>
        /// Builds regex 
        /// </summary>
        protected override void BuildRegex()
        {
            // The S or R operator must be followed by one whitespace character, so "S" followed
            // directly by an operand does not fit this part.
            AddPart(UnaryOperator, @"(S|R)\s", false);
            AddPart(UnaryOperand,ObjectType.Bit, ObjectAccessType.Write);
            // %[X]\d+ accepts %X followed by one or more digits, for example %X12, and it sits in
            // the same operand slot as the writable Bit part.
            AddPart(UnaryOperand, @"%[X]\d+", false);
            MemorizeRegex();

            AddPart(UnaryOperator, @"(ST)\s", false);
            AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.Write);
            // The number after the dot is limited to 0–255: [01]?[0-9]?[0-9] covers 0–199,
            // 2[0-4][0-9] covers 200–249 and 25[0-5] covers 250–255, so %SC2.254 goes through the
            // third branch.
            AddPart(UnaryOperand, @"(%SC(\d+)\.([01]?[0-9]?[0-9]|2[0-4][0-9]|25[0-5]))", false);
            // Accepts %VFC or %HSC, then digits, a dot and one of R, S or M, for example %HSC0.R.
            AddPart(UnaryOperand, @"(%(VFC|HSC)(\d+)\.(R|S|M))", false);
            MemorizeRegex();

            // STN takes the writable Bit part and the VFC/HSC part but not the %SC part that ST
            // accepts.
            AddPart(UnaryOperator, @"(STN)\s", false);
            AddPart(UnaryOperand, ObjectType.Bit, ObjectAccessType.Write);
            AddPart(UnaryOperand, @"(%(VFC|HSC)(\d+)\.(R|S|M))", false);
            MemorizeRegex();
        }
        #endregion Regex

        #region Operator Entities
        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Each entity's symbol matches an operator text from BuildRegex, and all four pass
            // false as the second argument.
            OperatorEntities.Add(new BasicOperatorEntity("S", false));
            OperatorEntities.Add(new BasicOperatorEntity("R", false));

            OperatorEntities.Add(new BasicOperatorEntity("ST", false));

            OperatorEntities.Add(new BasicOperatorEntity("STN", false));
        }
        #endregion Operator Entities

        #endregion Protected Method
    }
}
