/*
 * Validates arithmetic instructions in which a function block parameter is the result or one of
 * the two terms of the right-hand expression. IsActive picks valid, non-comparison instructions
 * with a basic arithmetic right side that involve such a parameter. Execute passes the left
 * operand and both terms to CheckCompatibilityTypes, which writes each problem straight to
 * ResultsHelper and also yields the widest type of the two terms. Only when that check adds
 * nothing are the literal terms checked against that type's bounds. The single-argument RaiseError
 * override is empty, so no error here goes through it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules
{
    #region Using directives

    using System;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;
    #endregion

    /// <summary>
    /// This rule checks the validity of a FB arithmetic operation instruction.
    /// </summary>
    public class FbBasicOperationArithmeticRule : FbRuleBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FbBasicOperationArithmeticRule" /> class.
        /// </summary>
        public FbBasicOperationArithmeticRule()
        {
            this.IsRelevantFor = RuleAbout.Arithmetic;

            // Writable Word and DoubleWord simple operands are added to the inherited list of
            // allowed left operands.
            this._leftOperandAllowed.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.Write));
            this._leftOperandAllowed.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.Write));
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Checks the compatibility types.
        /// </summary>
        /// <param name="operand1">The operand1.</param>
        /// <param name="operand2">The operand2.</param>
        /// <param name="operand3">The operand3.</param>
        /// <param name="usedType">Type of the used.</param>
        /// <returns>Returns true if compatible.</returns>
        private bool CheckCompatibilityTypes(ComposedOperand operand1, SimpleOperand operand2, SimpleOperand operand3, out TypeClass usedType)
        {
            // Checks below do not return early, so several errors can pile up. Comparing this
            // count with the final count tells whether any check failed.
            int errorsCountBefore = this.ResultsHelper.Results.Count;

            // The result must go into a variable or a function block parameter. A literal or any
            // other kind of operand is reported here.
            if (!operand1.IsVariable && !operand1.IsFunctionBlock)
            {
                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, operand1.ToString(this.UseSymbols));
            }

            var accessRights = OperandHelper.GetOfflineAccessRight(operand1);

            // A left operand that cannot be written is reported. A system object gets
            // SystemObjectReadOnly with its base variable name; anything else gets
            // InvalidTypeLeftOperand. An operand already reported above can therefore be reported
            // twice.
            if (accessRights == AccessRight.ReadOnly || accessRights == AccessRight.Undefined)
            {
                if (OperandHelper.IsSystemObject(operand1.OperandType))
                {
                    this.ResultsHelper.AddResult(LadderValidationStates.SystemObjectReadOnly, operand1.Variable.BaseVariable);
                }
                else
                {
                    this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand,
                        operand1.ToString(this.UseSymbols));
                }
            }

            // Each term may be a variable, a function block parameter or a literal value. Both
            // terms use the same InvalidTypeOp2RightOperand state.
            if (!operand2.IsVariable && !operand2.IsFunctionBlock && !operand2.IsValue)
            {
                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand2.ToString(this.UseSymbols));
            }

            if (!operand3.IsVariable && !operand3.IsFunctionBlock && !operand3.IsValue)
            {
                this.ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand3.ToString(this.UseSymbols));
            }

            TypeClass maxType;
            // maxType receives the widest type of the two terms and is the type the result must
            // accept. If the terms do not combine, the added result makes the method return false
            // at the end.
            if (!OperandHelper.AreCompliantForArithmeticOperation(operand2, operand3, out maxType))
            {
                this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleRightRightOperands, operand2.ToString(this.UseSymbols), operand3.ToString(this.UseSymbols));
            }

            // A plain variable result must be strictly assignable from maxType.
            if (operand1.IsVariable)
            {
                TypeClass typeLeft = (TypeClass)OperandHelper.GetCompiledCode(operand1);
                if (!LanguageModelManager.Instance.TypeConverter.IsStrictlyAssignable(typeLeft, maxType))
                {
                    this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, operand1.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                }
            }
            else if (operand1.IsFunctionBlock)
            {
                var fbParameter = OperandHelper.FindFunctionBlockParameter(operand1.FunctionBlock);

                if (fbParameter != null)
                {
                    // When both terms are literals, the looser IsAssignable test is used. When
                    // either term is a variable or parameter, the strict test applies.
                    if (operand2.IsValue && operand3.IsValue)
                    {
                        if (!LanguageModelManager.Instance.TypeConverter.IsAssignable(fbParameter.CompiledType, maxType))
                        {
                            this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, operand1.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                        }
                    }
                    else
                    {
                        if (!LanguageModelManager.Instance.TypeConverter.IsStrictlyAssignable(fbParameter.CompiledType, maxType))
                        {
                            this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, operand1.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                        }
                    }
                }
                else
                {
                    // for the derived types !!!
                    TypeClass typeLeft = (TypeClass)OperandHelper.GetCompiledCode(operand1);
                    // When no parameter definition is found for the block, the compiled type of
                    // the operand itself is checked instead.
                    if (!LanguageModelManager.Instance.TypeConverter.IsStrictlyAssignable(typeLeft, maxType))
                    {
                        this.ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, operand1.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                    }
                }
            }

            // The value (TypeClass)(-1) marks failure. Example: with 3 results before and 3 after,
            // usedType is maxType and the method returns true. With 4 after, usedType is -1 and it
            // returns false.
            usedType = errorsCountBefore == this.ResultsHelper.Results.Count ? maxType : (TypeClass)(-1);
            return usedType != (TypeClass)(-1);
        }

        /// <summary>
        /// Checks the numeric value
        /// </summary>
        /// <param name="operandValue">The value of a SimpleOperand.</param>
        /// <param name="usedType">Type of the used.</param>
        /// <returns>Returns true if no errors are found.</returns>
        private bool CheckNumericValue(OperandValue operandValue, TypeClass usedType)
        {
            object value;
            // The literal is converted to usedType. If it does not fit, the error carries the
            // literal text and that type's minimum and maximum from TypeInfo.
            if (!OperandHelper.IsNumericValueValidForTypeClass(operandValue, usedType, out value))
            {
                this.RaiseError(LadderValidationStates.ValueOutOfBounds, operandValue.ToString(), FbRuleBase.TypeInfo.GetMinValue(usedType), FbRuleBase.TypeInfo.GetMaxValue(usedType));
                return false;
            }

            return true;
        }

        #endregion

        #region Internal

        /// <summary>
        /// Initialize validity.
        /// </summary>
        /// <param name="binaryInstruction"> The binary instruction</param>
        /// <returns>Return 'true' if rule has to be apply, otherwise 'false'.</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Comparisons, invalid instructions and right sides that are not basic arithmetic are
            // rejected before any operand is examined.
            if (!binaryInstruction.IsValidBinaryInstruction || binaryInstruction.IsValidComparison || !OperandHelper.IsBasicOperationArithmetic(binaryInstruction.RightOperand))
            {
                return false;
            }

            // A function block on the left counts only when GetFunctionBlock resolves it to a
            // non-null block.
            if (binaryInstruction.LeftOperand.IsFunctionBlock && OperandHelper.GetFunctionBlock(binaryInstruction.LeftOperand.FunctionBlock) != null)
            {
                return true;
            }

            // Otherwise, either term of the right-hand expression may be the resolvable function
            // block.
            if (binaryInstruction.RightOperand.IsExpression)
            {
                if (binaryInstruction.RightOperand.Expression.LeftOperand.IsFunctionBlock
                    && OperandHelper.GetFunctionBlock(binaryInstruction.RightOperand.Expression.LeftOperand.FunctionBlock) != null)
                {
                    return true;
                }

                if (binaryInstruction.RightOperand.Expression.RightOperand.IsFunctionBlock
                    && OperandHelper.GetFunctionBlock(binaryInstruction.RightOperand.Expression.RightOperand.FunctionBlock) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Executes the validation rule.
        /// </summary>
        protected override void Execute()
        {
            // The two terms are read from the right-hand expression without checks, so this relies
            // on IsActive having accepted the instruction as arithmetic.
            var leftOperand = this.AnalyzingInstruction.LeftOperand;
            var op2 = this.AnalyzingInstruction.RightOperand.Expression.LeftOperand;
            var operand3 = this.AnalyzingInstruction.RightOperand.Expression.RightOperand;

            TypeClass maxTypeAmongOperands;
            // Bounds are checked only after the types pass, because maxTypeAmongOperands is -1
            // when they do not.
            if (this.CheckCompatibilityTypes(leftOperand, op2, operand3, out maxTypeAmongOperands))
            {
                if (op2.IsValue)
                {
                    // Each literal term is checked on its own, so two out-of-range literals
                    // produce two ValueOutOfBounds errors.
                    this.CheckNumericValue(op2.Value, maxTypeAmongOperands);
                }

                if (operand3.IsValue)
                {
                    this.CheckNumericValue(operand3.Value, maxTypeAmongOperands);
                }
            }
        }

        /// <summary>
        /// Raise the relevant error.
        /// </summary>
        /// <param name="state">The state to raise</param>
        protected override void RaiseError(LadderValidationStates state)
        {
        }

        #endregion

        #endregion
    }
}
