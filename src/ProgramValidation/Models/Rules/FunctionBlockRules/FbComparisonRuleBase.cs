namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules
{
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

    /// <summary>
    /// Checks if comparison of function block variables is a valid one
    /// </summary>
    public abstract class FbComparisonRuleBase : FbRuleBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FbComparisonRuleBase"/> class
        /// </summary>
        public FbComparisonRuleBase()
            : base()
        {
            // Limits derived rules to comparison instructions; assignments are left to the
            // assignment rules.
            this.IsRelevantFor = RuleAbout.Comparison;
        }

        /// <summary>
        /// Checks if parameter should be checked or ignored
        /// </summary>
        protected bool IsParameterIgnored(IFunctionBlockParameterElement fbParameter)
        {
            // Parameters whose compiled type is unspecified or an enum value are treated as
            // untyped and skipped by callers that use this.
            return fbParameter.CompiledType == TypeClass.Unspecified || fbParameter.CompiledType == TypeClass.EnumValue;
        }

        /// <summary>
        /// Checks if comparison is valid (between known variables)
        /// </summary>
        protected override void Execute()
        {
            // Both stay null unless the matching operand resolves to a function block; the final
            // dispatch depends on which ones got set.
            IFunctionBlockParameterElement leftFbParameter = null, rightFbParameter = null;

            // Left must be an operand variable or function block
            if (!this.AnalyzingInstruction.LeftOperand.IsVariable && 
                !this.AnalyzingInstruction.LeftOperand.IsFunctionBlock)
            {
                // Add a result to Results
                this.RaiseError(LadderValidationStates.InvalidTypeLeftOperand);

                // Stops at the first structural error so the operand checks below do not add
                // further results for the same instruction.
                return;
            }

            // Right operand must not be an expression (left OR right must be a scalar value)
            //or be a symbol/expression that cannot be resolved (invalid)
            if (this.AnalyzingInstruction.RightOperand.IsExpression ||
                (this.AnalyzingInstruction.RightOperand.IsSymbol &&
                 !this.AnalyzingInstruction.RightOperand.IsValid))
            {
                // Add a result to Results
                this.RaiseError(LadderValidationStates.InvalidTypeRightOperand);

                // Same early stop: an expression or unresolved symbol on the right has no type to
                // compare.
                return;
            }

            // Check Left Operand 
            if (this.AnalyzingInstruction.LeftOperand.IsFunctionBlock)
            {
                // Null when the block cannot be found; that side is then treated as a plain
                // operand in the dispatch below.
                IFunctionBlock fb = OperandHelper.GetFunctionBlock(this.AnalyzingInstruction.LeftOperand.FunctionBlock);
                if (fb != null)
                {
                    LadderValidationStates ladderResult;
                    object[] faultyElements;
                    // Check FB and variables in the instruction (invalid variable or invalid access path)
                    if (!FbConsistencyRule.ValidateUseOfFunctionBlock(fb, AccessRight.READ, this.AnalyzingInstruction.LeftOperand, out ladderResult, out faultyElements))
                    {
                        // The consistency error is reported but the comparison is still checked,
                        // so one instruction can yield several results.
                        this.RaiseError(ladderResult, faultyElements);
                    }

                    // Looked up even after a consistency error, so a bad access path can still
                    // reach CheckComparison.
                    leftFbParameter = OperandHelper.FindFunctionBlockParameter(this.AnalyzingInstruction.LeftOperand.FunctionBlock);
                }
            }

            // Check Right Operand 
            if (this.AnalyzingInstruction.RightOperand.IsFunctionBlock)
            {
                IFunctionBlock fb = OperandHelper.GetFunctionBlock(this.AnalyzingInstruction.RightOperand.FunctionBlock);
                if (fb != null)
                {
                    LadderValidationStates ladderResult;
                    object[] faultyElements;
                    // Check FB and variables in the instruction (invalid variable or invalid access path)
                    if (!FbConsistencyRule.ValidateUseOfFunctionBlock(fb, AccessRight.READ, this.AnalyzingInstruction.RightOperand, out ladderResult, out faultyElements))
                    {
                        this.RaiseError(ladderResult, faultyElements);
                    }

                    // Same lookup for the right side, also done after a consistency error.
                    rightFbParameter = OperandHelper.FindFunctionBlockParameter(this.AnalyzingInstruction.RightOperand.FunctionBlock);
                }
            }

            // Check comparison
            if (leftFbParameter != null && rightFbParameter != null)
            {
                // When neither side resolves to a parameter no CheckComparison overload runs and
                // no comparison result is added.
                CheckComparison(leftFbParameter, rightFbParameter);
            }
            else if (leftFbParameter != null && rightFbParameter == null)
            {
                CheckComparison(leftFbParameter, this.AnalyzingInstruction.RightOperand);
            }
            else if (leftFbParameter == null && rightFbParameter != null)
            {
                CheckComparison(this.AnalyzingInstruction.LeftOperand, rightFbParameter);
            }
        }

        /// <summary>
        /// What the concrete rule shall do
        /// </summary>
        protected abstract bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, IFunctionBlockParameterElement rightFbParameter);
        /// <summary>
        /// Called when only the left side is a function block parameter; the right side is passed
        /// as the raw operand.
        /// </summary>
        protected abstract bool CheckComparison(IFunctionBlockParameterElement leftFbParameter, ComposedOperand rightOperand);
        /// <summary>
        /// Called when only the right side is a function block parameter; the left side is passed
        /// as the raw operand.
        /// </summary>
        protected abstract bool CheckComparison(ComposedOperand leftOperand, IFunctionBlockParameterElement rightFbParameter);

        /// <summary>
        /// Add a rule violation for the instruction currently parsed
        /// </summary>
        /// <param name="state">The descriptor for the issue found</param>
        protected override void RaiseError(LadderValidationStates state)
        {
            // Guards calls made before Apply has set an instruction; nothing is recorded in that
            // case.
            if (this.AnalyzingInstruction == null)
            {
                return;
            }

            switch (state)
            {
                case LadderValidationStates.InvalidLeftOperand:
                case LadderValidationStates.InvalidTypeLeftOperand:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols));
                    break;

                case LadderValidationStates.InvalidTypeRightOperand:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                    break;

                case LadderValidationStates.IncompatibleLeftRightOperands:
                    this.ResultsHelper.AddResult(state, this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                    break;

                case LadderValidationStates.UnsupportedComparisonOperator:
                    // The operator is reported first, as its string value, followed by both
                    // operands.
                    this.ResultsHelper.AddResult(state, StringEnum.GetStringValue(this.AnalyzingInstruction.BinaryInstructionOperator), this.AnalyzingInstruction.LeftOperand.ToString(this.UseSymbols), this.AnalyzingInstruction.RightOperand.ToString(this.UseSymbols));
                    break;
            }
        }
    }
}
