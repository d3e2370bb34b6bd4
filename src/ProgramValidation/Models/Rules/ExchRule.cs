/*
 * Validates a unary instruction whose single operand is a one-operand EXCH expression, adding
 * findings to ResultsHelper and returning its Results list. Apply reads the number after "EXCH" in
 * the operator name. It requires that number to lie between MinExch and MaxExch and to have a
 * matching %MSG object configured. It then requires the expression's operand to be a variable
 * whose type is listed in Operands. Instructions of any other shape get no checks here.
 */
#region

using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using System.Globalization;
using JaldeMex.Automation.SoMachineBasic.Entities;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// This rule validates instructions that have one left operand (variable) and a right operand 
    /// that uses unary expression operator "EXCH{n}"
    /// </summary>
    public class ExchRule : Rule
    {
        /// <summary>
        /// Inclusive bounds for the EXCH number; they also appear in the messages as "EXCH1" and
        /// "EXCH3".
        /// </summary>
        protected const int MinExch = 1;
        protected const int MaxExch = 3;
        protected List<SimpleOperandType> Operands;

        public ExchRule()
        {
            IsRelevantFor = RuleAbout.Communication;
            Operands = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write).ToList(); 
        }        

        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);
            // All five conditions must hold before anything is checked; the Count test is what
            // lets First() below take the one operand without failing.
            if (binaryInstruction.IsValidUnaryInstruction && binaryInstruction.SingleOperand.IsExpression && !binaryInstruction.SingleOperand.Expression.IsBinary && binaryInstruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Exchange && binaryInstruction.SingleOperand.Expression.SingleOperand.Count == 1)
            {
                #region Check EXCH type
                //---Test LeftOperand type-----------------------------------------------------
                int exchType;
                if (binaryInstruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name.StartsWith("EXCH"))
                {
                    // The text after "EXCH" is parsed as an int, so "EXCH2" gives 2, while "EXCH"
                    // alone or "EXCHA" fails to parse and reports InvalidExchange.
                    if (int.TryParse(binaryInstruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name.Substring("EXCH".Length, binaryInstruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name.Length - "EXCH".Length), out exchType))
                    {
                        // Example: "EXCH4" parses to 4, above MaxExch, so ValueOutOfBounds is
                        // reported and the %MSG lookup is skipped.
                        if (exchType < MinExch || exchType > MaxExch)
                        {
                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds, "EXCH" + exchType, "EXCH" + MinExch, "EXCH" + MaxExch);
                        }
                        else if(SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(string.Format(CultureInfo.InvariantCulture, "%MSG{0}", exchType), false, true) == null)
                        {
                            // An in-range number still needs its "%MSG{n}" object, formatted with
                            // the invariant culture; if "EXCH2" finds no %MSG2, the configuration
                            // is reported as incompatible.
                            ResultsHelper.AddResult(LadderValidationStates.IncompatibleConfigurationForExchInstruction, "EXCH" + exchType);
                        }
                    }
                    else
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidExchange, "EXCH", "EXCH" + MinExch, "EXCH" + MaxExch); 
                    }


                }
                else
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidExchange, "EXCH", "EXCH" + MinExch, "EXCH" + MaxExch);
                }
                #endregion

                #region Check type
                // The operand type check runs even when the EXCH name was rejected, so one
                // instruction can collect several results.
                ComposedOperand item = binaryInstruction.SingleOperand.Expression.SingleOperand.First();
                if (item.IsVariable)
                {
                    if (!Operands.Contains(item.OperandType))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOperand, item.ToString(UseSymbols));
                    }
                }
                else
                {
                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOperand, item.ToString(UseSymbols)); 
                }
                #endregion
            } 
            return ResultsHelper.Results;
        }
    }
}
