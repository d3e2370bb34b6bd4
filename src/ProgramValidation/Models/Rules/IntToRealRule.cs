/*
 * Checks an assignment whose right side is a unary IntToReal expression with exactly one argument,
 * recording problems in ResultsHelper. The target must be a writable float variable or a float
 * function-block member. The source must be a word variable or a word function-block member.
 * Function-block operands additionally go through the matching extension check. Any invalid-type
 * result adds a single generic IncompatibleLeftRightOperands entry before the accumulated results
 * are returned.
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
    /// Checks IL=IntToReal(...) instruction
    /// </summary>
    public class IntToRealRule : Rule
    {
        #region Local variables

        /// <summary>
        /// Operand1 holds the allowed float target types, and Operand2 holds the allowed word
        /// source types without the legacy forms.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        protected List<SimpleOperandType> Operand2;

        #endregion

        #region Constructors

        /// <summary>
        /// Marks the rule as a conversion rule and fills both lists; the float target types are
        /// also added to the base class's _leftOperandAllowed list.
        /// </summary>
        public IntToRealRule()
            : base()
        {
            this.IsRelevantFor = RuleAbout.Convert;
            this.Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
            this.Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.ReadWrite).ToList();

            this._leftOperandAllowed.AddRange(this.Operand1);

        }// IntToRealRule

        #endregion

        #region public methods

        /// <summary>
        /// Check the IL=IntToReal(...) instruction. It doesn't exist inside an expression
        /// </summary>
        /// <returns>list of results</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            base.Apply(binaryInstruction);

            // Comparisons and invalid binary instructions skip every check here, so only
            // base.Apply's results are returned for them.
            if ((binaryInstruction.IsValidBinaryInstruction) && !binaryInstruction.IsValidComparison)
            {
                // <left> = IntToReal(<right>)
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    // Case instruction ... = IntToReal( ...), 
                    if ((binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.IntToReal) &&
                        (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1))
                    {
                        // 1) Check the LeftOperand is ok  =>...
                        if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                        {
                            // The type check and the extension check are independent, so a
                            // function-block target can collect both InvalidTypeLeftOperand and
                            // whatever CheckFloatExtensionOnly adds.
                            if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                            {  //...a = IntToReal (...),  =>error  
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }
                            if (binaryInstruction.LeftOperand.IsFunctionBlock)
                                CheckFloatExtensionOnly(binaryInstruction.LeftOperand);
                        }
                        else
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));


                        // 2) Check the operand 1 type,  => ... = IntToReal( &0MW100)
                        ComposedOperand right = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                        // A constant such as 1000, or any operand that is neither a variable nor a
                        // function block, is reported as InvalidTypeOp2RightOperand.
                        if (right.IsVariable || right.IsFunctionBlock)
                        {
                            if (!Operand2.Contains(right.OperandType))
                            {   //... = IntToReal(&0MW100) 
                                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, right.ToString(UseSymbols));
                            }
                            // The source side uses CheckWordExtensionOnly, while the target side
                            // uses CheckFloatExtensionOnly, which matches the word-to-float
                            // direction of the conversion.
                            if (right.IsFunctionBlock)
                                CheckWordExtensionOnly(right);
                        }
                        else  // = IntToReal (1000)...)
                            this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, right.ToString(UseSymbols));

                    }
                }

                // 3) Add a generic message if at least one check failed
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                     (ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)))
                {
                    // The generic result is added once, whether one or both invalid-type states
                    // are present, and it uses the text of the whole left and right operands.
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));

                }
            }

            return this.ResultsHelper.Results;
        }

        #endregion
    } // IntToRealRule
}
