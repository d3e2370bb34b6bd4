using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Instructions written as an operator alone, without operand: negation, stack operations,
    /// closing parenthesis, end and return of program, the end of a grafcet transition (ENDT), the MULTIFB lines that bound a rung's
    /// several function blocks, edges (RISING/FALLING, with the index the
    /// program gives them), subroutine calls and starts (SRn, SRn:); and the jumps to a label
    /// (JMP/JMPC/JMPCN %Ln) with the label starts (%Ln:).
    /// </summary>
    public sealed class SingleInstructionFactory : InstructionsBaseFactory
    {
        private static readonly string[] SingleInstructions = { "N", "MPS", "MRD", "MPP", "NOP", "END", "ENDC", "ENDCN", "RET", "RETC", "RETCN", InstructionConstants.MultiFb, InstructionConstants.EndTransition };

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

            AddPart(OnlyOneOperator, "(" + InstructionConstants.RisingEdgeBlockInstruction + "|" + InstructionConstants.FallingEdgeBlockInstruction + @")(\d+)?", false);
            MemorizeRegex();

            AddPart(OnlyOneOperator, InstructionConstants.SubroutineStartText + "(" + InstructionConstants.SubroutineRange + ")(" + InstructionConstants.SubroutineEndText + ")?", false);
            MemorizeRegex();

            AddPart(UnaryOperator, "(" + InstructionConstants.JumpConditionalNotInstruction + "|" + InstructionConstants.JumpConditionalInstruction + "|" + InstructionConstants.JumpInstruction + @")\s", false);
            AddPart(Label, InstructionConstants.StartLabelText + "(" + InstructionConstants.JumpLabelRange + ")", false);
            MemorizeRegex();

            AddPart(Label, InstructionConstants.StartLabelText + "(" + InstructionConstants.JumpLabelRange + ")" + InstructionConstants.SubroutineEndText, false);
            MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
            foreach (var instruction in SingleInstructions)
            {
                OperatorEntities.Add(new BasicOperatorEntity(instruction, true));
            }

            OperatorEntities.Add(new BasicOperatorEntity(")", true));
            OperatorEntities.Add(new BasicOperatorEntity(InstructionConstants.RisingEdgeBlockInstruction, true));
            OperatorEntities.Add(new BasicOperatorEntity(InstructionConstants.FallingEdgeBlockInstruction, true));
            OperatorEntities.Add(new BasicOperatorEntity(InstructionConstants.JumpInstruction));
            OperatorEntities.Add(new BasicOperatorEntity(InstructionConstants.JumpConditionalInstruction));
            OperatorEntities.Add(new BasicOperatorEntity(InstructionConstants.JumpConditionalNotInstruction));
        }

        #endregion
    }
}
