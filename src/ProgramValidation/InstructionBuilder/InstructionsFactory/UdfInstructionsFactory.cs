/*
 * Describes a single UDF token, made of the letters UDF followed by digits, which forms the whole
 * instruction as its only operator. The token is registered as a basic operator entity named
 * "UDF".
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Udf instruction
    /// </summary>
    public sealed class UdfInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public UdfInstructionsFactory()
        {
            InvalidateAll();
        }

        #region Protected overriden method

        /// <summary>
        /// Construct regex
        /// </summary>
        protected override void BuildRegex()
        {
            // "\d+" requires at least one digit, so UDF12 fits the pattern and a bare UDF does
            // not.
            AddPart(OnlyOneOperator, @"UDF\d+");
            MemorizeRegex();
        }

        /// <summary>
        /// Construct operator entities models
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The entity name omits the digits, so every numbered UDF maps to this one entity.
            OperatorEntities.Add(new BasicOperatorEntity("UDF", false));
        }

        #endregion
    }
}
