using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    /// <summary>
    /// Interface for rules engine.
    /// </summary>
    public interface IRulesEngine
    {
        /// <summary>
        /// Rebuilds all rules.
        /// </summary>
        void RebuildRules();

        /// <summary>
        /// Analyze instruction comparison and returns rules results.
        /// </summary>
        /// <param name="comparison">Comparison to analyze.</param>
        /// <returns>Rules results.</returns>
        List<RuleResult> AnalyzeComparison(BinaryInstruction comparison);

        /// <summary>
        /// Analyze instruction comparison and returns rules results.
        /// </summary>
        /// <param name="operation">Operation to analyze.</param>
        /// <returns>Rules results.</returns>
        List<RuleResult> AnalyzeOperation(BinaryInstruction operation);
    }
}
