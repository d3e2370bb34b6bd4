namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules
{
    #region Using directives

    using System.Globalization;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;

    #endregion

    /// <summary>
    /// This rule checks the validity of a FB numeric comparison instruction.
    /// </summary>
    public class FbNumericComparisonRule : FbComparisonRuleBase
    {
        #region Methods

        #region Private

        /// <summary>
        /// Initializes validity.
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction.</param>
        /// <returns>Returns 'true' if the rule has to be apply, otherwise 'false'.</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Only comparisons are handled; axis and motion reference operands on either side are
            // excluded.
            return base.IsActive(binaryInstruction)
                   && binaryInstruction.IsValidComparison
                   && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.PtoAxisRef
                   && binaryInstruction.RightOperand.OperandType != SimpleOperandType.PtoAxisRef
                   && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.PtoMtRef
                   && binaryInstruction.RightOperand.OperandType != SimpleOperandType.PtoMtRef
                   && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.DriveAxisRef
                   && binaryInstruction.RightOperand.OperandType != SimpleOperandType.DriveAxisRef;
        }

        /// <summary>
        /// Checks the comparison.
        /// </summary>
        /// <param name="leftFbParameter">The left FB parameter.</param>
        /// <param name="rightFbParameter">The right FB parameter.</param>
        /// <returns>Returns 'false' if a bad comparison is obvious, otherwise 'true'.</returns>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, IFunctionBlockParameterElement rightFbParameter)
        {
            // Parameters with no fixed type are accepted without checks.
            if (IsParameterIgnored(leftFbParameter) || IsParameterIgnored(rightFbParameter))
            {
                return true;
            }

            // Each side is checked for a numeric type before comparability, so a non-numeric
            // operand is reported by its side rather than as a mismatch.
            if (!LanguageModelManager.Instance.TypeInfo.IsNumber(leftFbParameter.CompiledType))
            {
                this.RaiseError(LadderValidationStates.InvalidTypeLeftOperand);
                return false;
            }

            if (!LanguageModelManager.Instance.TypeInfo.IsNumber(rightFbParameter.CompiledType))
            {
                this.RaiseError(LadderValidationStates.InvalidTypeRightOperand);
                return false;
            }

            if (!LanguageModelManager.Instance.TypeConverter.IsComparable(leftFbParameter.CompiledType, rightFbParameter.CompiledType))
            {
                this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Checks the assignment between an FB parameter and an operand.
        /// </summary>
        /// <param name="leftFbParameter">The left FB parameter.</param>
        /// <param name="rightOperand">The right operand.</param>
        /// <returns>Returns true if the bit assignment is obvious.</returns>
        protected override bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, ComposedOperand rightOperand)
        {
            if (IsParameterIgnored(leftFbParameter))
            {
                return true;
            }

            // Axis and Table parameters can be compared only with memory words, constant words or
            // integer literals.
            if (leftFbParameter.VisibleName.Equals("Axis", System.StringComparison.InvariantCultureIgnoreCase)
                || leftFbParameter.VisibleName.Equals("Table", System.StringComparison.InvariantCultureIgnoreCase))
            { 
                if(rightOperand.OperandType != SimpleOperandType.MemoryWord
                    && rightOperand.OperandType != SimpleOperandType.ConstantWord
                    && rightOperand.OperandType != SimpleOperandType.Integer)
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                    return false;
                }                
            }

            // A literal is checked against the parameter's bounds as if it were assigned to it, so
            // a comparison with an unreachable value is reported.
            if (rightOperand.IsValue)
            {
                // Check if the right operand is within the interval
                object valueAfterConvertion;
                bool isValid = OperandHelper.IsNumericValueValidForTypeClass(
                                    rightOperand.Value, leftFbParameter.CompiledType, out valueAfterConvertion);

                // If the value is not compliant with the parameter type oustide the type bounds
                if (!isValid)
                {
                    // If the parameter declares its own range, that range is shown in the message
                    // even when the type bounds were the ones exceeded.
                    this.RaiseError(LadderValidationStates.ValueOutOfBounds,
                        rightOperand.Value.ToString(),
                        leftFbParameter.IsRange ? leftFbParameter.MinValue : FbRuleBase.TypeInfo.GetMinValue(leftFbParameter.CompiledType),
                        leftFbParameter.IsRange ? leftFbParameter.MaxValue : FbRuleBase.TypeInfo.GetMaxValue(leftFbParameter.CompiledType));
                    return false;
                }

                // If the value is not compliant with the parameter type withing the range defined in the FdLibrary
                if (leftFbParameter.IsRange
                    && (System.Convert.ToDouble(valueAfterConvertion, CultureInfo.CurrentCulture) < System.Convert.ToDouble(leftFbParameter.MinValue, CultureInfo.CurrentCulture)
                        || System.Convert.ToDouble(valueAfterConvertion, CultureInfo.CurrentCulture) > System.Convert.ToDouble(leftFbParameter.MaxValue, CultureInfo.CurrentCulture)))
                {
                    this.RaiseError(LadderValidationStates.ValueOutOfBounds,
                        rightOperand.Value.ToString(),
                        leftFbParameter.MinValue,
                        leftFbParameter.MaxValue);

                    return false;
                }
            }
            else
            {
                TypeClass rightOperandTypeClass = (TypeClass)OperandHelper.GetCompiledCode(rightOperand);
                if (!LanguageModelManager.Instance.TypeConverter.IsComparable(leftFbParameter.CompiledType, rightOperandTypeClass))
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the assignment between an operand and an FB parameter.
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <param name="rightFbParameter">The right FB parameter.</param>
        /// <returns>Returns true if the bit assignment is obvious.</returns>
        protected override bool CheckComparison(ComposedOperand leftOperand, IFunctionBlockParameterElement rightFbParameter)
        {
            if (IsParameterIgnored(rightFbParameter))
            {
                return true;
            }

            // The same restriction on Axis and Table applies when the parameter is on the right.
            if (rightFbParameter.VisibleName.Equals("Axis", System.StringComparison.InvariantCultureIgnoreCase)
                || rightFbParameter.VisibleName.Equals("Table", System.StringComparison.InvariantCultureIgnoreCase))
            {
                if (leftOperand.OperandType != SimpleOperandType.MemoryWord
                    && leftOperand.OperandType != SimpleOperandType.ConstantWord
                    && leftOperand.OperandType != SimpleOperandType.Integer)
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                    return false;
                }
            }

            // Literals on the left are not type checked here and are accepted once the Axis and
            // Table restriction passes.
            if (leftOperand.IsVariable || leftOperand.IsFunctionBlock)
            {
                TypeClass typeLeft = (TypeClass)OperandHelper.GetCompiledCode(leftOperand);
                if (!LanguageModelManager.Instance.TypeConverter.IsComparable(typeLeft, rightFbParameter.CompiledType))
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                    return false;
                }
            }

            return true;
        }

        #endregion

        #endregion
    }
}
