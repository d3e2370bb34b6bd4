namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Class for Udf
    /// </summary>
    public sealed class UdfObjectInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Contructor
        /// </summary>
        public UdfObjectInstructionsFactory()
        {
            InvalidateAll();
        }

        #region Protected overriden method

        /// <summary>
        /// Construct regex
        /// </summary>
        protected override void BuildRegex()
        {
            // Matches the function's local object names only: numbered parameters, numbered
            // variables and the single return value %RET.
            AddPart(Operand1, @"%PARAM\d+|%VAR\d+|%RET");
            MemorizeRegex();
        }

        /// <summary>
        /// Construct operator entities models
        /// </summary>
        protected override void BuildOperatorEntities()
        {
        }

        #endregion
    }
}
