namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    #region Namespaces used
    using OperatorEntities;

    #endregion

    /// <summary>
    /// Factory for Grafcet Instructions
    /// </summary>
    public sealed class GrafcetInstructionsFactory : InstructionsBaseFactory
    {
        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        public GrafcetInstructionsFactory()
            : base()
        {
            InvalidateAll();
        }
        #endregion

        #region IInstructionsFactory Members

        /// <summary>
        /// Method building regex according to the Programming Rules.
        /// </summary>
        protected override void BuildRegex()
        {
            //Condition step instruction pattern
            AddPart(UnaryOperator, @"(=\*=|-\*-|\#|\#D)\s", false);
            // The alternatives have no anchors, so the step number range 1 to 200 holds only when
            // the built pattern bounds this part as a whole.
            AddPart(UnaryOperand, @"[1-9]\d?|1\d\d|200", false);
            MemorizeRegex();

            //Post-processing pattern
            AddPart(OnlyOneOperator, @"(=\*=)\sPOST", false);
            MemorizeRegex();

            //Abstract step instruction pattern
            AddPart(OnlyOneOperator, @"\#", false);
            MemorizeRegex();

        }

        /// <summary>
        /// Method building the Solver Operators.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            OperatorEntities.Add(new BasicOperatorEntity("=*=", false));
            OperatorEntities.Add(new BasicOperatorEntity("-*-", false));
            // # is registered twice, with false and with true, for the numbered and the bare
            // forms.
            OperatorEntities.Add(new BasicOperatorEntity("#", false));
            OperatorEntities.Add(new BasicOperatorEntity("#", true));
            OperatorEntities.Add(new BasicOperatorEntity("#D", false));
            OperatorEntities.Add(new BasicOperatorEntity("=*= POST", false));
        }

        #endregion
    }
}
