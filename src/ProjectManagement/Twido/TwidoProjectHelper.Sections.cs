/*
 * Builds the rungs of a program section from an XML node, then, for IL/ladder POUs when the static
 * _fromUpload flag is false, splits trailing NOP lines off each rung of the POU into a new rung
 * placed right after it. End-of-rung comments are moved across the whole rung list first, and then
 * each rung has its title and main comment extracted and its instructions separated from its
 * comments. Transition interpretation collects Grafcet transition rungs from a map of step ids to
 * code lines. It groups them by owning POU and processes AND fork/junction conditions before the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Parses the section.
        /// </summary>
        /// <param name="projectDescriptor">The project descriptor.</param>
        /// <param name="pou">The pou.</param>
        /// <param name="multiOperandInstructionsUpload">The instruction type parser.</param>
        /// <param name="instructionValidatorManager"></param>
        /// <param name="node">The node.</param>
        /// <param name="sectionNumber">The section number.</param>
        /// <param name="plcObjects">The PLC object of the project</param>
        private static void ParseSection(ProjectDescriptor projectDescriptor, ProgramOrganizationUnits pou, IMultiOperandInstructionsUpload multiOperandInstructionsUpload, IInstructionValidatorManager instructionValidatorManager, XmlNode node, int sectionNumber = -1, PlcObjects plcObjects = null)
        {
            List<RungEntity> programOrganizationUnitSection = ExtractAllRungs(node, projectDescriptor, pou, sectionNumber, multiOperandInstructionsUpload, instructionValidatorManager, plcObjects);
            // Runs once over the whole list, before the per-rung title and comment steps below.
            MoveCommentsOfEndOfRung(programOrganizationUnitSection);
            foreach (RungEntity rungEntity in programOrganizationUnitSection)
            {
                ExtractTitleAndMainComment(rungEntity);
                SeparateInstructionsAndComments(rungEntity);
            }
            
            IlLadderPou ilLadderPou = pou as IlLadderPou;
            if (ilLadderPou != null && !_fromUpload)
            {
                var rungCol = ilLadderPou.RungEntities;

                for (int j = 0; j < rungCol.Count; j++)
                {
                    var instructionCol = rungCol[j].InstructionLines;
                    List<InstructionLineEntity> instructionListAdded = new List<InstructionLineEntity>();

                    // Scans backwards and stops at the first line that is not exactly "NOP".
                    // Insert(0) keeps the original order: for lines [LD, ST, NOP, NOP] the list
                    // becomes [NOP, NOP].
                    for (int i = instructionCol.Count - 1; i >= 0; i-- )
                    {
                        if (instructionCol[i].InstructionLine == "NOP")
                            instructionListAdded.Insert(0, instructionCol[i]);
                        else
                            break;
                    }

                    // A rung with no trailing NOP, or one made only of NOP lines, is left
                    // unchanged.
                    if (instructionListAdded.Any() && instructionListAdded.Count != instructionCol.Count)
                    {
                        RungEntity newRung = new RungEntity()
                        {
                            Name = string.Empty
                        };

                        foreach (var instruction in instructionListAdded)
                        {
                            newRung.InstructionLines.Add(instruction);
                            // Each pass drops the current last line, so exactly the trailing NOPs
                            // are removed. With 4 lines and 2 NOPs, indexes 3 and 2 go, leaving
                            // [LD, ST].
                            instructionCol.RemoveAt(instructionCol.Count - 1);
                        }

                        // The pre-increment inserts the new rung directly after the current one
                        // and moves j onto it. The loop's j++ then skips it rather than
                        // re-scanning a rung made only of NOPs.
                        rungCol.Insert(++j, newRung);
                    }
                }
            }

        }

        /// <summary>
        /// Interprets the transition code.
        /// </summary>
        /// <param name="grafcetPous">The grafcet pous.</param>
        /// <param name="multiOperandInstructionsUpload">The instruction type parser.</param>
        /// <param name="instructionValidatorManager"></param>
        private static void InterpretTransitionCode(List<GrafcetPou> grafcetPous, IMultiOperandInstructionsUpload multiOperandInstructionsUpload, IInstructionValidatorManager instructionValidatorManager)
        {
            // Uses the static _dictionaryStepIdTransitionCode as the step-id-to-code map for the
            // public overload.
            InterpretTransitionCode(grafcetPous, _dictionaryStepIdTransitionCode, multiOperandInstructionsUpload, instructionValidatorManager);
        }

        /// <summary>
        /// Interprets the transition code.
        /// </summary>
        /// <param name="grafcetPous">The grafcet pous.</param>
        /// <param name="dict"></param>
        /// <param name="multiOperandInstructionsUpload">The instruction type parser.</param>
        /// <param name="instructionValidatorManager"></param>
        public static void InterpretTransitionCode(List<GrafcetPou> grafcetPous, Dictionary<Guid, List<string>> dict, IMultiOperandInstructionsUpload multiOperandInstructionsUpload, IInstructionValidatorManager instructionValidatorManager)
        {
            // Materialized once so that grouping and the per-group filters below work on the same
            // extracted list.
            var transitionCodes = ExtractGrafcetTransitionRungs(grafcetPous, dict).ToList();
            foreach (var grafcetTransitionRungs in transitionCodes.GroupBy(t => t.GrafcetPouId))
            {
                // First throws if no POU in grafcetPous has the group's id.
                var grafcetPou = grafcetPous.First(p=>p.Id== grafcetTransitionRungs.Key );
                var andConditions = grafcetTransitionRungs.Where(t => t.AndForkOrAndJunctionManagement).ToList();
                var otherConditions = grafcetTransitionRungs.Where(t => !t.AndForkOrAndJunctionManagement).ToList();
                // Within each POU, the AND fork/junction transitions are handled before the other
                // conditions.
                TransitionRungManagement(andConditions, grafcetPou, multiOperandInstructionsUpload, instructionValidatorManager);
                TransitionRungManagement(otherConditions, grafcetPou, multiOperandInstructionsUpload, instructionValidatorManager);
            }
        }
    }
}
