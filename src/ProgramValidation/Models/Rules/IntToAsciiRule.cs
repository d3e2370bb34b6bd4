/*
 * Checks an assignment whose right side is a unary IntToAscii expression with exactly one
 * argument, recording problems in ResultsHelper. The target must be a writable word-range variable
 * of length 4. The argument must be a word variable or a word function-block member. Any
 * invalid-type result adds one generic IncompatibleLeftRightOperands entry, and the helper's
 * accumulated results are returned.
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
    /// Checks IL=IntToAscii(...) instruction
    /// </summary>
    public class IntToAsciiRule : Rule
    {
        #region Local variables

        /// <summary>
        /// Operand1 holds the allowed types for the word-range target, and Operand2 holds the
        /// allowed types for the single-word source.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        protected List<SimpleOperandType> Operand2;

        #endregion

        #region Constructors

        /// <summary>
        /// Marks the rule as a conversion rule and builds the allowed-type lists once, so Apply
        /// only performs Contains lookups. The target types are also added to the base class's
        /// _leftOperandAllowed list.
        /// </summary>
        public IntToAsciiRule()
            : base()
        {
            this.IsRelevantFor = RuleAbout.Convert;
            this.Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.RangeWord, ObjectAccessType.Write).ToList();
            this.Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList();

            this._leftOperandAllowed.AddRange(this.Operand1);
        } // IntToAsciiRule

        #endregion

        #region public methods

        /// <summary>
        /// Check the IL=IntToAscii(...) instruction. It doesn't exist inside an expression
        /// </summary>
        /// <returns>list of results</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Only valid binary instructions that are not comparisons are examined; for anything
            // else the results come back as they stand after base.Apply.
            if ((binaryInstruction.IsValidBinaryInstruction) && !binaryInstruction.IsValidComparison)
            {
                // <left> = IntToAscii(<right>)
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Case instruction ... = IntToAscii( ...), 
                    if ((binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.IntToAscii) &&
                        (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1))
                    {
                        // 1) Check the LeftOperand type,  => %MW0.105:a = IntToAscii(...), 
                        if (binaryInstruction.LeftOperand.IsVariable)
                        {
                            // The length check runs only when the type is accepted. For example, a
                            // valid word range of length 7 yields InvalidWordTableLength with the
                            // expected form "%MWi:4".
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {  //...%MW0.105:a = IntToAscii (...),  =>error  
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            else if (binaryInstruction.LeftOperand.Variable.Length != 4)
                            {
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidWordTableLength, binaryInstruction.LeftOperand.ToString(UseSymbols), "INT_TO_ASCII", "%MWi:4");
                            }
                        }
                        else  //...a =IntToAscii (...), 
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));


                        // 2) Check the operand type,  => ... = IntToAscii( &0MW100)
                        ComposedOperand right = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                        // A function block argument is type-checked like a variable and is then
                        // also passed to CheckWordExtensionOnly, so both checks can add results
                        // for the same operand.
                        if (right.IsVariable || right.IsFunctionBlock)
                        {
                            if (!Operand2.Contains(right.OperandType))
                            {   //... = IntToAscii(&0MW100) 
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, right.ToString(UseSymbols));
                            }
                            if (right.IsFunctionBlock)
                                CheckWordExtensionOnly(right);
                        }
                        else  // = IntToAscii (&0MD1)...)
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

            // Returns everything accumulated in ResultsHelper, including results from base.Apply.
            return this.ResultsHelper.Results;
        }

        #endregion
    } // IntToAsciiRule
} // JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
