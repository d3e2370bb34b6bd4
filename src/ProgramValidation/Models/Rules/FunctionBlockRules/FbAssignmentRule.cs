namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules
{
    #region Using directives
    using System;
    using System.Collections.Generic;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;
    using System.Globalization;
    #endregion

    /// <summary>
    /// Class for managing FB assignment validation.
    /// </summary>
    public class FbAssignmentRule : FbRuleBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FbAssignmentRule" /> class.
        /// </summary>
        public FbAssignmentRule()
        {
            // This rule handles assignments; comparisons are excluded in IsActive.
            this.IsRelevantFor = RuleAbout.Sets;
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Determines whether a parameter is ignored [if command is set to output.
        /// </summary>
        /// <param name="fbParameter">The FB parameter.</param>
        /// <returns>True if parameter is ignored according to command settings.</returns>
        private bool IsParameterIgnored(IFunctionBlockParameterElement fbParameter)
        {
            // Parameters compiled as C_OTHER or ALL have no fixed type, so every assignment
            // checker accepts them without further checks.
            return fbParameter.CompiledType == TypeClass.C_OTHER || fbParameter.CompiledType == TypeClass.ALL;
        }

        /// <summary>
        /// Checks the assignment between two FB functions.
        /// </summary>
        /// <param name="leftFbParameter">The left operand.</param>
        /// <param name="rightFbParameter">The right operand.</param>
        /// <returns>Returns true if the bit assignment is obvious.</returns>
        private bool CheckAssignment(IFunctionBlockParameterElement leftFbParameter, IFunctionBlockParameterElement rightFbParameter)
        {
            // If either side has no fixed type the assignment is accepted as is.
            if (IsParameterIgnored(leftFbParameter) || IsParameterIgnored(rightFbParameter))
            {
                return true;
            }

            if (!LanguageModelManager.Instance.TypeConverter.IsStrictlyAssignable(leftFbParameter.CompiledType, rightFbParameter.CompiledType))
            {
                this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the assignment between FB parameter and operand.
        /// </summary>
        /// <param name="leftFbParameter">The left FB parameter.</param>
        /// <param name="rightOperand">The right operand.</param>
        /// <returns>Returns true if the bit assignment is obvious.</returns>
        private bool CheckAssignment(IFunctionBlockParameterElement leftFbParameter, ComposedOperand rightOperand)
        {
            if (IsParameterIgnored(leftFbParameter))
            {
                return true;
            }

            if (rightOperand.IsValue)
            {
                var typeRight = (TypeClass)OperandHelper.GetCompiledCode(rightOperand);

                // If the parameter type isn't same as the operand type
                if (!LanguageModelManager.Instance.TypeConverter.IsAssignable(leftFbParameter.CompiledType, typeRight))
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                    return false;
                }

                if (leftFbParameter.IsEnumeration)
                {
                    object intValue = null;
                    TypeClass outType = (TypeClass)(-1);
                    // A hexadecimal literal keeps its text (its Integer is 0), so it is parsed from
                    // that text; the enumeration check receives the integer value the user wrote.
                    LanguageModelManager.Instance.TypeConverter.GetInteger(rightOperand.Value.IsHexadecimal ? rightOperand.Value.Hexadecimal : rightOperand.Value.Integer.ToString(), rightOperand.Value.IsHexadecimal, out intValue, out outType);

                    var funcBlockData = OperandHelper.GetFunctionBlock(this.AnalyzingInstruction.LeftOperand.FunctionBlock);
                    // The block must be allowed in the program before its enumeration values can
                    // be checked.
                    if (ValidationService.IsAllowedInProgram(this.AnalyzingInstruction.LeftOperand.FunctionBlock.ToString(), null) != AddressErrorType.Allowed)
                    {
                        RaiseError(LadderValidationStates.InvalidTypeLeftOperand);
                        return false;
                    }

                    // The enumarted value isn't in the enumerte values
                    List<string> errorParam;
                    if (!leftFbParameter.IsValueValid(funcBlockData, intValue, out errorParam, true))
                    {
                        this.RaiseError(LadderValidationStates.UnexpectedFbParameterEnumerationValue);
                        return false;
                    }

                    // for AxisRef control in Axes in Modbus or Ethernet grid
                    if (leftFbParameter.VisibleName.Equals("Table", StringComparison.InvariantCultureIgnoreCase))
                    {
                        RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                        return false;
                    }
                }
                else
                {
                    object valueAfterConvertion;
                    // Two checks run in order: first the compiled type bounds, then the narrower
                    // range declared for the parameter.
                    bool isValid = OperandHelper.IsNumericValueValidForTypeClass(
                                    rightOperand.Value, leftFbParameter.CompiledType, out valueAfterConvertion);

                    // If the value is not compliant with the parameter type oustide the type bounds
                    if (!isValid)
                    {
                        // If the parameter declares its own range, that range is shown in the
                        // message even when the type bounds were the ones exceeded.
                        this.RaiseError(LadderValidationStates.ValueOutOfBounds,
                            rightOperand.Value.ToString(),
                            leftFbParameter.IsRange ? leftFbParameter.MinValue : FbRuleBase.TypeInfo.GetMinValue(leftFbParameter.CompiledType),
                            leftFbParameter.IsRange ? leftFbParameter.MaxValue : FbRuleBase.TypeInfo.GetMaxValue(leftFbParameter.CompiledType));

                        return false;
                    }

                    // If the value is not compliant with the parameter type withing the range defined in the FdLibrary
                    if (leftFbParameter.IsRange
                        && (Convert.ToDouble(valueAfterConvertion, CultureInfo.CurrentCulture) < Convert.ToDouble(leftFbParameter.MinValue, CultureInfo.CurrentCulture)
                            || Convert.ToDouble(valueAfterConvertion, CultureInfo.CurrentCulture) > Convert.ToDouble(leftFbParameter.MaxValue, CultureInfo.CurrentCulture)))
                    {
                        this.RaiseError(LadderValidationStates.ValueOutOfBounds,
                            rightOperand.Value.ToString(),
                            leftFbParameter.MinValue,
                            leftFbParameter.MaxValue);

                        return false;
                    }
                }
            } // if(rightOperand.IsValue)
            else
            {
                TypeClass rightOperandTypeClass = (TypeClass)OperandHelper.GetCompiledCode(rightOperand);
                if (!LanguageModelManager.Instance.TypeConverter.IsStrictlyAssignable(leftFbParameter.CompiledType, rightOperandTypeClass))
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks the assignment between lef operand and FB parameter.
        /// </summary>
        /// <param name="leftOperand">The left operand.</param>
        /// <param name="rightFbParameter">The right FB parameter.</param>
        /// <returns>Returns true if the bit assignment is obvious.</returns>
        private bool CheckAssignment(ComposedOperand leftOperand, IFunctionBlockParameterElement rightFbParameter)
        {
            if (IsParameterIgnored(rightFbParameter))
            {
                return true;
            }

            var leftOperandAccessRights = OperandHelper.GetOfflineAccessRight(leftOperand);

            // An undefined access right is rejected as well, since the left operand is written to.
            if (leftOperandAccessRights == AccessRight.ReadOnly || leftOperandAccessRights == AccessRight.Undefined)
            {
                if (OperandHelper.IsSystemObject(leftOperand.OperandType))
                {
                    this.RaiseError(LadderValidationStates.SystemObjectReadOnly);
                }
                else
                {
                    this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                }

                // Nothing is returned after this error, so the type check below does not also
                // report it.
                return false;
            }

            TypeClass typeLeft = (TypeClass)OperandHelper.GetCompiledCode(leftOperand);
            if (!LanguageModelManager.Instance.TypeConverter.IsStrictlyAssignable(typeLeft, rightFbParameter.CompiledType))
            {
                this.RaiseError(LadderValidationStates.IncompatibleLeftRightOperands);
                return false;
            }

            return true;
        }

        #endregion

        #region Internal

        /// <summary>
        /// Initializes validity.
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction.</param>
        /// <returns>Returns 'true' if the rule has to be apply, otherwise 'false'.</returns>
        internal override bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Axis and motion reference operands on either side are left out of this rule.
            return base.IsActive(binaryInstruction)
                && !binaryInstruction.IsValidComparison
                && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.PtoAxisRef
                && binaryInstruction.RightOperand.OperandType != SimpleOperandType.PtoAxisRef
                && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.PtoMtRef
                && binaryInstruction.RightOperand.OperandType != SimpleOperandType.PtoMtRef
                && binaryInstruction.LeftOperand.OperandType != SimpleOperandType.DriveAxisRef
                && binaryInstruction.RightOperand.OperandType != SimpleOperandType.DriveAxisRef;
        }

        /// <summary>
        /// Executes the validation rule.
        /// </summary>
        protected override void Execute()
        {
            // Retrieve fb parameters.
            var leftFbParameter = this.AnalyzingInstruction.LeftOperand.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(this.AnalyzingInstruction.LeftOperand.FunctionBlock) : null;
            // An operand counts as a parameter only when it refers to a function block and a
            // matching parameter definition is found.
            var rightFbParameter = this.AnalyzingInstruction.RightOperand.IsFunctionBlock ? OperandHelper.FindFunctionBlockParameter(this.AnalyzingInstruction.RightOperand.FunctionBlock) : null;

            // FB and parameter cases
            if (leftFbParameter != null && rightFbParameter != null)
            {
                this.CheckAssignment(leftFbParameter, rightFbParameter);
            }
            else if (leftFbParameter != null && rightFbParameter == null)
            {
                // When neither side resolves to a parameter, no branch is taken and nothing is
                // reported.
                this.CheckAssignment(leftFbParameter, this.AnalyzingInstruction.RightOperand);
            }
            else if (leftFbParameter == null && rightFbParameter != null)
            {
                this.CheckAssignment(this.AnalyzingInstruction.LeftOperand, rightFbParameter);
            }
        }

        /// <summary>
        /// Raise the relevant error.
        /// </summary>
        /// <param name="state">The current state.</param>
        protected override void RaiseError(LadderValidationStates state)
        {
            // Without an instruction being analyzed there are no operand texts for the message, so
            // the error is dropped.
            if (this.AnalyzingInstruction == null)
            {
                return;
            }

            switch (state)
            {
                case LadderValidationStates.InvalidTypeLeftOperand:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols));
                    break;
                case LadderValidationStates.SystemObjectReadOnly:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.LeftOperand.Variable.BaseVariable);
                    break;
                case LadderValidationStates.IncompatibleLeftRightOperands:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                    break;
                case LadderValidationStates.UnexpectedFbParameterEnumerationValue:
                    // For an enumeration error the value comes first and the parameter second, the
                    // reverse of the other messages.
                    this.ResultsHelper.AddResult(LadderValidationStates.UnexpectedFbParameterEnumerationValue, this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols), this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols));
                    break;
                // Any other state is ignored here; ValueOutOfBounds is raised through an overload
                // that takes the value and bounds.
                default:
                    break;
            }
        }

        #endregion

        #endregion
    }
}
