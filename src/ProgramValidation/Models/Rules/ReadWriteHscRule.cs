/*
 * Checks the single argument of ReadHsc and WriteHsc instructions. Apply first calls base.Apply.
 * It then looks only at a valid unary instruction whose operand is a non-binary expression using
 * one of those two operators and holding exactly one argument. That argument must be a high-speed
 * counter function block, single or double value, used through the extension V, VD, P or PD. Any
 * other argument adds an error, and the method returns ResultsHelper.Results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Rule handling the readHsc and the writeHsc functions
    /// </summary>
    public class ReadWriteHscRule : Rule
    {
        /// <summary>
        /// Accepted argument types. Apply treats the single-value and double-value lists the same
        /// way.
        /// </summary>
        protected List<SimpleOperandType> Operand;
        protected List<SimpleOperandType> OperandDouble;

        public ReadWriteHscRule()
        {
            IsRelevantFor = RuleAbout.None;

            Operand = new List<SimpleOperandType>
                          {
                              SimpleOperandType.HighSpeedCounterFunctionBlock
                          };

            OperandDouble = new List<SimpleOperandType>
                                {
                                    SimpleOperandType.HighSpeedCounterFunctionBlockDoubleValue
                                };
        }

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The list returned by the base call is not used; results are read from ResultsHelper
            // at the end.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidUnaryInstruction && binaryInstruction.SingleOperand.IsExpression &&
                !binaryInstruction.SingleOperand.Expression.IsBinary)
            {
                if (binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadHsc ||
                    binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteHsc)
                {
                    // Expressions with zero or several arguments add no result here.
                    if (binaryInstruction.SingleOperand.Expression.SingleOperand.Count == 1)
                    {
                        ComposedOperand operand = binaryInstruction.SingleOperand.Expression.SingleOperand.First();
                        if (operand.IsFunctionBlock)
                        {
                            if (!Operand.Contains(operand.OperandType) && !OperandDouble.Contains(operand.OperandType))
                            {
                                // A function block of another type, such as a timer, is reported
                                // as InvalidTypeOperand with its text.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOperand, operand.ToString(UseSymbols));
                            }
                            else if(!(new string[] { "V", "VD", "P", "PD" }).Any(item => item.Equals(operand.FunctionBlock.Extension)))
                            {
                                // The extension test uses case-sensitive string equality, so an
                                // extension written as vd fails and is reported with the base
                                // variable and the extension.
                                ResultsHelper.AddResult(LadderValidationStates.InexistantSubDescriptor, new string[] { operand.FunctionBlock.BaseVariable, operand.FunctionBlock.Extension });
                            }                            
                        }
                        else
                        {
                            // An argument that is not a function block, such as a plain memory
                            // word, is reported as InvalidTypeOperand.
                            ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOperand, operand.ToString(UseSymbols));
                        }
                    }
                }
            }
            
            return ResultsHelper.Results;
        }
    }
}
