/*
 * Finds text in a PLC program and in function block configuration, and returns
 * SearchResultViewModel entries that locate each hit; it can also preview replacements on those
 * hits. SearchInRungs walks every rung of the given POUs, or of the workspace POUs, and matches
 * the rung name. It then hands the rung to LadderSearch and IlSearch, and only one of them returns
 * anything for a given rung, depending on whether the rung is shown as Ladder. Those helpers first
 * match the rendered element text directly. When IncludeRanges is requested, they fall back to
 * ExistsInRanges, which checks whether a searched address lies inside a ranged operand.
 * SearchAndReplace builds on SearchInRungs, while SearchInFunctionBlockConfiguration scans project
 * configuration objects on its own. All matching and replacing goes through one shared
 * SearchReplaceManager.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using Controllers.ModuleProgramWorkspace.IL;
    using Controllers.ModuleProgramWorkspace.Ladder;
    using Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using Controllers.ModuleProgramWorkspace.Mapping;
    using Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using Helpers;
    using Helpers.SearchReplace;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using IoScannerHelper = JaldeMex.Automation.SoMachineBasic.Entities.Helpers.IoScannerHelper;
    using LadderEntity = JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderEntity;

    /// <summary>
    /// The Search and Replace business tools.
    /// </summary>
    public static class BusinessSearchAndReplaceTools
    {
        #region Fields
        /// <summary>
        /// Search and replace manager to be used in order to search text.
        /// </summary>
        public static readonly SearchReplaceManager SearchAndReplaceManager;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes static members of the <see cref="BusinessSearchAndReplaceTools"/> class.
        /// </summary>
        static BusinessSearchAndReplaceTools()
        {
            // Created once, when the class is first used, and then used by every method here, so
            // any state the manager keeps is shared by all searches and replacements.
            SearchAndReplaceManager = new SearchReplaceManager();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Searches and replace the specified search text by the replace text.
        /// </summary>
        /// <param name="search">The search text.</param>
        /// <param name="replace">The replace text.</param>
        /// <param name="pousToSeach">The list of POUs where we have to search in.</param>
        public static void SearchAndReplace(string search, string replace, IEnumerable<IlLadderController> pousToSeach = null)
        {
            // Searches program text only, including range operands, with descriptors rather than
            // symbols (showSymbols false); comments are not part of this search.
            IEnumerable<SearchResultViewModel> results = SearchInRungs(SearchOptions.Program | SearchOptions.IncludeRanges, search, false, pousToSeach);
            foreach (SearchResultViewModel result in results)
            {
                // For program hits, exclamation marks are stripped from the code before replacing,
                // matching how IlSearch strips them before it compares.
                string dc = result.About == SearchOptions.Program ? result.Code.Replace("!", string.Empty) : result.Code; //// Remove any exclamation mark
                // Program hits get the replacement upper-cased with the current culture; other
                // hits keep the replacement text exactly as given.
                string rp = result.About == SearchOptions.Program ? replace.ToUpper(CultureInfo.CurrentCulture) : replace;
                // The replaced text is stored only in each result's DisplayedCode; this loop does
                // not write anything back to the rungs themselves.
                result.DisplayedCode = SearchAndReplaceManager.Replace(dc, search, rp);
            }
        }

        /// <summary>
        /// Searches in rungs (Ladder and IL).
        /// </summary>
        /// <param name="searchIn">The search in.</param>
        /// <param name="search">The search.</param>
        /// <param name="showSymbols">Show symbols or descriptors.</param>
        /// <param name="pousToSeach">The list of POUs where we have to search in.</param>
        /// <returns>
        /// The list of results.
        /// </returns>
        public static IEnumerable<SearchResultViewModel> SearchInRungs(SearchOptions searchIn, string search, bool showSymbols, IEnumerable<IlLadderController> pousToSeach = null)
        {
            var results = new List<SearchResultViewModel>();
            // The workspace controller is resolved through the service locator on every call, and
            // it is used only when no POU list is supplied.
            var ctrl = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            // A null list means every POU in the workspace is searched; an empty list yields no
            // results.
            IEnumerable<IlLadderController> pous = pousToSeach ?? ctrl.IlLadderControllers;

            foreach (IlLadderController iLc in pous)
            {
                foreach (RungController rung in iLc.Rungs)
                {
                    // A rung-name match is reported with index -1, which marks a rung-level hit
                    // rather than an element hit.
                    if (((searchIn & SearchOptions.Program) == SearchOptions.Program) && SearchAndReplaceManager.Contains(rung.RungViewModel.Name, search))
                    {
                        results.Add(new SearchResultViewModel(rung, -1, SearchOptions.Program));
                    }

                    // LadderSearch returns nothing unless the rung is in Ladder mode, and IlSearch
                    // returns nothing when it is. Each rung is therefore searched in exactly one
                    // representation, and its general comment is never reported twice.
                    results.AddRange(LadderSearch(rung, searchIn, search, showSymbols));
                    results.AddRange(IlSearch(rung, searchIn, search, showSymbols));
                }
            }

            return results;
        }

        /// <summary>
        /// Searches in function block configuration.
        /// </summary>
        /// <param name="search">The search.</param>
        /// <param name="currentProject">The current project.</param>
        /// <returns>
        /// List of found results.
        /// </returns>
        public static IEnumerable<SearchResultViewModel> SearchInFunctionBlockConfiguration(string search, ProjectDescriptor currentProject)
        {
            // Results are appended in a fixed section order: schedule blocks, drums, PIDs, IO
            // scanner, data logging blocks, then function blocks.
            IProgramWorkspaceController programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();
            var results = new List<SearchResultViewModel>();

            ////schedule blocks
            foreach
                (
                    ScheduleBlock sb in
                        currentProject.SoftwareConfiguration.ScheduleBlocks.Where(sch => !sch.IsConfigurationByDefault())
                )
            {
                // Only schedule blocks that differ from their default configuration are checked,
                // and only their OutputBit is compared.
                if (SearchAndReplaceManager.Contains(sb.OutputBit, search))
                {
                    string propertyName = programWorkspaceController.AttachedView.GetPropertyLocalizableName(ProgramTreeItemType.ScheduleBlock, null);
                    // The description reads as the search text followed by the localized property
                    // name, for example "search Output".
                    results.Add(new SearchResultViewModel(ProgramTreeItemType.ScheduleBlock, sb.Address, string.Format(CultureInfo.InvariantCulture, "{0} {1}", search, propertyName)));
                }
            }

            ////drums
            foreach (Drum drum in currentProject.SoftwareConfiguration.Drums.Where(d => !d.IsConfigurationByDefault()))
            {
                foreach (BitForDrum bitFD in drum.Bits)
                {
                    // Each drum bit is tested on its own, so a drum with three matching bits adds
                    // three results that share the same drum address.
                    if (SearchAndReplaceManager.Contains(bitFD.Outputs, search))
                    {
                        // The bit index, formatted with the invariant culture, is the key used to
                        // look up the localized property name.
                        string propertyName = programWorkspaceController.AttachedView.GetPropertyLocalizableName(ProgramTreeItemType.Drum, bitFD.Index.ToString(CultureInfo.InvariantCulture));
                        results.Add(new SearchResultViewModel(ProgramTreeItemType.Drum, drum.Address, string.Format(CultureInfo.InvariantCulture, "{0} {1}", search, propertyName)));
                    }
                }
            }

            ////PIDs
            foreach (Pid pid in currentProject.SoftwareConfiguration.Pids.Where(p => !p.IsConfigurationByDefault()))
            {
                // Reflection picks every public instance property of type string on the PID
                // object, so string properties added later are searched without any change here.
                IEnumerable<PropertyInfo> prop = pid.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.PropertyType == typeof(string));
                foreach (PropertyInfo propInfo in prop)
                {
                    object vari = propInfo.GetValue(pid, null);
                    // Null property values are skipped before the call to ToString; each matching
                    // property adds its own result.
                    if (vari != null && SearchAndReplaceManager.Contains(vari.ToString(), search))
                    {
                        // The property's own reflected name is the key used to look up the
                        // localized label.
                        string propertyName = programWorkspaceController.AttachedView.GetPropertyLocalizableName(ProgramTreeItemType.PID, propInfo.Name);
                        results.Add(new SearchResultViewModel(ProgramTreeItemType.PID, pid.Address, string.Format(CultureInfo.InvariantCulture, "{0} {1}", search, propertyName)));
                    }
                }
            }

            ////Io scanner
            int nb;
            // A null return means the project has no IO scanner, and the whole section is skipped.
            IoScannerEntityBase ioScannerEntityBase = IoScannerHelper.GetIoScannerEntity(currentProject, out nb, false);
            if (ioScannerEntityBase != null)
            {
                // The foreach casts each device to SerialLineIoScannerDeviceEntity, so a device of
                // any other type throws InvalidCastException.
                foreach (SerialLineIoScannerDeviceEntity device in ioScannerEntityBase.Devices)
                {
                    // A device can produce one result for its reset variable and, in addition, one
                    // result for each channel whose memory bit matches.
                    if (SearchAndReplaceManager.Contains(device.ResetVariable, search))
                    {
                        string propertyName = programWorkspaceController.AttachedView.GetPropertyLocalizableName(ProgramTreeItemType.IoScannerDevices, "ResetVariable");
                        // The description includes the device name, so hits on several devices can
                        // be told apart.
                        results.Add(new SearchResultViewModel(ProgramTreeItemType.IoScannerDevices, device.Address, string.Format(CultureInfo.InvariantCulture, "{0} {1} - {2}", search, device.Name, propertyName)));
                    }

                    ObservableCollection<SerialLineIoScannerChannelEntity> channels = device.Channels;

                    foreach (SerialLineIoScannerChannelEntity channel in channels.Where(c => SearchAndReplaceManager.Contains(c.MemoryBit, search)))
                    {
                        string propertyName = programWorkspaceController.AttachedView.GetPropertyLocalizableName(ProgramTreeItemType.IoScannerDevices, "MemoryBit");
                        // Channel hits add the channel name between the device name and the
                        // property label.
                        results.Add(new SearchResultViewModel(ProgramTreeItemType.IoScannerDevices, device.Address, string.Format(CultureInfo.InvariantCulture, "{0} {1} - {2} - {3}", search, device.Name, channel.Name, propertyName)));
                    }
                }
            }

            ////data logging blocks
            foreach (DataLoggingBlock block in currentProject.SoftwareConfiguration.FunctionBlocks.OfType<DataLoggingBlock>())
            {
                // Records with a null or empty Value are filtered out before the match.
                foreach (DataLoggingRecord record in block.Records.Where(r => !string.IsNullOrEmpty(r.Value)))
                {
                    if (SearchAndReplaceManager.Contains(record.Value, search))
                    {
                        // Unlike the other sections, the description here is only the search text,
                        // with no property label.
                        results.Add(new SearchResultViewModel(ProgramTreeItemType.DataLoggingBlock, block.Address, search));
                    }
                }
            }

            ////Function blocks
            {
                // Only function blocks that declare the memory objects they consume are
                // considered; their matches are found through those memory object addresses.
                var functionBlocks = currentProject.SoftwareConfiguration.FunctionBlocks.Where(item => item is IMemoryObjectsConsumer).Cast<IMemoryObjectsConsumer>();
                foreach (var functionBlock in functionBlocks)
                {
                    // The object must also be an IFunctionBlock, because its ProgramElementType
                    // decides which tree item the result points to.
                    var fb = functionBlock as IFunctionBlock;
                    foreach (var consumedObject in functionBlock.UsedMemoryObjects)
                    {
                        if (SearchAndReplaceManager.Contains(consumedObject.MemoryObject.Address, search))
                        {
                            ProgramTreeItemType treeItemType;
                            // Hits are dropped without a result when the block is not an
                            // IFunctionBlock or when its element type has no matching tree item
                            // type.
                            if (fb != null && ProgramTreeItemTypeHelper.TryGetTreeItemType(fb.ProgramElementType, out treeItemType))
                            {
                                // The cast to BasePlcObject supplies the address and throws if the
                                // block does not derive from it.
                                var searchresult = new SearchResultViewModel(treeItemType, ((BasePlcObject)fb).Address, string.Format(CultureInfo.InvariantCulture, "{0} {1}", search, consumedObject.UsageDetails));
                                results.Add(searchresult);
                            }
                        }
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// Ladder search.
        /// </summary>
        /// <param name="rungc">The RungController.</param>
        /// <param name="searchIn">The search in.</param>
        /// <param name="search">The search.</param>
        /// <param name="showSymbol">if set to <c>true</c> [show symbol].</param>
        /// <returns>
        /// List of search results.
        /// </returns>
        private static IEnumerable<SearchResultViewModel> LadderSearch(RungController rungc, SearchOptions searchIn, string search, bool showSymbol)
        {
            var searchResults = new ObservableCollection<SearchResultViewModel>();
            // A null rung, or a rung shown as IL, yields an empty collection; IlSearch covers the
            // IL case.
            if ((rungc == null) || !rungc.IsLadderSelected)
            {
                return searchResults;
            }

            ObservableCollection<LadderElementViewModel> ladderElements = rungc.LadderElements;
            string generalComment = rungc.GeneralComment;

            ////searching in general commentary
            if ((searchIn & SearchOptions.Comments) == SearchOptions.Comments && SearchAndReplaceManager.Contains(generalComment, search))
            {
                // The general comment is reported at rung level, with index -1 and About set to
                // Comments.
                searchResults.Add(new SearchResultViewModel(rungc, -1, SearchOptions.Comments));
            }

            ////searching in ladder elements
            foreach (LadderElementViewModel ladderElement in ladderElements)
            {
                // Null elements and elements without an entity are skipped, because the comment
                // check below reads the entity.
                if (ladderElement == null)
                {
                    continue;
                }

                LadderEntity lec = ladderElement.Entity;
                if (lec == null)
                {
                    continue;
                }

                if ((searchIn & SearchOptions.Program) == SearchOptions.Program)
                {
                    // The element is rendered as symbols or descriptors, as showSymbol selects,
                    // and trimmed, so the match runs on what the user sees.
                    string dc = ladderElement.AsString(showSymbol).Trim();
                    if (SearchAndReplaceManager.Contains(dc, search))
                    {
                        // The index comes from IndexOf on the element collection. If the same
                        // element instance appears more than once, every occurrence reports the
                        // first position.
                        searchResults.Add(new SearchResultViewModel(rungc, rungc.LadderElements.IndexOf(ladderElement), SearchOptions.Program));
                    }
                    else if (((searchIn & SearchOptions.IncludeRanges) == SearchOptions.IncludeRanges) && ExistsInRanges(dc, search))
                    {
                        // The range check runs only when the direct match fails, so an element
                        // adds at most one Program result. It can still add a second result below
                        // for its comment.
                        searchResults.Add(new SearchResultViewModel(rungc, rungc.LadderElements.IndexOf(ladderElement), SearchOptions.Program));
                    }
                }

                // Element comments are read from the entity, not from the view model.
                if ((searchIn & SearchOptions.Comments) == SearchOptions.Comments && SearchAndReplaceManager.Contains(lec.Comment, search))
                {
                    searchResults.Add(new SearchResultViewModel(rungc, rungc.LadderElements.IndexOf(ladderElement), SearchOptions.Comments));
                }
            }

            ////searching within the label
            if (SearchAndReplaceManager.Contains(rungc.Label, search))
            {
                // The label is checked whatever flags searchIn carries. Its hit is a rung-level
                // Program result, so with a matching name the same rung can carry two -1 entries.
                searchResults.Add(new SearchResultViewModel(rungc, -1, SearchOptions.Program));
            }

            return searchResults;
        }

        /// <summary>
        /// IL search.
        /// </summary>
        /// <param name="rungc">The RungController.</param>
        /// <param name="searchIn">The search in.</param>
        /// <param name="search">The search.</param>
        /// <param name="showSymbol">if set to <c>true</c> [show symbol].</param>
        /// <returns>
        /// List of search results.
        /// </returns>
        private static IEnumerable<SearchResultViewModel> IlSearch(RungController rungc, SearchOptions searchIn, string search, bool showSymbol)
        {
            var searchResults = new ObservableCollection<SearchResultViewModel>();
            // A null rung, or a rung shown as Ladder, yields an empty collection; LadderSearch
            // covers the Ladder case.
            if ((rungc == null) || rungc.IsLadderSelected)
            {
                return searchResults;
            }

            ObservableCollection<InstructionLineViewModel> IlElements = rungc.InstructionLines;
            string generalComment = rungc.GeneralComment;
            // The index counts only non-null lines, because null lines skip the increment. When
            // nulls are present it can therefore differ from the line's position in the
            // collection.
            int indexIl = 0;

            ////searching in general commentary
            if ((searchIn & SearchOptions.Comments) == SearchOptions.Comments && SearchAndReplaceManager.Contains(generalComment, search))
            {
                searchResults.Add(new SearchResultViewModel(rungc, -1, SearchOptions.Comments));
            }

            ////searching in Il elements
            foreach (InstructionLineViewModel ilElement in IlElements)
            {
                if (ilElement == null)
                {
                    continue;
                }

                if ((searchIn & SearchOptions.Program) == SearchOptions.Program)
                {
                    // A null instruction becomes an empty string, and exclamation marks are
                    // removed before the text is converted and compared.
                    string instText = ilElement.InstText != null ? ilElement.InstText.Replace("!", string.Empty) : string.Empty;
                    // The text is converted to symbols or descriptors so that hits match the view
                    // the user has selected.
                    string dc = showSymbol ? IlHelper.ConvertToSymbols(instText, false) : IlHelper.ConvertToDescriptors(instText, false);
                    if (SearchAndReplaceManager.Contains(dc, search))
                    {
                        // As in LadderSearch, a direct match takes precedence and the range check
                        // is only the fallback.
                        searchResults.Add(new SearchResultViewModel(rungc, indexIl, SearchOptions.Program));
                    }
                    else if (((searchIn & SearchOptions.IncludeRanges) == SearchOptions.IncludeRanges) && ExistsInRanges(dc, search))
                    {
                        searchResults.Add(new SearchResultViewModel(rungc, indexIl, SearchOptions.Program));
                    }
                }

                if ((searchIn & SearchOptions.Comments) == SearchOptions.Comments && SearchAndReplaceManager.Contains(ilElement.Comment, search))
                {
                    searchResults.Add(new SearchResultViewModel(rungc, indexIl, SearchOptions.Comments));
                }

                // The increment comes last in the loop, so every result for a line shares the same
                // index.
                indexIl++;
            }

            return searchResults;
        }

        /// <summary>
        /// Indicates if search is contained in one range contained in the line.
        /// </summary>
        /// <param name="line">String contains one code line.</param>
        /// <param name="search">The search.</param>
        /// <returns>
        /// Indicate if exist or not.
        /// </returns>
        private static bool ExistsInRanges(string line, string search)
        {
            // The list holds the range patterns for every supported operand family; a piece is
            // compared with the search only if at least one pattern matches it.
            IList<Regex> rgxList = new List<Regex>();

            ////regx list
            rgxList.Add(AddressParser.ConstantDoubleWordRange);
            rgxList.Add(AddressParser.ConstantFloatWordRange);
            rgxList.Add(AddressParser.ConstantWordRange);
            rgxList.Add(AddressParser.GraphcetRange);
            rgxList.Add(AddressParser.MemoryBitRange);
            rgxList.Add(AddressParser.MemoryWordRange);
            rgxList.Add(AddressParser.MemoryDoubleWordRange);
            rgxList.Add(AddressParser.MemoryFloatWordRange);
            rgxList.Add(AddressParser.SystemBitRange);
            rgxList.Add(AddressParser.SystemWordRange);
            rgxList.Add(AddressParser.DiscretInputRange);
            rgxList.Add(AddressParser.DiscretOutputRange);
            rgxList.Add(AddressParser.AnalogIoRange);
            rgxList.Add(AddressParser.AnalogIoStatusRange);
            rgxList.Add(AddressParser.DigitalInputIoScannerRange);
            rgxList.Add(AddressParser.DigitalOutpuIoScannerRange);
            rgxList.Add(AddressParser.RegisterInputIoScannerRange);
            rgxList.Add(AddressParser.RegisterOutputIoScannerRange);

            ////split line
            List<string> pieces = line.Split(new[] { " ", "[", "]", "(", ")", ",", ":=", "=", "<", ">" }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // The line is split on spaces, brackets, parentheses, commas and comparison or
            // assignment signs before this loop. ":=" is listed before "=" so that an assignment
            // is removed as a whole. An empty line gives no pieces and ends with false.
            foreach (string piece in pieces)
            {
                ////check piece format
                foreach (Regex reg in rgxList)
                {
                    // When more than one pattern matches the same piece, the checks below run
                    // again with the same outcome, because they do not depend on which pattern
                    // matched.
                    if (reg.IsMatch(piece))
                    {
                        string pieceOm = AddressParser.ItsOperandMask(piece); ////piece operand

                        // The search must have the same operand mask as the piece; a different
                        // operand family can never be inside the range.
                        string searchOm = AddressParser.ItsOperandMask(search);          ////search operand

                        if (pieceOm.Equals(searchOm))
                        {
                            int[] pieceIndex;
                            // IO ranges carry three indexes: a first index that must equal the
                            // search's first index, a start, and a count. Example: piece indexes
                            // 0, 3, 4 cover 3 to 6, so search indexes 0, 5 match and 0, 7 does
                            // not.
                            if (AddressParser.IsTheAddressAnIo(pieceOm))
                            {
                                if (AddressParser.ExtractIndexesFromVariable(piece, new[] { 0, 1, 2 }, out pieceIndex))
                                {
                                    int[] searchIndex;
                                    // If this IO check fails, execution falls through to the IO
                                    // scanner and generic checks below rather than returning
                                    // false.
                                    if (AddressParser.ExtractIndexesFromVariable(search, new[] { 0, 1 }, out searchIndex)
                                    && searchIndex[0] == pieceIndex[0] && searchIndex[1] >= pieceIndex[1]
                                    && searchIndex[1] <= (pieceIndex[1] + pieceIndex[2] - 1))
                                    {
                                        return true;
                                    }
                                }
                            }

                            // IO scanner ranges carry four indexes: the first two must equal the
                            // search's first two, the third is the start and the fourth is the
                            // count. Example: 1, 2, 8, 4 covers 8 to 11 on 1, 2.
                            if (AddressParser.IsTheAddressIoScanner(pieceOm) && AddressParser.ExtractIndexesFromVariable(piece, new[] { 0, 1, 2, 3 }, out pieceIndex))
                            {
                                int[] searchIndex;
                                if (AddressParser.ExtractIndexesFromVariable(search, new[] { 0, 1, 2 }, out searchIndex)
                                && searchIndex[0] == pieceIndex[0] && searchIndex[1] == pieceIndex[1] && searchIndex[2] >= pieceIndex[2]
                                && searchIndex[2] <= (pieceIndex[2] + pieceIndex[3] - 1))
                                {
                                    return true;
                                }
                            }

                            // The generic form is a start index and a count, and the search must
                            // resolve to a single index.
                            if (AddressParser.ExtractIndexesFromVariable(piece, new[] { 0, 1 }, out pieceIndex))
                            {
                                int index;
                                // Double addresses advance by two. Example: start 10 with count 3
                                // ends at 14 for doubles and at 12 otherwise. Only the bounds are
                                // compared, so 11 is also accepted for doubles.
                                if ((AddressParser.ExtractIndexFromVariable(search, out index))
                                && (index >= pieceIndex[0])
                                && (AddressParser.IsTheAddressDouble(pieceOm)
                                    ? index <= pieceIndex[0] + (2 * (pieceIndex[1] - 1))
                                    : index <= pieceIndex[0] + pieceIndex[1] - 1))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no piece of the line has a range that contains the searched address.
            return false;
        }
        #endregion
    }
}
