/*
 * Compiles a ladder POU into flat instruction lists. For each rung, every non-empty instruction
 * line is expanded into its decomposed instructions, or kept as written, and each instruction is
 * passed through the base-class address rewrite. Block instructions are repositioned around ELSE
 * and FOR lines before the results are stored on the rung. Finally, all rungs' instructions are
 * concatenated, in rung order, into the POU's own list. Earlier output is cleared first, so the
 * generator can be run repeatedly.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder
{
    public class IlLadderCodeGenerator : CodeGeneratorBase
    {
        private readonly ProjectDescriptor _currentProject;
        private readonly IlLadderPou _ilLadderPou;

        protected ProjectDescriptor CurrentProject
        {
            get { return _currentProject; }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="currentProject"></param>
        /// <param name="ilLadderPou"></param>
        public IlLadderCodeGenerator(ProjectDescriptor currentProject, IlLadderPou ilLadderPou)
        {
            _currentProject = currentProject;
            _ilLadderPou = ilLadderPou;
        }

        /// <summary>
        /// Generate Body code
        /// </summary>
        public virtual void GenerateBodyCode()
        {
            // Without this clearing, every call would append a second copy of the instructions to
            // each rung and to the POU.
            InvalidatePreviousCompilation();
            foreach (var ladderRung in _ilLadderPou.RungEntities)
            {
                // This collects output for the whole rung across all its lines, so the block move
                // below can reach instructions emitted by earlier lines.
                List<string> tempInstructions = new List<string>();
                foreach (var instructionLineEntity in ladderRung.InstructionLines.Where(i => !string.IsNullOrEmpty(i.InstructionLine)))
                {
                    List<string> listInstructions = new List<string>();
                    // At most one decomposition kind is used per line, checked in this order.
                    if (instructionLineEntity.HasMultiOperandDecompositionInstructions)
                    {
                        listInstructions.AddRange(instructionLineEntity.GetMultiOperandDecompositionInstructions);
                       
                    }
                    else if (instructionLineEntity.HasLoopOrConditionDecompositionInstructions)
                    {
                        listInstructions.AddRange(instructionLineEntity.GetLoopOrCondDecompositionInstructions);
                    }
                    else if (instructionLineEntity.HasInitUdfbInstancesDecompositionInstructions)
                    {
                        listInstructions.AddRange(instructionLineEntity.GetInitUdfbInstancesDecompositionInstructions);
                    }
                    else
                    {
                        listInstructions.Add(instructionLineEntity.InstructionLine);
                    }

                    // This is read before the current line's instructions are added, so it is the
                    // last instruction from earlier lines of the rung, or empty for the first
                    // line.
                    var lastInstruction = tempInstructions.Any() ? tempInstructions.Last() : string.Empty;

                    tempInstructions.AddRange(listInstructions.Select(tempInstruction =>
                        ConvertUserFunctionBlockFromDisplayedAddress(_currentProject, _ilLadderPou.Id, tempInstruction)));
                    //Reason: BLK_UDFB  BLK should be generated after "ELSE" "FOR" clause, but user doesn't care about whether it's before or after the condition instructions.
                    if (instructionLineEntity.HasLoopOrConditionDecompositionInstructions)
                    {
                        // Any string starting with "BLK_UDFB" also starts with "BLK", so this
                        // finds the last instruction of either kind.
                        var lastBlockInstruction = tempInstructions.LastOrDefault(i => i.StartsWith("BLK") || i.StartsWith("BLK_UDFB"));
                        var lastBlockIndex = tempInstructions.LastIndexOf(lastBlockInstruction);
                        // The move happens only when the line starts with ELSE or FOR, the
                        // preceding line ended with that block instruction, and the block is not a
                        // BLK_UDFB one.
                        if (lastBlockInstruction != null && (
                            (instructionLineEntity.InstructionLine.StartsWith("ELSE") && lastInstruction == lastBlockInstruction && !lastBlockInstruction.StartsWith("BLK_UDFB")) 
                            || (instructionLineEntity.InstructionLine.StartsWith("FOR") && lastInstruction == lastBlockInstruction && !lastBlockInstruction.StartsWith("BLK_UDFB"))))
                        {
                            // Example: after adding, the list is ["%L5","BLK","ELSE","%L6"] and
                            // the block index is 1; the last "%L" is at 3, so the block is
                            // inserted at 4 and the copy at 1 is removed, giving
                            // ["%L5","ELSE","%L6","BLK"]. With no "%L" entry the index is -1, and
                            // the block moves to the front.
                            int lastInstructionIndex = tempInstructions.FindLastIndex(i => i.StartsWith("%L"));
                            tempInstructions.Insert(lastInstructionIndex + 1, lastBlockInstruction);
                            // An insert at or before the old index shifts the original one place
                            // on, so the removal index follows it.
                            tempInstructions.RemoveAt(lastInstructionIndex + 1 <= lastBlockIndex ? lastBlockIndex + 1 : lastBlockIndex);
                        }
                    }
                }
                // Rung output is stored only after all its lines are processed, because the move
                // can shift instructions across line boundaries.
                ladderRung.BodyCompiledInstructions.AddRange(tempInstructions);
            }

            // The POU list is rebuilt from the rung lists in RungEntities order.
            _ilLadderPou.BodyCompiledInstructions.AddRange(_ilLadderPou.RungEntities.SelectMany(r => r.BodyCompiledInstructions));
        }


        /// <summary>
        /// Clears both the per-rung lists and the POU-level list. It is protected so that derived
        /// generators can call it.
        /// </summary>
        protected void InvalidatePreviousCompilation()
        {
            foreach (var ladderRung in _ilLadderPou.RungEntities)
            {
                ladderRung.BodyCompiledInstructions.Clear();
            }
            _ilLadderPou.BodyCompiledInstructions.Clear();
        }
    }
}
