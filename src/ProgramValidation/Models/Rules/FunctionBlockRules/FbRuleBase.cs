namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules
{
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.LanguageModel;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

    /// <summary>
    /// Checks if parameters of Function Block and their values are valid
    /// </summary>
    public abstract class FbRuleBase : Rule
    {

        #region Overrides

        /// <summary>
        /// Checks if rule is active and check for coherency in this case
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction to be analyzed</param>
        /// <returns>A list of results, one for each conflict encountered</returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The base call runs before any check, so whatever it sets up or resets in
            // ResultsHelper is in place even when this rule turns out inactive.
            base.Apply(binaryInstruction);

            // If rule is active (i.e. function block alone exists) then check
            if (this.IsActive(binaryInstruction))
            {
                // Must be set before Execute, since every Execute and RaiseError override reads
                // the instruction from this property rather than taking it as an argument.
                this.AnalyzingInstruction = binaryInstruction;

                this.Execute();
            }

            // Returned even when the rule is inactive, so callers get whatever the base call left
            // in the results rather than null.
            return this.ResultsHelper.Results;
        }

        #endregion


        /// <summary>
        /// What the concrete rule shall do
        /// </summary>
        protected abstract void Execute();

        /// <summary>
        /// Add a rule violation for the instruction currently parsed
        /// </summary>
        /// <param name="state">The descriptor for the issue found</param>
        protected abstract void RaiseError(LadderValidationStates state);

        /// <summary>
        /// Add a rule violation for the instruction currently parsed, with faulty elements
        /// </summary>
        /// <param name="state">The descriptor for the issue found</param>
        /// <param name="faultyElements">The elements generating a rule violation</param>
        protected virtual void RaiseError(LadderValidationStates state, params object[] faultyElements)
        {
            // Check mandatory parameters
            if (faultyElements == null || faultyElements.Length == 0)
            {
                // No elements to report, so the per-rule overload decides which operands to show
                // for this state.
                this.RaiseError(state);
                return;
            }

            // A single element is reported only when it is a SimpleOperand or an
            // OperandFunctionBlock; any other lone type adds no result at all.
            if (faultyElements.Length == 1) 
            {
                if (faultyElements[0] is SimpleOperand)
                {
                    // Simple operands honour UseSymbols so the message shows a symbol or an
                    // address as the user chose.
                    this.ResultsHelper.AddResult(state, ((SimpleOperand)faultyElements[0]).ToString(this.UseSymbols));
                }
                else if (faultyElements[0] is OperandFunctionBlock)
                {
                    this.ResultsHelper.AddResult(state, faultyElements[0].ToString());
                }
            }
            else
            {
                // With two or more elements every one is reported through plain ToString, ignoring
                // UseSymbols.
                this.ResultsHelper.AddResult(state, faultyElements.Select(e => e.ToString()).ToArray());
            }
        }

        /// <summary>
        /// Rule is active if function block element exist and no another rule treat it
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction to be analyzed</param>
        /// <returns>True if rule application is necessary, false otherwise</returns>
        internal virtual bool IsActive(BinaryInstruction binaryInstruction)
        {
            // Invalid instructions are left to other rules, and this guard also keeps the operand
            // checks below from running on them.
            if (!binaryInstruction.IsValidBinaryInstruction)
            {
                return false;
            }

            // An operand flagged as a function block counts only if the block can actually be
            // found; an unresolved reference makes the rule inactive on that side.
            if (binaryInstruction.LeftOperand.IsFunctionBlock && OperandHelper.GetFunctionBlock(binaryInstruction.LeftOperand.FunctionBlock) != null)
            {
                return true;
            }

            if (binaryInstruction.RightOperand.IsFunctionBlock && OperandHelper.GetFunctionBlock(binaryInstruction.RightOperand.FunctionBlock) != null)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Gets the current type manipulator instance
        /// </summary>
        internal static ITypeInfo2 TypeInfo
        {
            // Null if the language model's TypeInfo does not implement ITypeInfo2; callers get no
            // exception here.
            get { return LanguageModelManager.Instance.TypeInfo as ITypeInfo2; }
        }

        /// <summary>
        /// Binary Instruction under analysis
        /// </summary>
        protected BinaryInstruction AnalyzingInstruction { get; private set; }
    }
}
