/*
 * Validates a standalone PID instruction whose single operand is a unary Pid expression over
 * exactly one operand. That inner operand must be a literal of Integer type. When symbols are not
 * in use, the instruction's whole operand text must also be a known address that is allocated
 * among the PLC objects. Findings are added to ResultsHelper and its list is returned.
 */
#region using

using System.Linq;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class PidRule : Rule
    {
        #region Properties

        /// <summary>
        /// Integer is the only accepted type for the Pid operand.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand;

        #endregion

        #region .ctor

        /// <summary>
        /// Check the pid rule for PID Work_object instruction loop := PID IW0;
        /// </summary>
        public PidRule()
        {
            this.IsRelevantFor = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.RuleAbout.None;

            this.Operand = new System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType>()
            {
                JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType.Integer,
            };
        }

        #endregion

        #region Public for Loaded

        /// <summary>
        ///  Check the validity of the binary instruction
        /// </summary>
        public override System.Collections.Generic.List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Any other shape, including a Pid with zero or several operands, adds nothing.
            if (binaryInstruction.IsValidUnaryInstruction &&
                binaryInstruction.SingleOperand.IsExpression &&
                !binaryInstruction.SingleOperand.Expression.IsBinary &&
                binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.UnaryExpressionOperator.Pid &&
                binaryInstruction.SingleOperand.Expression.SingleOperand.Count == 1)
            {
                var op = binaryInstruction.SingleOperand.Expression.SingleOperand.First();
                if (op.IsValue)
                {
                    if (!Operand.Contains(op.OperandType))
                    {
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOperand, op.ToString(this.UseSymbols));
                    }

                    // Starts true because, when UseSymbols is set, the condition short-circuits
                    // and ContainsAddress never assigns it; the else-if branch then adds no
                    // NonAllocatedDescriptor result.
                    var allocated = true;
                    // The lookup uses the text of the whole single operand, not just the inner
                    // value. An unknown address gives InexistantDescriptor, and a known but
                    // unallocated one gives NonAllocatedDescriptor.
                    if (!this.UseSymbols && !JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(binaryInstruction.SingleOperand.ToString(this.UseSymbols), out allocated))
                    {
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InexistantDescriptor, binaryInstruction.SingleOperand.ToString(this.UseSymbols));
                    }
                    else if (!allocated)
                    {
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.NonAllocatedDescriptor, binaryInstruction.SingleOperand.ToString(this.UseSymbols));
                    }
                }
                else
                {
                    // Variables, function blocks and any other non-literal operand are rejected
                    // with the same invalid-type state.
                    ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOperand, op.ToString(this.UseSymbols));
                }
            }

            return ResultsHelper.Results;
        }

        #endregion
    }
}
