/*
 * Validates assignments whose right side is a ConcatW expression that joins two word operands into
 * a double-word target. The constructor builds the allowed types from the instruction patterns:
 * double-word types with write access for the target, and read-write word types without legacy
 * ones for both joined operands. Apply checks the target, then each joined operand, then the
 * integer and hexadecimal form of any literal operand. If a type error was found, it adds a
 * generic incompatibility result; all results gather in ResultsHelper, whose list is returned.
 */
#region using

using System.Linq;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class ConcatwRule : Rule
    {
        #region Properties

        /// <summary>
        /// Types allowed for the assignment target: the DoubleWord pattern types with write access.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand1;

        /// <summary>
        /// Types allowed for both joined operands: the WordWithoutLegacy pattern types with
        /// read-write access.
        /// </summary>
        protected System.Collections.Generic.List<JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.SimpleOperandType> Operand2Or3;

        #endregion

        #region .ctor

        /// <summary>
        /// Check the concat rule for the iw100.10 := 16#1234 : 64#15 : 16#555; instruction
        /// </summary>
        public ConcatwRule()
        {
            // Marks this rule as concerning conversions.
            this.IsRelevantFor = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.RuleAbout.Convert;

            this.Operand1 = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.DoubleWord, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectAccessType.Write).ToList();
            this.Operand2Or3 = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionPatterns.GetAllowedSimpleOperands(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectType.WordWithoutLegacy, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns.ObjectAccessType.ReadWrite).ToList();

            // Only the double-word target types join the inherited left allow list.
            this._leftOperandAllowed.AddRange(this.Operand1);
        }

        #endregion

        #region Public for Instruction Validator and unit test

        /// <summary>
        /// Cechk concatw instuction validity
        /// </summary>
        /// <param name="binaryInstruction">instruction to check</param>
        /// <returns>List of result</returns>
        public override System.Collections.Generic.List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Comparisons and invalid binary instructions skip every check.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // For all instructions, the lest operand must be of type Integer type
                if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary &&
                    (binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.BinaryExpressionOperator.ConcatW))
                {
                    // Check Left Operand
                    if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                    {
                        // Before all, Check type of operand
                        if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                        {
                            // Error : dint is needed
                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(this.UseSymbols));
                        }

                        // A function-block target is passed to CheckDoubleExtensionOnly with a
                        // null instruction, even when its type already failed the check above.
                        if (binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // result shall be a dint
                            // if left Operand is a work word extension, convert is not possible
                            this.CheckDoubleExtensionOnly(binaryInstruction.LeftOperand, null);
                        }
                    }
                    else
                    {
                        // Not an accepted operand
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(this.UseSymbols));
                    }

                    // Check left
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                    {
                        // Before all, Check type of operand
                        if (!Operand2Or3.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
                        {
                            // Error : word is needed
                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(this.UseSymbols));
                        }
                    }
                    else
                    {
                        // Not an accepted operand
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(this.UseSymbols));
                    }

                    // Ceck right
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable || binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                    {
                        // Before all, Check type of operand
                        if (!Operand2Or3.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
                        {
                            // Error : word is needed
                            ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(this.UseSymbols));
                        }
                    }
                    else
                    {
                        // Not an accepted operand
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(this.UseSymbols));
                    }

                    // The joined operands were accepted above only as variables or literal values.
                    // A function block fails there, with InvalidTypeOp2RightOperand for the first
                    // operand and InvalidTypeOp3RightOperand for the second. A literal first
                    // operand is also checked by CheckInteger and then CheckHexaInteger, on top of
                    // its type test.
                    if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
                    {
                        this.CheckInteger(binaryInstruction.RightOperand.Expression.LeftOperand);

                        this.CheckHexaInteger(binaryInstruction.RightOperand.Expression.LeftOperand);
                    }

                    // The same literal checks apply to the second joined operand; each side is
                    // handled on its own, so both literals in one instruction can each add
                    // results.
                    if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
                    {
                        this.CheckInteger(binaryInstruction.RightOperand.Expression.RightOperand);

                        this.CheckHexaInteger(binaryInstruction.RightOperand.Expression.RightOperand);
                    }
                }

                // Any of the three invalid-type results in ResultsHelper brings one generic
                // incompatibility result, unless one is already there. This also runs when the
                // right side is not a ConcatW expression.
                if (ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp2RightOperand) ||
                    ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.InvalidTypeOp3RightOperand))
                {
                    // Add the gterneric error to be more clear
                    if (!ResultsHelper.Contains(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums.LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(this.UseSymbols), binaryInstruction.RightOperand.ToString(this.UseSymbols));
                    }
                }
            }

            return ResultsHelper.Results;
        }

        #endregion
    }
}
