/*
 * Runs a binary instruction through two shared function-block rules, the consistency rule first
 * and then the assignment rule, and appends what each returns to the caller's list; ReadFbRule
 * uses it to check a synthetic assignment from a generic block.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.FunctionBlockRules;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules.IndexedFunctionBlockRules
{
    public static class FunctionBlockOperandTypeHelper
    {
        /// <summary>
        /// Both rule objects are static, so every Validate call reuses the same two instances.
        /// </summary>
        private static FbConsistencyRule FbConsistencyRule = new FbConsistencyRule();
        private static FbAssignmentRule FbAssignmentRule = new FbAssignmentRule();

        internal static void Validate(BinaryInstruction instruction, List<RuleResult> results)
        {
            results.AddRange(FbConsistencyRule.Apply(instruction));
            results.AddRange(FbAssignmentRule.Apply(instruction));
        }
    }
}
