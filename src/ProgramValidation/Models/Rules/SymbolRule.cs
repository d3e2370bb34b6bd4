/*
 * Checks that the symbolic names used in an instruction exist among the project's PLC object
 * symbols. Apply gathers the operands to inspect, from both sides of an assignment and from the
 * inner operands of any expression, and passes each one to CheckSymbol. CheckSymbol splits a
 * symbol into name parts and asks the instruction validator manager whether each part is a valid
 * symbol name. It reports InexistantSymbol for a valid name that the PLC objects do not contain.
 */
#region using

using Microsoft.Practices.ServiceLocation;
using System;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// This costy animal check the symbol of the I/O
    /// </summary>
    public class SymbolRule : Rule
    {
        #region .ctor

        /// <summary>
        /// This costy animal check the symbol of the I/O
        /// </summary>
        public SymbolRule()
        {
            this.IsRelevantFor = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.RuleAbout.None;
        }

        #endregion

        #region Public for Loaded

        /// <summary>
        /// Look for Symbols in the instruction and check if they exist in the program symbols list
        /// </summary>
        /// <param name="binaryInstruction">Binary instruction to check</param>
        /// <returns>List of results, if there is no resul, the check is ok</returns>
        public override System.Collections.Generic.List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // UseSymbols is cleared only after base.Apply has run; the symbol lookups below do not
            // read it.
            this.UseSymbols = false;

            // Both sides are checked directly. If the right side is an expression, its operands
            // are checked too: left and right of a binary one, and every listed operand of a unary
            // one.
            if (binaryInstruction.IsValidBinaryInstruction)
            {
                this.CheckSymbol(binaryInstruction.LeftOperand);

                this.CheckSymbol(binaryInstruction.RightOperand);

                if (binaryInstruction.RightOperand.IsExpression)
                {
                    if (binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        this.CheckSymbol(binaryInstruction.RightOperand.Expression.LeftOperand);

                        this.CheckSymbol(binaryInstruction.RightOperand.Expression.RightOperand);
                    }
                    else
                    {
                        foreach (var operand in binaryInstruction.RightOperand.Expression.SingleOperand)
                        {
                            this.CheckSymbol(operand);
                        }
                    }
                }
            }

            // Checked separately from the binary branch, so an instruction that is valid as both
            // goes through both passes.
            if (binaryInstruction.IsValidUnaryInstruction)
            {
                // Single Instruction has Read-Write
                if (binaryInstruction.SingleOperand.IsExpression)
                {
                    // Operand is an expression
                    if (binaryInstruction.SingleOperand.Expression.IsBinary)
                    {
                        this.CheckSymbol(binaryInstruction.SingleOperand.Expression.LeftOperand);

                        this.CheckSymbol(binaryInstruction.SingleOperand.Expression.RightOperand);
                    }
                    else
                    {
                        // Check Pid
                        if (binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.UnaryExpressionOperator.Pid)
                        {
                            // For Pid, the whole single operand is checked rather than its inner
                            // operands.
                            this.CheckSymbol(binaryInstruction.SingleOperand);
                        }
                        else
                        {
                            foreach (var operand in binaryInstruction.SingleOperand.Expression.SingleOperand)
                            {
                                this.CheckSymbol(operand);
                            }
                        }
                    }
                }
                else if (binaryInstruction.SingleOperand.IsVariable || binaryInstruction.SingleOperand.IsFunctionBlock || binaryInstruction.SingleOperand.IsSymbol)
                {
                    // A plain variable, function block or symbol operand is checked as it stands;
                    // other kinds, such as values, are not looked at.
                    this.CheckSymbol(binaryInstruction.SingleOperand);
                }
            }

            return ResultsHelper.Results;
        }

        private void CheckSymbol(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.SimpleOperand simpleOperand)
        {
            // Invalid operands and operands that are not symbols are ignored.
            if (simpleOperand.IsValid)
            {
                if (simpleOperand.IsSymbol)
                {
                    // Separators are removed along with empty entries. So "A[B]" gives the parts A
                    // and B, "A.B" also gives A and B, and "A.B.C" gives three parts, which match
                    // neither branch below and are not checked.
                    string[] splitOperands = simpleOperand.Symbol.Split(
                         new string[] { ".", ":", "[", "]" }, StringSplitOptions.RemoveEmptyEntries);

                    if (splitOperands.Length == 2)
                    {
                        // Only parts the validator manager accepts as symbol names are looked up.
                        // The lookup uses the trimmed part in upper case, while the result reports
                        // the part untrimmed.
                        if (ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IInstructionValidatorManager>().IsValidSymbol(splitOperands[0].Trim()))
                        {
                            if (!JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(splitOperands[0].ToUpperInvariant().Trim()))
                            {
                                ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InexistantSymbol, splitOperands[0]);
                            }
                        }

                        // We do not make process of prefix named : RBT.MC_... >> Name error was in second part.
                        if (!simpleOperand.Symbol.Contains(":") && !simpleOperand.Symbol.Contains("."))
                        {
                            // Reached only for symbols with neither ':' nor '.', which leaves the
                            // bracket form such as "A[B]"; there the second part is checked the
                            // same way as the first.
                            if (ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IInstructionValidatorManager>().IsValidSymbol(splitOperands[1].Trim()))
                            {
                                if (!JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(splitOperands[1].ToUpperInvariant().Trim()))
                                {
                                    ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InexistantSymbol, splitOperands[1]);
                                }
                            }
                        }
                    }
                    else if (splitOperands.Length == 1)
                    {
                        // A single part is looked up trimmed but with its case unchanged.
                        if (ServiceLocator.Current.GetInstance<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IInstructionValidatorManager>().IsValidSymbol(splitOperands[0].Trim()))
                        {
                            if (!JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(splitOperands[0].Trim()))
                            {
                                ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InexistantSymbol, splitOperands[0]);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
