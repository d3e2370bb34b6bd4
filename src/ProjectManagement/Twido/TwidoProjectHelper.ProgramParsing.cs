/*
 * Turns the program XML of a Twido project into POU entities on the project descriptor, then
 * cleans up what was parsed. ParseProgram first resets the static state shared across parses: the
 * step-to-transition dictionary, the last Grafcet POU number and the user function call table. It
 * then refills the call table and passes each "Section" child to ParseProgramOrganizationUnit with
 * a running index. After that it interprets Grafcet transition code, names the fast task
 * subroutine, and strips label and end-marker lines from POUs. Finally it rewrites compiled user
 * function block addresses into "block.member" text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    public partial class TwidoProjectHelper
    {
        /// <summary>
        /// Steps run in a fixed order. The call table is filled before any section is parsed.
        /// Transitions are interpreted only after every section has added its POUs. Address
        /// rewriting comes last, so it sees the instruction lines after the markers are removed.
        /// Several marker removals apply only when _fromUpload is set.
        /// </summary>
        private static void ParseProgram(JaldeMex.Automation.SoMachineBasic.Entities.ProjectDescriptor projectDescriptor, JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Upload.IMultiOperandInstructionsUpload multiOperandInstructionsUpload, JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.IInstructionValidatorManager instructionValidatorManager, System.Xml.XmlNode node, JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.PlcObjects plcObjects = default)
        {
            // The index advances only for "Section" children. For children Section, Comment,
            // Section, the sections get indices 0 and 1.
            int sectionIndex = 0;
            List<string> pouNames = new List<string>();
            // These fields are static, so values left over from an earlier parse must be cleared
            // here.
            _dictionaryStepIdTransitionCode.Clear();
            _lastGrafcetPouNumber = string.Empty;
            _udfFunctionCall.Clear();
            BuildUdfFunctionCallDict(projectDescriptor);

            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "Section")
                {
                    ParseProgramOrganizationUnit(projectDescriptor, childNode, sectionIndex++, pouNames, multiOperandInstructionsUpload, instructionValidatorManager, plcObjects);
                }
            }

            // Transition code is interpreted for all Grafcet master POUs together, and only when
            // at least one exists.
            if (projectDescriptor.SoftwareConfiguration.MastPous.Any(pou => pou is GrafcetPou))
            {
                InterpretTransitionCode(projectDescriptor.SoftwareConfiguration.MastPous.OfType<GrafcetPou>().ToList(), multiOperandInstructionsUpload, instructionValidatorManager);
            }

            // Only the first periodic POU names the fast task subroutine. With none,
            // FastTaskSubroutine keeps its previous value.
            PeriodicPou periodicPou = projectDescriptor.SoftwareConfiguration.PeriodicPous.FirstOrDefault();
            if (periodicPou != null)
            {
                projectDescriptor.SoftwareConfiguration.FastTask.FastTaskSubroutine = periodicPou.Name;
            }

            // Only the last master POU is examined. If it is IL/Ladder, a trailing "$" line in its
            // last rung is dropped when _fromUpload is set.
            ProgramOrganizationUnits lastMastPou = projectDescriptor.SoftwareConfiguration.MastPous.LastOrDefault();
            if (lastMastPou != null)
            {
                IlLadderPou ilLadderPou = lastMastPou as IlLadderPou;
                if (ilLadderPou != null)
                {
                    RungEntity lastRung = ilLadderPou.RungEntities.LastOrDefault();
                    if (lastRung != null)
                    {
                        InstructionLineEntity lastLine = lastRung.InstructionLines.LastOrDefault();
                        if (lastLine != null && !string.IsNullOrEmpty(lastLine.InstructionLine) && lastLine.InstructionLine == "$" && _fromUpload)
                        {
                            lastRung.InstructionLines.RemoveAt(lastRung.InstructionLines.Count - 1);
                        }
                    }
                }

                GrafcetPou grafcetPou = lastMastPou as GrafcetPou;
                if (grafcetPou != null)
                {
                    // In a Grafcet POU, the step with the highest StepNumber counts as the last
                    // one. A trailing "$" line in that step's final rung is dropped under the same
                    // condition.
                    GrafcetNodeStep lastStep = grafcetPou.GetElementsOfType<GrafcetNodeStep>()
                        .OrderBy(step => step.StepIlLadderPou.StepNumber)
                        .LastOrDefault();
                    if (lastStep != null)
                    {
                        RungEntity lastStepRung = lastStep.StepIlLadderPou.RungEntities.LastOrDefault();
                        if (lastStepRung != null)
                        {
                            InstructionLineEntity lastStepLine = lastStepRung.InstructionLines.LastOrDefault();
                            if (lastStepLine != null && !string.IsNullOrEmpty(lastStepLine.InstructionLine) && lastStepLine.InstructionLine == "$" && _fromUpload)
                            {
                                lastStepRung.InstructionLines.RemoveAt(lastStepRung.InstructionLines.Count - 1);
                            }
                        }
                    }
                }
            }

            // lastRung is read before the label is removed. With a single rung, both variables
            // refer to the same rung, so label and "RET" removal both act on it.
            foreach (Subroutine subroutine in projectDescriptor.SoftwareConfiguration.AllSubroutines)
            {
                RungEntity lastRung = subroutine.RungEntities.LastOrDefault();
                RungEntity firstRung = subroutine.RungEntities.FirstOrDefault();
                if (firstRung != null && firstRung.InstructionLines.Any())
                {
                    // The label is a line starting with "SR" and ending with ":". Any such line in
                    // the first rung is used, not only the first line.
                    InstructionLineEntity labelLine = firstRung.InstructionLines.FirstOrDefault(inst => inst.InstructionLine.StartsWith("SR") && inst.InstructionLine.EndsWith(":"));
                    if (labelLine != null)
                    {
                        // The number is the first run of digits, so "SR12:" gives 12. A label with
                        // no digits, such as "SR:", yields an empty match, and Convert.ToInt32
                        // throws a FormatException.
                        subroutine.Number = Convert.ToInt32(Regex.Match(labelLine.InstructionLine, "\\d+").Value);
                        firstRung.InstructionLines.Remove(labelLine);
                    }
                    else if (firstRung.InstructionLines.Count > 0)
                    {
                        firstRung.InstructionLines.RemoveAt(0);
                    }
                }

                if (lastRung != null && lastRung.InstructionLines.Any())
                {
                    InstructionLineEntity returnLine = lastRung.InstructionLines.LastOrDefault();
                    // The trailing "RET" is removed only for uploads. Otherwise the subroutine
                    // keeps it.
                    if (returnLine != null && returnLine.InstructionLine == "RET" && _fromUpload)
                    {
                        lastRung.InstructionLines.RemoveAt(lastRung.InstructionLines.Count - 1);
                    }
                }
            }

            foreach (UserFunctionPou userFunctionPou in projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                RemoveUdfIlMarkers(userFunctionPou);
            }

            foreach (UserFunctionBlockPou userFunctionBlockPou in projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous)
            {
                RemoveUdfIlMarkers(userFunctionBlockPou);
            }

            // Maps compiled addresses to their "block.member" display form for every user-defined
            // function block.
            Dictionary<string, string> udfbRelations = BuildUdfbRelations(projectDescriptor.SoftwareConfiguration.UserDefineFunctionBlocks);
            foreach (IlLadderPou pou in projectDescriptor.SoftwareConfiguration.GetAllIlLadderPous())
            {
                foreach (RungEntity rung in pou.RungEntities)
                {
                    foreach (InstructionLineEntity instructionLine in rung.InstructionLines)
                    {
                        // A plain substring test picks candidate keys cheaply. Lines without any
                        // candidate are left unchanged.
                        IEnumerable<string> matchingAddresses = udfbRelations.Keys.Where(address => instructionLine.InstructionLine.Contains(address));
                        if (!matchingAddresses.Any())
                        {
                            continue;
                        }

                        // Longer addresses come first in the alternation, so when one key is a
                        // prefix of another, the longer one wins. For example, "AB10" is matched
                        // before "AB1" can claim its first three characters.
                        string alternatives = string.Join("|", matchingAddresses.OrderByDescending(address => address.Length));
                        Regex addressRegex = new Regex(string.Format(UdfbAddressRegexTemplate, alternatives));
                        // A key found by substring but not matched by the template regex throws
                        // InvalidOperationException and ends the parse.
                        if (!addressRegex.IsMatch(instructionLine.InstructionLine))
                        {
                            throw new InvalidOperationException();
                        }

                        // Each match is replaced by the display form stored under the matched
                        // text.
                        instructionLine.InstructionLine = addressRegex.Replace(instructionLine.InstructionLine, match => udfbRelations[match.Value]);
                    }
                }
            }
        }

        /// <summary>
        /// Keys are compiled addresses. Values join the block Address and the member name with a
        /// dot. Dictionary.Add throws ArgumentException if two entries share a compiled address.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> BuildUdfbRelations(System.Collections.ObjectModel.ObservableCollection<JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock.UserDefineFunctionBlock> userDefineFunctionBlocks)
        {
            Dictionary<string, string> relations = new Dictionary<string, string>();
            foreach (var functionBlock in userDefineFunctionBlocks)
            {
                foreach (UserFunctionObject userFunctionObject in functionBlock.UserFunctionObjects)
                {
                    if (!string.IsNullOrEmpty(userFunctionObject.CompiledAddress))
                    {
                        // The displayed address loses its first character. A block at "FB1" with
                        // displayed address "xIN" maps to "FB1.IN".
                        relations.Add(userFunctionObject.CompiledAddress, string.Format("{0}.{1}", functionBlock.Address, userFunctionObject.DisplayedAddress.Substring(1)));
                    }
                }

                // Input names are added only when every input object has a compiled address. If
                // one is missing, none of the block's inputs are mapped. Outputs follow the same
                // rule below.
                if (functionBlock.InputObjects.All(inputObject => !string.IsNullOrEmpty(inputObject.CompiledAddress)))
                {
                    foreach (UserDefineFunctionBlockInput input in functionBlock.Inputs.OrderByDescending(i => i.Name.Length))
                    {
                        relations.Add(input.MainCompiledIoName, string.Format("{0}.{1}", functionBlock.Address, input.Name));
                    }
                }

                if (functionBlock.OutputObjects.All(outputObject => !string.IsNullOrEmpty(outputObject.CompiledAddress)))
                {
                    foreach (UserDefineFunctionBlockOutput output in functionBlock.Outputs.OrderByDescending(o => o.Name.Length))
                    {
                        relations.Add(output.MainCompiledIoName, string.Format("{0}.{1}", functionBlock.Address, output.Name));
                    }
                }
            }

            return relations;
        }

        /// <summary>
        /// Applied to user function POUs and user function block POUs. Addresses in every line are
        /// rewritten in two passes, the second working on the output of the first. The "UDF…:"
        /// label and the trailing "RETUDF" are then removed the same way as subroutine markers.
        /// </summary>
        private static void RemoveUdfIlMarkers(JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction.UserFunctionPou userFunctionPou)
        {
            foreach (RungEntity rung in userFunctionPou.RungEntities)
            {
                foreach (InstructionLineEntity instructionLine in rung.InstructionLines)
                {
                    // Conversion from compiled addresses must happen before conversion to
                    // displayed addresses.
                    instructionLine.InstructionLine = UserFunctionCodeGenerator.ConvertFromCompiloAddress(userFunctionPou, instructionLine.InstructionLine);
                    instructionLine.InstructionLine = UserFunctionCodeGenerator.ConvertToDisplayedAddress(userFunctionPou, instructionLine.InstructionLine);
                }
            }

            RungEntity lastRung = userFunctionPou.RungEntities.LastOrDefault();
            RungEntity firstRung = userFunctionPou.RungEntities.FirstOrDefault();
            if (firstRung != null && firstRung.InstructionLines.Any())
            {
                InstructionLineEntity labelLine = firstRung.InstructionLines.FirstOrDefault(inst => inst.InstructionLine.StartsWith("UDF") && inst.InstructionLine.EndsWith(":"));
                if (labelLine != null)
                {
                    firstRung.InstructionLines.Remove(labelLine);
                }
                else if (firstRung.InstructionLines.Count > 0)
                {
                    firstRung.InstructionLines.RemoveAt(0);
                }
            }

            if (lastRung != null && lastRung.InstructionLines.Any())
            {
                InstructionLineEntity returnLine = lastRung.InstructionLines.LastOrDefault();
                // "RETUDF" is removed only when _fromUpload is set.
                if (returnLine != null && returnLine.InstructionLine == "RETUDF" && _fromUpload)
                {
                    lastRung.InstructionLines.RemoveAt(lastRung.InstructionLines.Count - 1);
                }
            }
        }

        /// <summary>
        /// Keys are zero-based: a POU whose PouIndex is 1 is stored under key 0.
        /// </summary>
        private static void BuildUdfFunctionCallDict(JaldeMex.Automation.SoMachineBasic.Entities.ProjectDescriptor projectDescriptor)
        {
            foreach (UserFunctionPou userFunctionPou in projectDescriptor.SoftwareConfiguration.UserFunctionPous)
            {
                _udfFunctionCall.Add(userFunctionPou.PouIndex - 1, new UserFunctionCall(userFunctionPou));
            }
        }
    }
}
