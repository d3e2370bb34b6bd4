/*
 * Converts an XML project description into the project descriptor's software configuration.
 * AddSectionTagForTwd rebuilds one flat section node into a Program element with numbered Section
 * children, moving instruction runs that look like grafcet steps into their own sections.
 * ParseContext copies configured object counts into memory allocations, and ParseTwidoConnection
 * sets the EEPROM auto-save flag. ParseProgramOrganizationUnit creates or finds the POU for a
 * section node, names it, and passes it to ParseSection. These methods share static state:
 * _fromUpload, _lastGrafcetPouNumber and the instructionsConverted list.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using JaldeMex.Automation.SoMachineBasic.Entities; // NOSONAR
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

    using Utils = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Utils;

    public partial class TwidoProjectHelper
    {
        #region Methods

        #region Instructions Import

        /// <summary>
        /// Method that adds new Program and Section TAGS into XML Document.
        /// </summary>
        /// <param name="doc">XML Document</param>
        /// <param name="node">Section Node</param>
        private static XmlNode AddSectionTagForTwd(XmlDocument doc, XmlNode node)
        {
            // The Program element goes right after the source node, and that node is removed at
            // the end, so Program takes its place in the document.
            XmlNode programNode = doc.CreateElement("Program"); //NOSONAR
            doc.DocumentElement.InsertAfter(programNode, node);
            // The first section always has SType 0 and SectionNum 1, and vPouIndex 1 points at it
            // as programNode.ChildNodes[0]. Sections are only ever added at the end, so
            // ChildNodes[k] holds section k + 1.
            XmlElement sectionNode = doc.CreateElement("Section"); //NOSONAR
            XmlAttribute sTypeXmlAttributeNode = doc.CreateAttribute("SType");
            XmlAttribute sectionNumXmlAttributeNode = doc.CreateAttribute("SectionNum");
            int vPouIndex = 1;
            sTypeXmlAttributeNode.Value = "0";
            sectionNumXmlAttributeNode.Value = vPouIndex.ToString();
            sectionNode.SetAttributeNode(sTypeXmlAttributeNode);
            sectionNode.SetAttributeNode(sectionNumXmlAttributeNode);
            programNode.AppendChild(sectionNode);

            // vIndex is the position of the current child in node.ChildNodes. It goes up for every
            // child, not only ListInstruction ones, so the look-ahead below can index
            // node.ChildNodes[j] directly.
            int vIndex = 0;
            // grafcetIndex counts the sections made so far, starting with the main one. The first
            // new section therefore gets SectionNum 2, the next 3, and so on.
            int grafcetIndex = 1;

            // isGrafcetPou is true while instructions are going into a step section. While it is
            // set, a step-like line is kept in the current section instead of opening another one
            // through the else-if branch.
            bool isGrafcetPou = false;
            foreach (XmlNode vTmxNode in node.ChildNodes)
            {
                if (vTmxNode.Name == "ListInstruction")
                {
                    // A deep clone is appended to the current section, because the original child
                    // is discarded with its parent at the end of the method.
                    XmlNode vNode = vTmxNode.CloneNode(true);

                    programNode.ChildNodes[vPouIndex - 1].AppendChild(vNode);
                    // Each entry of instructionsConverted is applied in turn through
                    // Utils.ConvertBackTwoCharsIntoGuid. The END and RET tests and the step test
                    // then see the restored instruction text, not the converted one.
                    var instructionValue = vTmxNode.InnerText;

                    foreach (TwoCharsConversion<string> pInstructionConverted in instructionsConverted)
                    {
                        instructionValue = Utils.ConvertBackTwoCharsIntoGuid(pInstructionConverted.ConvertedExpression, instructionValue);
                    }

                    // Only an exact, case-sensitive END or RET closes the current block. After
                    // that, the look-ahead decides which section receives the following
                    // instructions.
                    if (instructionValue.Equals("END", StringComparison.Ordinal)
                        || instructionValue.Equals("RET", StringComparison.Ordinal))
                    {
                        // The look-ahead reads raw, unconverted text from the source node. It
                        // stops at the first line that is not a comment, empty, or containing "$".
                        // Every such line ends the loop, so at most one meaningful line is
                        // inspected.
                        for (int j = vIndex + 1; j < node.ChildNodes.Count; ++j)
                        {
                            string nextLine = node.ChildNodes[j].InnerText;

                            if (nextLine.Contains(CommentStartString) || string.IsNullOrEmpty(nextLine) || nextLine.Contains("$"))
                            {
                                // If the next line contains a comment, empty line or $symbol we
                                // skip the line and go to te next one
                                continue;
                            }

                            // A line counts as a step when it contains both "SR" and ":", for
                            // example "SR1:". On the first such case grafcetIndex goes from 1 to
                            // 2, an SType 1 section numbered 2 is appended, and later
                            // instructions, including this line, land in ChildNodes[1].
                            if (nextLine.Contains("SR") && nextLine.Contains(":"))
                            {
                                // If the next line is a grafcet step, a new section is created
                                ++grafcetIndex;
                                vPouIndex = grafcetIndex;
                                XmlElement sectionXmlNode = doc.CreateElement("Section"); //NOSONAR
                                XmlAttribute sectionTypeXmlAttribute = doc.CreateAttribute("SType");
                                XmlAttribute sectionNumberXmlAttribute = doc.CreateAttribute("SectionNum");
                                sectionTypeXmlAttribute.Value = "1";
                                sectionNumberXmlAttribute.Value = vPouIndex.ToString(CultureInfo.InvariantCulture);
                                sectionXmlNode.SetAttributeNode(sectionTypeXmlAttribute);
                                sectionXmlNode.SetAttributeNode(sectionNumberXmlAttribute);
                                programNode.AppendChild(sectionXmlNode);
                                isGrafcetPou = true;
                                break;
                            }

                            // A line starting with "%L" or "LD" sends the following instructions
                            // back to the main section (index 1) and leaves step mode. No new
                            // section is created for it.
                            if (nextLine.StartsWith("%L") || nextLine.StartsWith("LD"))
                            {
                                vPouIndex = 1;
                                isGrafcetPou = false;
                                break;
                            }

                            // In other case no need to change section
                            break;
                        }
                    }
                    else if (!isGrafcetPou && instructionValue.Contains("SR") && instructionValue.Contains(":"))
                    {
                        // If this is first step of a grafcet, a new program and section tags must be created
                        // and the grafcet step instructions after these new tags
                        programNode.ChildNodes[vPouIndex - 1].RemoveChild(vNode);
                        ++grafcetIndex;
                        vPouIndex = grafcetIndex;
                        XmlElement sectionXmlNode = doc.CreateElement("Section"); //NOSONAR
                        XmlAttribute sectionTypeXmlAttribute = doc.CreateAttribute("SType");
                        XmlAttribute sectionNumberXmlAttribute = doc.CreateAttribute("SectionNum");
                        sectionTypeXmlAttribute.Value = "1";
                        sectionNumberXmlAttribute.Value = vPouIndex.ToString(CultureInfo.InvariantCulture);
                        sectionXmlNode.SetAttributeNode(sectionTypeXmlAttribute);
                        sectionXmlNode.SetAttributeNode(sectionNumberXmlAttribute);
                        sectionXmlNode.AppendChild(vNode);
                        // ChildNodes[vPouIndex - 2] is the last existing section, because
                        // vPouIndex has just been set to the new total count. This insert
                        // therefore places the new section at the end, keeping position equal to
                        // SectionNum - 1.
                        programNode.InsertAfter(sectionXmlNode, programNode.ChildNodes[vPouIndex - 2]);
                    }
                }

                // The counter is advanced for every child, so vIndex stays in step with the
                // foreach position used by the look-ahead.
                ++vIndex;
            }

            // The original node is removed only after every child has been cloned, so the returned
            // Program keeps all the instructions.
            doc.DocumentElement.RemoveChild(node);
            return programNode;
        }
        #endregion Instructions Import

        /// <summary>
        /// Sets the allocation mode for the allowed objects
        /// </summary>
        /// <param name="projectDescriptor">Project to be converted</param>
        /// <param name="node">Connection Node</param>
        private static void ParseContext(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // tempInt is reused by every case. Each branch writes it only after a successful
            // TryParse, so a stale value is never stored.
            int tempInt;

            // Child names that match no case are ignored. When a tag appears twice, the later
            // value overwrites the earlier one.
            foreach (XmlNode tmxNode in node.ChildNodes)
            {
                switch (tmxNode.Name)
                {
                    // A tag is applied only when its text is not the literal "0" and parses as an
                    // int. When not uploading, the allocation is switched to FORCED and the count
                    // stored. On upload, only ForcedCount is stored and the current Allocation
                    // mode is left as it is. Text such as "00" passes the first test and stores 0.
                    case "ConstantConfiguredTag":
                        // Both branches repeat the "0" check and the parse. Only the _fromUpload
                        // flag tells them apart, so at most one of them runs for a given tag.
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.ConstantWordsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.ConstantWordsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.ConstantWordsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "CounterConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.CountersMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.CountersMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.CountersMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "DrumConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.DrumsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.DrumsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.DrumsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "FCounterConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.FcsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.FcsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.FcsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "LifoFifoConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.RegistersMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.RegistersMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.RegistersMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "WordConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.MemoryWordsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;
                    // PLS counts have no forcing branch: outside an upload this tag changes
                    // nothing.
                    case "PlsConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.PtosMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;
                    // Same pattern as the other counts: FORCED plus count when not uploading,
                    // count alone on upload.
                    case "ShiftBitRegConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.SbrsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.SbrsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.SbrsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "ScheduleBlockConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.SchsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.SchsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.SchsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    case "StepCounterConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.ScsMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.ScsMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.ScsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    // For example, a TimerConfiguredTag of "12" outside an upload gives Allocation
                    // FORCED and ForcedCount 12. The same text on upload sets only ForcedCount to
                    // 12.
                    case "TimerConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (!_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.TimersMemoryAllocation.Allocation = AllocationModeEnum.FORCED;
                            projectDescriptor.SoftwareConfiguration.TimersMemoryAllocation.ForcedCount = tempInt;
                        }
                        else if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.TimersMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;

                    // Like PlsConfiguredTag and BitConfiguredTag, this count is stored only on
                    // upload and never forces the allocation mode.
                    case "VFastCounterConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.HscsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;
                    // The memory-bit count follows the upload-only rule. A "0" or non-numeric text
                    // leaves MemoryBitsMemoryAllocation untouched.
                    case "BitConfiguredTag":
                        if ((tmxNode.InnerText != "0") && int.TryParse(tmxNode.InnerText, out tempInt) && (_fromUpload))
                        {
                            projectDescriptor.SoftwareConfiguration.MemoryBitsMemoryAllocation.ForcedCount = tempInt;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Sets the automated backup mode
        /// </summary>
        /// <param name="projectDescriptor">Project to be converted</param>
        /// <param name="node">Connection Node</param>
        private static void ParseTwidoConnection(ProjectDescriptor projectDescriptor, XmlNode node)
        {
            // Only the AutomatedBackup child is used; any other child is skipped.
            foreach (XmlNode tmxNode in node.ChildNodes)
            {
                switch (tmxNode.Name)
                {
                    case "AutomatedBackup":
                        // The comparison is exact and case-sensitive, so "true" or "True" turns
                        // auto-save off just as "FALSE" does. Each AutomatedBackup child
                        // overwrites the flag, so the last one wins.
                        if (tmxNode.InnerText == "TRUE")
                        {
                            projectDescriptor.SoftwareConfiguration.CpuBehavior.AutoSaveRamOnEeprom = true;
                        }
                        else
                        {
                            projectDescriptor.SoftwareConfiguration.CpuBehavior.AutoSaveRamOnEeprom = false;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Parses the POU Node
        /// </summary>
        /// <param name="projectDescriptor">Project to be converted</param>
        /// <param name="node">Section Node</param>
        /// <param name="pouIndex">index of the Pou inside the Xml Node</param>
        /// <param name="pousNames">List of the Pous Names</param>
        /// <param name="multiOperandInstructionsUpload">Interface in charge of converting multi operand instructions</param>
        /// <param name="instructionValidatorManager">Instruction Categories Validator</param>
        /// <param name="plcObjects">plc Objects</param>
        private static void ParseProgramOrganizationUnit(ProjectDescriptor projectDescriptor, XmlNode node, int pouIndex, List<string> pousNames, OperationParser.Upload.IMultiOperandInstructionsUpload multiOperandInstructionsUpload, ProgramValidation.IInstructionValidatorManager instructionValidatorManager, PlcObjects plcObjects = null)
        {
            ProgramOrganizationUnits newPou;
            // Without an SType attribute the node becomes a ladder POU in the main list with
            // PouIndex and SectionNumber 1. With one, the type chooses which list receives the
            // POU.
            XmlAttribute xmlTmxNodeSectionType = node.Attributes["SType"];
            if (xmlTmxNodeSectionType != null)
            {
                int section = 0;

                // A SectionNum value that is not an invariant-culture integer stops the import
                // with an InvalidOperationException.
                if (!int.TryParse(node.Attributes["SectionNum"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out section))
                {
                    throw new InvalidOperationException("The section number must be present");
                }

                switch (xmlTmxNodeSectionType.Value)
                {
                    // Main
                    case "0":
                        // Display "2" marks a main section as graphical grafcet. Such a section
                        // must carry a GrafcetGraphicNumber, otherwise an exception is thrown.
                        XmlAttribute typeAttributeNode = node.Attributes["Display"];
                        if (typeAttributeNode != null && typeAttributeNode.Value == "2")
                        {
                            var grafcetAttributeNode = node.Attributes["GrafcetGraphicNumber"];
                            if (grafcetAttributeNode == null)
                            {
                                throw new InvalidOperationException("There must be a grafcet number !");
                            }

                            // _lastGrafcetPouNumber survives between calls. A section with the
                            // same graphic number as the previous grafcet section is merged into
                            // the last main POU, provided that POU is a GrafcetPou.
                            if (grafcetAttributeNode.Value.Equals(_lastGrafcetPouNumber))
                            {
                                var lastGrafcetPou = projectDescriptor.SoftwareConfiguration.MastPous.LastOrDefault();

                                if (lastGrafcetPou is GrafcetPou)
                                {
                                    // In the merge path ParseSection gets null instead of
                                    // plcObjects. The early return skips naming, so the existing
                                    // POU keeps its name and comment.
                                    ParseSection(projectDescriptor, lastGrafcetPou, multiOperandInstructionsUpload, instructionValidatorManager, node, pouIndex + 1, null);

                                    // Nothing to do here
                                    // parseSection will have all necessary job.
                                    return;
                                }
                            }

                            // The number is remembered so that the next section with the same
                            // value is merged instead of creating a second GrafcetPou.
                            _lastGrafcetPouNumber = grafcetAttributeNode.Value;
                            projectDescriptor.SoftwareConfiguration.MastPous.Add(new GrafcetPou { PouIndex = -1, SectionNumber = -1 });
                        }
                        else
                        {
                            // The SectionNumber given here is later replaced by pouIndex + 1. The
                            // same happens for every POU that is not a user function.
                            projectDescriptor.SoftwareConfiguration.MastPous.Add(new IlLadderPou { PouIndex = -1, SectionNumber = section });
                        }

                        newPou = projectDescriptor.SoftwareConfiguration.MastPous.Last();
                        break;

                    // Free Pou
                    case "1":
                        projectDescriptor.SoftwareConfiguration.FreePous.Add(new FreePou { PouIndex = -1, SectionNumber = section });
                        newPou = projectDescriptor.SoftwareConfiguration.FreePous.Last();
                        break;

                    // Periodic POU
                    case "2":
                        projectDescriptor.SoftwareConfiguration.PeriodicPous.Add(new PeriodicPou { PouIndex = -1, SectionNumber = section });
                        newPou = projectDescriptor.SoftwareConfiguration.PeriodicPous.Last();
                        break;

                    // Event POU
                    case "3":
                        projectDescriptor.SoftwareConfiguration.EventPous.Add(new EventPou { PouIndex = -1, SectionNumber = section });
                        newPou = projectDescriptor.SoftwareConfiguration.EventPous.Last();
                        break;

                    // FB POU
                    case "4":
                        // On the TMX, FunctionBlock and functions are part of the same NrcPous, and the section's type is: 4
                        newPou = projectDescriptor.SoftwareConfiguration.UserFunctionPous.FirstOrDefault(p => p.SectionNumber == section);

                        if (newPou == null)
                        {
                            newPou = projectDescriptor.SoftwareConfiguration.UserFunctionBlockPous.FirstOrDefault(p => p.SectionNumber == section);
                        }

                        break;

                    // An SType outside "0" to "4" leaves the configuration untouched and parses
                    // nothing.
                    default:
                        return;
                }
            }
            else
            {
                projectDescriptor.SoftwareConfiguration.MastPous.Add(new IlLadderPou { PouIndex = 1, SectionNumber = 1 });

                newPou = projectDescriptor.SoftwareConfiguration.MastPous.Last();
            }

            // User function POUs keep the name and section number they already have; only the name
            // and comment steps below are skipped for them.
            bool isUserFunction = newPou is UserFunctionPou;

            var subroutine = newPou as Subroutine;
            string newPouName = string.Empty;

            // A POU that is a Subroutine takes its name from the decoded Header attribute. Without
            // a Header, it takes the next free default name from the project descriptor.
            if (subroutine != null)
            {
                if (node.Attributes["Header"] != null)
                {
                    newPouName = GetLocalizedStringFromCodePage(node.Attributes["Header"].Value);
                }
                else
                {
                    newPouName = JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.SubroutineHelper.GetNextFreePouDefaultName(projectDescriptor, null);
                }

                // Regain the Subroutine name
                if (pousNames.Contains(newPouName))
                {
                    // When the name is already taken, the first i from 1 upward whose formatted
                    // name is free is used. If the name and its i = 1 form are both taken, i = 2
                    // is chosen.
                    int i = 1;
                    for (; pousNames.Contains(string.Format(newPouName + DefaultPouNameTemplate, i)); ++i)
                    {
                        // Guess the name of the Subroutine
                    }

                    newPouName = string.Format(newPouName + DefaultPouNameTemplate, i);
                }

                // pousNames is shared across calls and grows with every subroutine. Later
                // subroutines are therefore checked against names given earlier in the same
                // import.
                pousNames.Add(newPouName);
            }
            else if (newPou != null && !isUserFunction)
            {
                if (node.Attributes["Header"] != null)
                {
                    newPouName = GetLocalizedStringFromCodePage(node.Attributes["Header"].Value);
                }
                else
                {
                    // Outside an upload, a POU without a Header gets an empty name. During an
                    // upload it gets the localized default POU name.
                    if (!_fromUpload)
                    {
                        // All POUs should have a name for its spelling
                        // In fact it must be already present in software configuration
                        // so we set an empty string.
                        newPouName = string.Empty;
                    }
                    else
                    {
                        newPouName = JaldeMex.Automation.SoMachineBasic.Business.Resources.LocalizationResources.DefaultPouName;
                    }
                }
            }

            if (newPou != null && !isUserFunction)
            {
                newPou.Name = newPouName;
                // The section number comes from the node's position, not from SectionNum. For
                // example, pouIndex 0 gives SectionNumber 1, whatever the attribute said.
                newPou.SectionNumber = pouIndex + 1;
                if (node.Attributes["Comment"] != null)
                {
                    // The comment is decoded the same way as the Header and is set only when the
                    // attribute exists, so an absent attribute leaves any earlier comment in
                    // place.
                    newPou.Comment = GetLocalizedStringFromCodePage(node.Attributes["Comment"].Value);
                }
            }

            // ParseSection receives the same one-based index stored above, plus the plcObjects
            // argument, which defaults to null when the caller gives none.
            ParseSection(projectDescriptor, newPou, multiOperandInstructionsUpload, instructionValidatorManager, node, pouIndex + 1, plcObjects);
        }
        #endregion Methods
    }
}
