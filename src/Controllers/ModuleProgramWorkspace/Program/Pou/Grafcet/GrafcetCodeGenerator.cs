/*
 * Compiles a grafcet POU into IL instruction lists and stores them on its transitions and steps
 * rather than returning them. GenerateAllGrafcetStepsIlCode clears earlier results, compiles every
 * transition, and only then compiles every step. The order matters because a step's transition
 * block copies the code each outgoing transition stored under that step's Id, and it throws if
 * that code is absent. A step's CompiledInstructions end up keyed -1 for the automatic header,
 * then by rung index for user rungs, then -2 for its transitions. A transition fed by several
 * steps gets a label: the lowest-numbered input step holds the full evaluation behind it, and the
 * others only jump to it.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Project;
    using Entities;
    using Entities.Program.Pou.Grafcet;
    using Entities.Program.Pou.IlLadder;
    using Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Grafcet;

    /// <summary>
    /// Has no state of its own beyond the two constructor arguments; every result is written into
    /// the elements' CompiledInstructions and LabelIndex.
    /// </summary>
    public class GrafcetCodeGenerator : CodeGeneratorBase, IGrafcetCodeGenerator
    {
        /// <summary>
        /// Passed to label allocation and to the address conversion applied to every user
        /// instruction.
        /// </summary>
        private readonly ProjectDescriptor _projectDescriptor;
        /// <summary>
        /// Source of all transitions and steps compiled here; its Id is also passed to the address
        /// conversion.
        /// </summary>
        private readonly GrafcetPou _grafcetPou;

        public GrafcetCodeGenerator(ProjectDescriptor projectDescriptor, GrafcetPou grafcetPou)
        {
            _projectDescriptor = projectDescriptor;
            _grafcetPou = grafcetPou;
        }

        /// <summary>
        /// Transitions must be compiled first, because GenerateStepNodeIlCode reads code that the
        /// transitions have already stored per step.
        /// </summary>
        public void GenerateAllGrafcetStepsIlCode()
        {
            // retrieve the list of transition element
            InvalidatePreviousCompilation();
            foreach (GrafcetTransition grafcetTransition in _grafcetPou.GetElementsOfType<GrafcetTransition>())
            {
                GenerateTransitionNodeIlCode(grafcetTransition, _projectDescriptor);
            }

            foreach (GrafcetNodeStep grafcetNodeStep in _grafcetPou.GetElementsOfType<GrafcetNodeStep>())
            {
                GenerateStepNodeIlCode(grafcetNodeStep);
            }
        }

        /// <summary>
        /// Empties previous results so that a new run adds keys to empty collections and starts
        /// without a stale label index.
        /// </summary>
        private void InvalidatePreviousCompilation()
        {
            foreach (GrafcetTransition grafcetTransition in _grafcetPou.GetElementsOfType<GrafcetTransition>())
            {
                // Reset to null; only transitions with more than one input step get a new value in
                // GenerateTransitionNodeIlCode.
                grafcetTransition.LabelIndex = null;
                grafcetTransition.CompiledInstructions.Clear();
            }

            foreach (GrafcetNodeStep grafcetNodeStep in _grafcetPou.GetElementsOfType<GrafcetNodeStep>())
            {
                grafcetNodeStep.CompiledInstructions.Clear();
            }
        }

        /// <summary>
        /// Copies the header and rung blocks into the step, then adds key -2 holding its outgoing
        /// transitions' code concatenated in column order.
        /// </summary>
        private void GenerateStepNodeIlCode(GrafcetNodeStep grafcetNodeStep)
        {
            foreach (KeyValuePair<int, List<string>> pair in GetStepNodeIlCode(grafcetNodeStep))
            {
                grafcetNodeStep.CompiledInstructions.Add(pair.Key, pair.Value);
            }

            // Add transitions
            grafcetNodeStep.CompiledInstructions.Add(-2, GetAllTransitionIlCodeFromNodeStep(grafcetNodeStep).ToList());
        }

        private Dictionary<int, List<string>> GetStepNodeIlCode(GrafcetNodeStep grafcetNodeStep)
        {
            // The header is "=*=" for the initial step and "-*-" otherwise, followed by step
            // number, row and column; for example, non-initial step 3 at row 2, column 1 gives
            // "-*- 3 2 1".
            Dictionary<int, List<string>> stepIlCode = new Dictionary<int, List<string>>();

            // Generate label code with row and column index to avoid redundancy
            string tempInstructionLine = grafcetNodeStep.IsInitialStep
                ? string.Format("{0} {1} {2} {3}", "=*=", grafcetNodeStep.StepIlLadderPou.StepNumber, grafcetNodeStep.Row, grafcetNodeStep.Column)
                : string.Format("{0} {1} {2} {3}", "-*-", grafcetNodeStep.StepIlLadderPou.StepNumber, grafcetNodeStep.Row, grafcetNodeStep.Column);


            // Generate the automatic part of the step
            foreach (KeyValuePair<int, List<string>> automaticCpilationPair in GenerateGrafcetStepAutomaticCode(tempInstructionLine))
            {
                // Only key -1 comes from the automatic part; rung keys from the user part are
                // added to the same dictionary afterwards.
                stepIlCode.Add(automaticCpilationPair.Key, automaticCpilationPair.Value);
            }

            // Generate the user code of the step
            foreach (KeyValuePair<int, List<string>> userCpilationPair in GenerateGrafcetStepUserCode(grafcetNodeStep))
            {
                stepIlCode.Add(userCpilationPair.Key, userCpilationPair.Value);
            }

            return stepIlCode;
        }

        /// <summary>
        /// Gives each rung a list, which is empty when all its lines are blank, and fills it with
        /// the expanded, address-converted instructions in line order.
        /// </summary>
        private Dictionary<int, List<string>> GenerateGrafcetStepUserCode(GrafcetNodeStep grafcetNodeStep)
        {
            Dictionary<int, List<string>> tempStepIlCode = new Dictionary<int, List<string>>();
            Dictionary<int, List<string>> fullStepCode = new Dictionary<int, List<string>>();

            foreach (RungEntity rungEntity in grafcetNodeStep.StepIlLadderPou.RungEntities)
            {
                tempStepIlCode.Add(rungEntity.RungIndex, new List<string>());
                // Blank instruction lines are skipped entirely, so they produce no IL.
                foreach (InstructionLineEntity instructionLine in rungEntity.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                {
                    List<string> tempCode = new List<string>();
                    // Only one expansion is used per line, in this priority: multi-operand, then
                    // loop or condition, then UDFB instance init; otherwise the raw line text is
                    // kept.
                    if (instructionLine.HasMultiOperandDecompositionInstructions)
                    {
                        tempCode.AddRange(instructionLine.GetMultiOperandDecompositionInstructions);
                    }
                    else if (instructionLine.HasLoopOrConditionDecompositionInstructions)
                    {
                        tempCode.AddRange(instructionLine.GetLoopOrCondDecompositionInstructions);
                    }
                    else if (instructionLine.HasInitUdfbInstancesDecompositionInstructions)
                    {
                        tempCode.AddRange(instructionLine.GetInitUdfbInstancesDecompositionInstructions);
                    }
                    else
                    {
                        tempCode.Add(instructionLine.InstructionLine);
                    }

                    // Every resulting instruction is passed through the base-class conversion with
                    // the project and this POU's Id.
                    IEnumerable<string> tempInstructionLines = tempCode.Select(tempInstruction => ConvertUserFunctionBlockFromDisplayedAddress(_projectDescriptor, _grafcetPou.Id, tempInstruction));
                    tempStepIlCode[rungEntity.RungIndex].AddRange(tempInstructionLines);
                }
            }

            // With no rungs the result is empty; otherwise every rung entry is copied into the
            // returned dictionary.
            if (!tempStepIlCode.Any())
            {
                return fullStepCode;
            }

            foreach (var temp in tempStepIlCode)
            {
                fullStepCode.Add(temp.Key, temp.Value);
            }

            return fullStepCode;
        }

        /// <summary>
        /// Builds the -1 block: the header line passed in, followed by "LD 1" and "NOP".
        /// </summary>
        private static Dictionary<int, List<string>> GenerateGrafcetStepAutomaticCode(string stepIlcode)
        {
            return new Dictionary<int, List<string>>
                       {
                           {-1, new List<string>{stepIlcode, string.Concat("LD", " 1"), "NOP"}}// NOP is used in case the user script will be deleted after some modifications
                       };
        }

        /// <summary>
        /// Concatenates the code of each downstream transition ordered by ascending Column, reading
        /// the list each transition stored under this step's Id.
        /// </summary>
        private static IEnumerable<string> GetAllTransitionIlCodeFromNodeStep(GrafcetNodeStep grafcetNodeStep)
        {
            List<string> tempCompiledInstruction = new List<string>();

            // Retrieve and sort transitions from left to right to handle priority
            foreach (GrafcetTransition tempGrafcetNodeTransition in grafcetNodeStep.FindElementsTo(GrafcetElementType.Transition, true).OfType<GrafcetTransition>().OrderBy(t => t.Column))
            {
                if (tempGrafcetNodeTransition.CompiledInstructions.ContainsKey(grafcetNodeStep.Id))
                {
                    tempCompiledInstruction.AddRange(tempGrafcetNodeTransition.CompiledInstructions[grafcetNodeStep.Id]);
                    continue;
                }

                // Reached when a transition has no entry for this step, which happens if it was
                // not compiled before the steps.
                throw new InvalidOperationException("The transition code is not generated");
            }

            return tempCompiledInstruction;
        }

        /// <summary>
        /// Input steps are sorted by step number. For example, steps 5, 2 and 7 feeding one
        /// transition give step 2 the full code with a label, while steps 5 and 7 get only a jump
        /// to it. With no input steps, First on the empty list throws InvalidOperationException.
        /// </summary>
        private void GenerateTransitionNodeIlCode(GrafcetTransition grafcetNodeTransition, ProjectDescriptor projectDescriptor)
        {
            List<GrafcetNodeStep> grafcetNodeSteps = grafcetNodeTransition.FindElementsFrom(GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().OrderBy(s => s.StepIlLadderPou.StepNumber).ToList();

            if (grafcetNodeSteps.Count > 1)
            {
                // need to generate the code to reset every active non common grafcet nodeStep
                grafcetNodeTransition.LabelIndex = ProjectDescriptorUtils.GetFirstAvailableLabelIndexForGrafcet(projectDescriptor);

                // generate the transition code from one of all step
                GenerateTransitionIlCodeFromOneStep(grafcetNodeTransition, grafcetNodeSteps.First(), true);

                // remove this step from the list, so reste step can be generated
                grafcetNodeSteps.RemoveAt(0);

                // generate the transition code from all the other active steps
                GenerateTransitionIlCodeFromMultipleStep(grafcetNodeTransition, grafcetNodeSteps);
            }
            else
            {
                // generate only one code set for the only active step
                GenerateTransitionIlCodeFromOneStep(grafcetNodeTransition, grafcetNodeSteps.First(), false);
            }
        }

        /// <summary>
        /// Emits the position line, the optional "JMP %Ln" and "%Ln:" pair, the user code cut at
        /// ENDT, the position line again, the automatic code, and finally any instructions that
        /// followed ENDT. With label 4 at row 3, column 2 it starts "TRANSITION 3 2", "JMP %L4",
        /// "%L4:".
        /// </summary>
        private void GenerateTransitionIlCodeFromOneStep(GrafcetTransition grafcetNodeTransition, GrafcetNodeStep grafcetNodeStep, bool addLabelDefinition)
        {
            // Generate a simple transition
            List<string> tempCompiledInstruction = new List<string>();
            tempCompiledInstruction.Add(GenerateTransitionPositionCode(grafcetNodeTransition.Row, grafcetNodeTransition.Column));
            if (addLabelDefinition)
            {
                // LabelIndex.Value assumes the caller assigned a label before passing true.
                tempCompiledInstruction.Add(GenerateJumpLabelTransitionCode(grafcetNodeTransition.LabelIndex.Value));
                tempCompiledInstruction.Add(GenerateLabelDeclarationTransitionCode(grafcetNodeTransition.LabelIndex.Value));
            }

            // The user code must contain "ENDT"; RemoveEndElementInstructions relies on it.
            tempCompiledInstruction.AddRange(GenerateGrafcetTransitionUserCode(grafcetNodeTransition));
            
            // Removing the END. Keep the instructions after 'END' if any and add them at the last step of the instructions of the transition
            IEnumerable<string> endElementConditionBranchInstruction = RemoveEndElementInstructions(tempCompiledInstruction);

            // The position line is emitted a second time, placed between the trimmed user code and
            // the automatic code.
            tempCompiledInstruction.Add(GenerateTransitionPositionCode(grafcetNodeTransition.Row, grafcetNodeTransition.Column));
            tempCompiledInstruction.AddRange(GenerateGrafcetTransitionAutomaticCode(grafcetNodeTransition));

            // Instructions found after ENDT are moved to the very end, after the automatic code.
            if (endElementConditionBranchInstruction.Any())
            {
                tempCompiledInstruction.AddRange(endElementConditionBranchInstruction);
            }

            // Stored under the input step's Id, which is the key
            // GetAllTransitionIlCodeFromNodeStep later looks up.
            grafcetNodeTransition.CompiledInstructions.Add(grafcetNodeStep.Id, tempCompiledInstruction);
        }

        /// <summary>
        /// Each remaining input step gets only the position line and a jump to the shared label, so
        /// its path runs into the code held by the first step; LabelIndex must already be set.
        /// </summary>
        private static void GenerateTransitionIlCodeFromMultipleStep(GrafcetTransition grafcetNodeTransition, IEnumerable<GrafcetNodeStep> grafcetNodeSteps)
        {
            foreach (GrafcetNodeStep grafcetNodeStep in grafcetNodeSteps)
            {
                // generate only : jump to transition where the user step will take decision
                grafcetNodeTransition.CompiledInstructions.Add(grafcetNodeStep.Id,
                                                               new List<string>
                                                                   {
                                                                       GenerateTransitionPositionCode(grafcetNodeTransition.Row, grafcetNodeTransition.Column), 
                                                                       GenerateJumpLabelTransitionCode(grafcetNodeTransition.LabelIndex.Value)
                                                                   });
            }
        }

        /// <summary>
        /// Reads only the first rung of the transition POU, and First throws if there is none; each
        /// line is expanded and converted the same way as step rungs.
        /// </summary>
        private IEnumerable<string> GenerateGrafcetTransitionUserCode(GrafcetTransition grafcetNodeTransition)
        {
            List<string> tempTransitionIl = new List<string>();

            // Code generation applies on transition ST code only
            foreach (InstructionLineEntity instructionLine in grafcetNodeTransition.TransitionPou.RungEntities.First().InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
            {
                List<string> tempCode = new List<string>();
                if (instructionLine.HasMultiOperandDecompositionInstructions)
                {
                    tempCode.AddRange(instructionLine.GetMultiOperandDecompositionInstructions);
                }
                else if (instructionLine.HasLoopOrConditionDecompositionInstructions)
                {
                    tempCode.AddRange(instructionLine.GetLoopOrCondDecompositionInstructions);
                }
                else if (instructionLine.HasInitUdfbInstancesDecompositionInstructions)
                {
                    tempCode.AddRange(instructionLine.GetInitUdfbInstancesDecompositionInstructions);
                }
                else
                {
                    tempCode.Add(instructionLine.InstructionLine);
                }

                IEnumerable<string> tempInstructionLines = tempCode.Select(tempInstruction => ConvertUserFunctionBlockFromDisplayedAddress(_projectDescriptor, _grafcetPou.Id, tempInstruction));
                tempTransitionIl.AddRange(tempInstructionLines);
            }
            
            return tempTransitionIl;
        }

        /// <summary>
        /// For several input steps, it adds one "AND %Xn" per input step, then one "#D n" per input
        /// step, then one "# n" per output step, each in ascending step number. For example, inputs
        /// 2 and 5 with output 7 give "AND %X2", "AND %X5", "#D 2", "#D 5", "# 7". With a single
        /// input step, only the output lines are added.
        /// </summary>
        private static IEnumerable<string> GenerateGrafcetTransitionAutomaticCode(GrafcetTransition grafcetNodeTransition)
        {
            List<string> tempTransitionIl = new List<string>();

            // Handle acitve input steps
            List<GrafcetNodeStep> inputGrafcetNodeSteps = grafcetNodeTransition.FindElementsFrom(GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().ToList();
            if (inputGrafcetNodeSteps.Count > 1)
            {
                // A deferred ordered query, enumerated once for the AND lines and again for the #D
                // lines.
                IOrderedEnumerable<int> orderedActiveInputStepId = inputGrafcetNodeSteps.Select(grafcetNodeStep => grafcetNodeStep.StepIlLadderPou.StepNumber).OrderBy(number => number);
                tempTransitionIl.AddRange(orderedActiveInputStepId.Select(stepNumber => string.Format("{0} {1}{2}", "AND", "%X", stepNumber)));
                tempTransitionIl.AddRange(orderedActiveInputStepId.Select(stepNumber => string.Format("{0} {1}", "#D", stepNumber)));
            }

            // Handle output steps
            List<GrafcetNodeStep> tempOutputGrafcetNodeSteps = grafcetNodeTransition.FindElementsTo(GrafcetElementType.Step, true).OfType<GrafcetNodeStep>().ToList();
            if (tempOutputGrafcetNodeSteps.Any())
            {
                IOrderedEnumerable<int> orderedActiveOutputStepId = tempOutputGrafcetNodeSteps.Select(grafcetNodeStep => grafcetNodeStep.StepIlLadderPou.StepNumber).OrderBy(number => number);
                tempTransitionIl.AddRange(orderedActiveOutputStepId.Select(stepNumber => string.Format("{0} {1}", "#", stepNumber)));
            }

            return tempTransitionIl;
        }

        /// <summary>
        /// Cuts the list in place at the first exact "ENDT" and returns what followed it. For
        /// example, [A, ENDT, B, C] loses C and then B walking backwards, leaving [A] after ENDT is
        /// removed, and returns [B, C], because the collected tail is reversed back into its
        /// original order.
        /// </summary>
        private static IEnumerable<string> RemoveEndElementInstructions(List<string> compiledInstruction)
        {
            List<string> endElementConditionBranchInstruction = new List<string>();

            // Clear all the instruction after the transition end
            int transitionEndIndex = compiledInstruction.IndexOf("ENDT");
            // When ENDT is the last element there is nothing to collect, and only ENDT itself is
            // removed.
            if (transitionEndIndex < compiledInstruction.Count - 1)
            {
                for (int i = compiledInstruction.Count - 1; i > transitionEndIndex; i--) // i > transitionEndIndex to bypass the END instruction
                {
                    endElementConditionBranchInstruction.Add(compiledInstruction.ElementAt(i));
                    compiledInstruction.RemoveAt(i);
                }
            }

            // remove END Instruction
            compiledInstruction.RemoveAt(transitionEndIndex);
            return endElementConditionBranchInstruction.AsEnumerable().Reverse();
        }

        /// <summary>
        /// Row and column locate the transition; row 3, column 2 gives "TRANSITION 3 2".
        /// </summary>
        private static string GenerateTransitionPositionCode(int row, int column)
        {
            return string.Format("{0} {1} {2}", "TRANSITION", row, column);
        }

        /// <summary>
        /// Label index 4 gives "JMP %L4".
        /// </summary>
        private static string GenerateJumpLabelTransitionCode(int labelIndex)
        {
            return string.Format("{0} {1}{2}", "JMP", "%L", labelIndex);
        }

        /// <summary>
        /// Label index 4 gives "%L4:", the target that the jumps from every input step reach.
        /// </summary>
        private static string GenerateLabelDeclarationTransitionCode(int labelIndex)
        {
            return string.Format("{0}{1}:", "%L", labelIndex);
        }
    }
}
