/*
 * Checks an assignment whose right side is a unary FloatToAscii expression with exactly one
 * argument, recording problems in ResultsHelper. The target must be a writable word-range variable
 * of length 7. The argument must be a float variable. Any invalid-type result leads to a single
 * generic IncompatibleLeftRightOperands entry before the accumulated results are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;


namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Checks IL=FloatToAscii(...) instruction
    /// </summary>
    public class FloatToAsciiRule : Rule
    {
        #region Local variables

        /// <summary>
        /// Operand1 holds the allowed types for the word-range target, and Operand2 holds the
        /// allowed types for the float source; the constructor fills both.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        protected List<SimpleOperandType> Operand2;

        #endregion

        #region Constructors

        public FloatToAsciiRule()
            : base()
        {
            this.IsRelevantFor = RuleAbout.Convert;
            // The target is a range of words with write access, and the source is a single float
            // with read-write access.
            this.Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write).ToList();
            this.Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();

            this._leftOperandAllowed.AddRange(this.Operand1);

        }// FloatToAsciiRule

        #endregion

        #region public methods

        /// <summary>
        /// Check the IL=FloatToAscii(...) instruction. It doesn't exist inside an expression
        /// </summary>
        /// <returns>list of results</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Comparisons and invalid binary instructions are not examined; base.Apply's results
            // are returned unchanged for them.
            if ((binaryInstruction.IsValidBinaryInstruction) && !binaryInstruction.IsValidComparison)
            {
                // <left> = FloatToAscii(<right>)
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Case instruction ... = FloatToAscii( ...), 
                    if ((binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.FloatToAscii) &&
                        (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1))
                    {
                        // 1) Check the LeftOperand type,  => %MW0.105:a = FloatToAscii(...), 
                        if (binaryInstruction.LeftOperand.IsVariable)
                        {
                            // The length is checked only once the type is accepted, so a wrong
                            // type yields one InvalidTypeLeftOperand rather than two results. For
                            // example, a word range of length 5 gives InvalidWordTableLength with
                            // the expected form "%MWi:7".
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {  //...%MW0.105:a = FloatToAscii (...),  =>error  
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            else if (binaryInstruction.LeftOperand.Variable.Length != 7)
                            {
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidWordTableLength, binaryInstruction.LeftOperand.ToString(UseSymbols), "FLOAT_TO_ASCII", "%MWi:7");
                            }
                        }
                        else  //...a =FloatToAscii (...), 
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));


                        // 2) Check the operand type,  => ... = FloatToAscii( &0MW100)
                        ComposedOperand right = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                        // Unlike IntToAsciiRule, a function block is not accepted here and falls
                        // to the else branch as an invalid argument, as a constant does.
                        if (right.IsVariable)
                        {
                            if (!Operand2.Contains(right.OperandType))
                            {   //... = FloatToAscii(&0MW100) 
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, right.ToString(UseSymbols));
                            }
                       }
                        else  // = FloatToAscii (4444.567)  or = FloatToAscii (&0MD1.0)
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, right.ToString(UseSymbols));

                    }
                }

                // 5) Add a generic message if at least one check failed
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                     (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));

                }
            }

            return this.ResultsHelper.Results;
        }

        #endregion
    } // FloatToAsciiRule
} // JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
