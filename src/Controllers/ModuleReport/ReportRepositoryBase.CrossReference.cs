/*
 * Builds the symbol list and the cross-reference table for a project report. Symbols come from the
 * PLC objects that carry a symbol, filtered by the sub-report's used-only option. Cross-references
 * are gathered by walking every IL/Ladder POU rung by rung and handing each instruction line to
 * AnalyzeInstructionLine. The same HashSet is then passed through the function block search and a
 * chain of further searches. AddCrossReferenceData keeps only %-addresses and expands bit and
 * range notations into one row per address. Both lists are sorted naturally by address before they
 * are returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Report;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport 
{
    public partial class ReportRepositoryBase : IReportRepository
    {
        #region Public Methods

        /// <summary>
        /// Gets the symbols regarding predefined sub report configuration options.
        /// </summary>
        /// <returns>Collection of ISubReportSymbolData</returns>
        public IEnumerable<ReportSymbolData> GetSymbolsData(Guid subReportGuid)
        {
            SubReportConfiguration subReportConfiguration = GetSubreportConfiguration(subReportGuid);

            // A missing configuration (unknown Guid) falls back to the used-only listing, so an
            // unmatched sub report never prints unused symbols.
            bool used = subReportConfiguration == null || subReportConfiguration.PrintOnlyUsedData;
            // Rows go into a HashSet, so rows equal under ReportSymbolData's equality are kept
            // once.
            HashSet<ReportSymbolData> printObjects = new HashSet<ReportSymbolData>();
            if (used)
            {
                foreach (var basePlcObject in GetUsedSymbols())
                {
                    printObjects.Add(new ReportSymbolData(basePlcObject.Used, basePlcObject.Address, basePlcObject.Symbol, basePlcObject.Comment));
                }
            }
            else
            {
                // Matches addresses starting with %S or %SW followed by a digit, e.g. "%S6" or
                // "%SW0". Those system entries are listed in the full listing only when they are
                // used, while "%M0" is listed either way.
                Regex regex = new Regex(@"^%SW?[0-9]");
                foreach (var basePlcObject in GetAllSymbols())
                {
                    if (!regex.IsMatch(basePlcObject.Address) || basePlcObject.Used)
                    {
                        printObjects.Add(new ReportSymbolData(basePlcObject.Used, basePlcObject.Address, basePlcObject.Symbol, basePlcObject.Comment));
                    }
                }
            }

            using (var comparer = new DevExpress.Utils.NaturalStringComparer())
            {
                // ToList materializes the sorted rows before the using block disposes the
                // comparer; returning the lazy OrderBy query would sort with a disposed comparer.
                // The natural ordering puts "%M2" before "%M10".
                var resultsList = printObjects.OrderBy(c => c.Address, comparer).ThenBy(c => c.Symbol, comparer).ToList();
                printObjects.Clear();

                return resultsList;
            }
        }

        /// <summary>
        /// Gets the subreport configuration.
        /// </summary>
        /// <param name="subReportGuid">The subreport unique identifier.</param>
        public SubReportConfiguration GetSubreportConfiguration(Guid subReportGuid)
        {
            // Returns null when no configuration has this Id; GetSymbolsData relies on that to
            // fall back to used-only output.
            return CurrentProject.ReportConfiguration.SubReportConfigurations.FirstOrDefault(r => r.Id == subReportGuid);
        }

        private static IEnumerable<BasePlcObject> GetUsedSymbols()
        {
            return CurrentContext.PlcObjects.GetObjectsWithSymbols().Where(elt => elt.Used);
        }

        private static IEnumerable<BasePlcObject> GetAllSymbols()
        {
            return CurrentContext.PlcObjects.GetObjectsWithSymbols();
        }

        /// <summary>
        /// Gets the cross reference data.
        /// </summary>
        /// <returns>Used addresses infos</returns>
        public IEnumerable<ReportCrossReferenceData> GetCrossReferenceData()
        {
            // A single set collects the rows from every POU and every later search. Rows equal
            // under the type's equality collapse into one.
            HashSet<ReportCrossReferenceData> results = new HashSet<ReportCrossReferenceData>();

            foreach (IlLadderPou pou in SoMachineBasicContext.Instance.CurrentProject.SoftwareConfiguration.GetAllIlLadderPous())
            {
                foreach (RungEntity rung in pou.RungEntities)
                {
                    // The index restarts at 0 for each rung and counts elements or instruction
                    // lines within it. It is passed by ref to AnalyzeInstructionLine, which may
                    // advance it as well.
                    int index = 0;

                    if (rung.IsLadderSelected)
                    {
                        // Labels containing "POST" are never reported as cross-references.
                        if (!string.IsNullOrEmpty(rung.Label) && !rung.Label.Contains("POST"))
                        {
                            // Turns a rung label marker into an %X address, e.g. "-*- 5" becomes
                            // "%X5". Only results that then start with "%" become a row, with the
                            // raw label kept as the code.
                            string label = rung.Label.Replace("=*= ", "%X").Replace("-*- ", "%X");
                            if (label.StartsWith("%"))
                            {
                                var row = new ReportCrossReferenceData() { Address = label, Code = rung.Label, Object = PouRungNameHelper.PouDisplayedName(pou, PouType.Function), Rung = PouRungNameHelper.RungDisplayedName(rung, PouType.Function), Index = index };
                                results.Add(row);
                            }
                        }

                        foreach (LadderEntity element in rung.LadderElements)
                        {
                            if (element != null)
                            {
                                // One expression is chosen per element in priority order:
                                // descriptor, then comparison, then operation. An element with
                                // none of them passes an empty line.
                                string instructionLine = string.Empty;
                                if (!string.IsNullOrEmpty(element.Descriptor))
                                {
                                    instructionLine = element.Descriptor;
                                }
                                else if (!string.IsNullOrEmpty(element.ComparisonExpression))
                                {
                                    instructionLine = element.ComparisonExpression;
                                }
                                else if(!string.IsNullOrEmpty(element.OperationExpression))
                                {
                                    instructionLine = element.OperationExpression;
                                }

                                AnalyzeInstructionLine(instructionLine,
                                                       GetLadderElementSymbol(element.ElementType),
                                                       PouRungNameHelper.PouDisplayedName(pou, PouType.Function),
                                                       PouRungNameHelper.RungDisplayedName(rung, PouType.Function),
                                                       results, ref index, PrintOnlyCodePrefix(element.ElementType));
                            }

                            // Incremented for null elements too, so the index tracks the element's
                            // position in LadderElements.
                            index++;
                        }
                    }
                    else
                    {
                        foreach (InstructionLineEntity instruction in rung.InstructionLines)
                        {
                            // In IL mode the code prefix is the line index padded to four digits
                            // plus a bar, e.g. index 7 gives "0007|".
                            AnalyzeInstructionLine(instruction.InstructionLine, string.Format("{0}|", index.ToString("D4")),
                                                   PouRungNameHelper.PouDisplayedName(pou, PouType.Function),
                                                   PouRungNameHelper.RungDisplayedName(rung, PouType.Function),
                                                   results, ref index);

                            index++;
                        }
                    }
                }
            }

            // These searches run after all POUs so that function block and configuration addresses
            // are merged into the same set before sorting.
            InFunctionBlockSearch(results);

            InHscSearch(results);

            InPulseSearch(results);

            InFastCounterSearch(results);

            InDisplaySearch(results);

            using (var comparer = new DevExpress.Utils.NaturalStringComparer())
            {
                // Sorted naturally by address, then by object, then by rung. ToList runs before
                // the comparer is disposed.
                return results.OrderBy(c => c.Address, comparer).ThenBy(c => c.Object, comparer).ThenBy(c => c.Rung, comparer).ToList();
            }
        }

        /// <summary>
        /// True for element kinds whose row should show only the ladder symbol (contacts, coils,
        /// jumps, XOR variants). FCNComparison and FCNOperation return false, so their rows show
        /// the symbol followed by the expression.
        /// </summary>
        private bool PrintOnlyCodePrefix(ProgramElementTypes elementType)
        {
            switch (elementType)
            {
                case ProgramElementTypes.NormallyOpenContact:
                case ProgramElementTypes.NormallyClosedContact:
                case ProgramElementTypes.RisingEdgeDetection:
                case ProgramElementTypes.FallingEdgeDetection:
                case ProgramElementTypes.Coil:
                case ProgramElementTypes.CoilNegated:
                case ProgramElementTypes.CoilSet:
                case ProgramElementTypes.CoilReset:
                case ProgramElementTypes.Jump:
                case ProgramElementTypes.ConditionalJump:
                case ProgramElementTypes.XOR:
                case ProgramElementTypes.XORR:
                case ProgramElementTypes.XORF:
                case ProgramElementTypes.XORN:
                case ProgramElementTypes.NormallyOpenContactV:
                case ProgramElementTypes.NormallyClosedContactV:
                case ProgramElementTypes.RisingEdgeDetectionV:
                case ProgramElementTypes.FallingEdgeDetectionV:
                case ProgramElementTypes.NormallyOpenContactZ:
                case ProgramElementTypes.NormallyClosedContactZ:
                case ProgramElementTypes.RisingEdgeDetectionZ:
                case ProgramElementTypes.FallingEdgeDetectionZ:
                case ProgramElementTypes.CoilOperation:
                case ProgramElementTypes.CoilOperationD:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps an element kind to the textual ladder symbol used as the code prefix. Contact
        /// variants V and Z share the plain contact's symbol. Unknown kinds get an empty prefix, so
        /// AddCrossReferenceData then shows the code alone.
        /// </summary>
        private string GetLadderElementSymbol(ProgramElementTypes elementType)
        {
            switch (elementType)
            {
                // Coils
                case ProgramElementTypes.Coil:
                    return "--( )--";
                case ProgramElementTypes.CoilNegated:
                    return "--(/)--";
                case ProgramElementTypes.CoilSet:
                    return "--(S)--";
                case ProgramElementTypes.CoilReset:
                    return "--(R)--";
                case ProgramElementTypes.CoilOperation:
                    return "--(#)--";
                case ProgramElementTypes.CoilOperationD:
                    return "--(#D)--";

                // Contacts
                case ProgramElementTypes.NormallyOpenContact:
                case ProgramElementTypes.NormallyOpenContactV:
                case ProgramElementTypes.NormallyOpenContactZ:
                    return "--| |--";
                case ProgramElementTypes.NormallyClosedContact:
                case ProgramElementTypes.NormallyClosedContactV:
                case ProgramElementTypes.NormallyClosedContactZ:
                    return "--|/|--";
                case ProgramElementTypes.RisingEdgeDetection:
                case ProgramElementTypes.RisingEdgeDetectionV:
                case ProgramElementTypes.RisingEdgeDetectionZ:
                    return "--|P|--";
                case ProgramElementTypes.FallingEdgeDetection:
                case ProgramElementTypes.FallingEdgeDetectionV:
                case ProgramElementTypes.FallingEdgeDetectionZ:
                    return "--|N|--";
                case ProgramElementTypes.FCNComparison:
                    return "--[<]--";
                case ProgramElementTypes.FCNOperation:
                    return "--[...]--";

                // Jump
                case ProgramElementTypes.Jump:
                    return "-->>";
                case ProgramElementTypes.ConditionalJump:
                    return "N-->>";

                // XOR
                case ProgramElementTypes.XOR:
                    return "--|XOR|--";
                case ProgramElementTypes.XORR:
                    return "--|XORR|--";
                case ProgramElementTypes.XORF:
                    return "--|XORF|--";
                case ProgramElementTypes.XORN:
                    return "--|XORN|--";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Only addresses starting with "%" produce rows; null, empty or symbolic values are
        /// silently ignored. This lets callers pass any property value unchecked. The rung and
        /// index default to "" and 0 for rows that do not come from a rung.
        /// </summary>
        private void AddCrossReferenceData(HashSet<ReportCrossReferenceData> crossReferenceDatas, string address, string code, string currentObject, string rung = "", int index = 0, bool printOnlyCodePrefix = false, string codePrefix = "")
        {
            if (!string.IsNullOrEmpty(address) && address.StartsWith("%"))
            {
                bool mIsBit = _bitExtraction.IsMatch(address);

                // Picks the displayed code. It is the prefix alone when only the prefix is wanted
                // and the address is not a bit extraction, the code alone when there is no prefix,
                // and otherwise "prefix code".
                string displayedCode = printOnlyCodePrefix && !mIsBit ? codePrefix
                    : string.IsNullOrEmpty(codePrefix) ? code : string.Format("{0} {1}", codePrefix, code);

                if (mIsBit)
                {
                    // Bit extraction rows always show prefix and code together, overriding the
                    // choice above.
                    displayedCode = string.Format("{0} {1}", codePrefix, code);
                    Match extractMatch = _bitExtraction.Match(address);

                    if (extractMatch.Groups.Count > 0)
                    {
                        // The row's address is the first capture group of _bitExtraction, not the
                        // raw address string.
                        crossReferenceDatas.Add(new ReportCrossReferenceData() { Address = extractMatch.Groups[1].Value, Code = displayedCode, Object = currentObject, Rung = rung, Index = index });
                    }
                }
                else
                {
                    if (_bitArray.IsMatch(address))
                    {
                        Match extractMatch = _bitArray.Match(address);

                        // The range form expands to one row per covered address, using groups 3 or
                        // 5 as the start and group 6 as the count.
                        if (extractMatch.Groups.Count == 7)
                        {
                            int start;
                            int count;

                            // DataType is bit
                            if (string.IsNullOrEmpty(extractMatch.Groups[5].Value))
                            {
                                // DataType is of type %wX etc (%word:range:X)
                                if (int.TryParse(extractMatch.Groups[3].Value, out start) && int.TryParse(extractMatch.Groups[6].Value, out count))
                                {
                                    // A zero or negative count, or a number that fails to parse,
                                    // adds no rows at all.
                                    if (count > 0)
                                    {
                                        for (int i = start; i <= start + count - 1; i++)
                                        {
                                            crossReferenceDatas.Add(new ReportCrossReferenceData() { Address = string.Format("%{0}{1}", extractMatch.Groups[2].Value, i), Code = displayedCode, Object = currentObject, Rung = rung, Index = index });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With group 5 present, the numbers are bit positions appended
                                // after a dot to group 1. Start 2 with count 2 yields "<group1>.2"
                                // and "<group1>.3".
                                if (int.TryParse(extractMatch.Groups[5].Value, out start) && int.TryParse(extractMatch.Groups[6].Value, out count))
                                {
                                    if (count > 0)
                                    {
                                        for (int i = start; i <= start + count - 1; i++)
                                        {
                                            crossReferenceDatas.Add(new ReportCrossReferenceData() { Address = string.Format("{0}.{1}", extractMatch.Groups[1].Value, i), Code = displayedCode, Object = currentObject, Rung = rung, Index = index });
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other %-address is added as given, one row.
                        crossReferenceDatas.Add(new ReportCrossReferenceData() { Address = address, Code = displayedCode, Object = currentObject, Rung = rung, Index = index });
                    }
                }
            }
        }

        private void InFunctionBlockSearch(HashSet<ReportCrossReferenceData> results)
        {
            // Schedule blocks
            if (CurrentProject.SoftwareConfiguration.ScheduleBlocks != null)
            {
                // Blocks still in their default configuration are skipped. For the rest, the
                // output bit is reported with the block's address as the object and no rung.
                foreach (var schedule in CurrentProject.SoftwareConfiguration.ScheduleBlocks.Where(sch => !sch.IsConfigurationByDefault()))
                {
                    AddCrossReferenceData(results, schedule.OutputBit, LocalizableResourcesHelper.ConvertPropertyNameToLocalizableRessources(ProgramTreeItemType.ScheduleBlock), schedule.Address);
                }
            }

            // Drumtimer
            if (CurrentProject.SoftwareConfiguration.Drums != null)
            {
                foreach (var drum in CurrentProject.SoftwareConfiguration.Drums.Where(d => !d.IsConfigurationByDefault()))
                {
                    // Only drum bits with a non-empty output are reported. The bit index is
                    // formatted with the invariant culture so the localized label does not depend
                    // on the current culture.
                    foreach (BitForDrum drumBit in drum.Bits.Where(b => !string.IsNullOrEmpty(b.Outputs)))
                    {
                        AddCrossReferenceData(results, drumBit.Outputs, LocalizableResourcesHelper.ConvertPropertyNameToLocalizableRessources(ProgramTreeItemType.Drum, drumBit.Index.ToString(CultureInfo.InvariantCulture)), drum.Address);
                    }
                }
            }

            // Pid
            if (CurrentProject.SoftwareConfiguration.Pids != null)
            {
                foreach (var pid in CurrentProject.SoftwareConfiguration.Pids.Where(p => !p.IsConfigurationByDefault()))
                {
                    // Reflection picks up every public instance string property of the PID.
                    // Non-address values are dropped later by AddCrossReferenceData's "%" check,
                    // so adding string properties to the PID type adds them to the report
                    // automatically.
                    var stringProperties = pid.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.PropertyType == typeof(string));
                    foreach (var stringPropertyInfo in stringProperties)
                    {
                        var value = stringPropertyInfo.GetValue(pid, null);
                        if (value != null)
                        {
                            AddCrossReferenceData(results, value.ToString(), LocalizableResourcesHelper.ConvertPropertyNameToLocalizableRessources(ProgramTreeItemType.PID, stringPropertyInfo.Name), pid.Address);
                        }
                    }
                }
            }
            //Other function block like Fifo, Lifo,...
            IEnumerable<IMemoryObjectsConsumer> items;
            if (CurrentProject.SoftwareConfiguration.FunctionBlocks != null)
            {
                // Only function blocks that describe the memory objects they consume are
                // considered here.
                items = CurrentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is IMemoryObjectsConsumer).Cast<IMemoryObjectsConsumer>();

                foreach (IMemoryObjectsConsumer item in items)
                {
                    IFunctionBlock block = item as IFunctionBlock;
                    BasePlcObject basePlcObject = item as BasePlcObject;
                    // A block is reported only if it is also a function block and a PLC object
                    // marked as used.
                    if (block != null && basePlcObject != null && basePlcObject.Used)
                    {
                        foreach (IConsumedMemoryObjectDescription memoryObject in item.UsedMemoryObjects)
                        {
                            ProgramTreeItemType treeItemType;
                            // Each memory object needs a %-address, and the block's element type
                            // must map to a program tree item type. Otherwise it is skipped.
                            if (memoryObject.MemoryObject != null
                                && !string.IsNullOrEmpty(memoryObject.MemoryObject.Address)
                                && memoryObject.MemoryObject.Address.StartsWith("%")
                                && ProgramTreeItemTypeHelper.TryGetTreeItemType(block.ProgramElementType, out treeItemType))
                            {
                                // The memory object's usage details serve as the code, and the
                                // block's own address is the object column.
                                AddCrossReferenceData(results, memoryObject.MemoryObject.Address, memoryObject.UsageDetails, basePlcObject.Address);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
