using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Instructions written as an operator alone, without operand: negation, stack operations,
    /// closing parenthesis, end and return of program.
    /// </summary>
    public sealed class SingleInstructionFactory : InstructionsBaseFactory
    {
        private static readonly string[] SingleInstructions = { "N", "MPS", "MRD", "MPP", "NOP", "END", "ENDC", "ENDCN", "RET", "RETC", "RETCN" };

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleInstructionFactory"/> class.
        /// </summary>
        public SingleInstructionFactory()
        {
            InvalidateAll();
        }

        #region Protected overriden method

        protected override void BuildRegex()
        {
            AddPart(OnlyOneOperator, @"(" + string.Join("|", SingleInstructions) + @")", false);
            MemorizeRegex();

            AddPart(OnlyOneOperator, @"\)", false);
            MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
            foreach (var instruction in SingleInstructions)
            {
                OperatorEntities.Add(new BasicOperatorEntity(instruction, true));
            }

            OperatorEntities.Add(new BasicOperatorEntity(")", true));
        }

        #endregion
    }
}
