/*
 * Lists where the operands of the current ladder or IL selection are used in the program and in
 * function block configurations, and moves the editor to a result the user picks. The program
 * editor calls one of the SearchForElement overloads with the selected ladder elements or IL
 * lines, and the main view calls UpdateVisibility. Each overload turns the selection into a list
 * of operand tokens and passes it to GetSearchResults, which fills SearchResults. Setting
 * SelectedSearchResult selects the matching POU, then the rung, then the element or instruction.
 * Three flags keep searching and navigating apart, so selection changes made by navigation cannot
 * trigger a search that replaces the list being used.
 */
using Microsoft.Practices.Prism;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.ElementProperties
{
    public class ElementPropertiesController : ViewModelBase
    {
        #region Fields

        private readonly IProgramWorkspaceController _programController;
        private ObservableCollection<ElementSearchResultViewModel> _searchResults;
        private ElementSearchResultViewModel _selectedSearchResult;
        /// <summary>
        /// Searches run only while this is true; when the view is hidden, the results are cleared
        /// instead.
        /// </summary>
        private bool _isVisible;
        /// <summary>
        /// True while a search is building the list. During that time the SelectedSearchResult
        /// setter only stores its value, and nested search calls return at once.
        /// </summary>
        private bool _isSearching;
        /// <summary>
        /// True while this class changes the POU, rung or element selection. Search and visibility
        /// calls made during that time return without changing the results.
        /// </summary>
        private bool _isSelecting;

        #endregion

        #region Properties

        public ObservableCollection<ElementSearchResultViewModel> SearchResults
        {
            get { return _searchResults; }
        }

        public ElementSearchResultViewModel SelectedSearchResult
        {
            get { return _selectedSearchResult; }
            set
            {
                if (_selectedSearchResult != value)
                {
                    _selectedSearchResult = value;

                    OnPropertyChanged("SelectedSearchResult");

                    // Navigation happens only outside a search and only for a result that is set
                    // and valid; clearing the selection never moves the editor.
                    if (!_isSearching && _selectedSearchResult != null && _selectedSearchResult.IsValid)
                    {
                        // In connected mode
                        // When PC and PLC are not synchronized, rungs are not editable.
                        // If user clics on a different rung, the selected rung will not be updated.
                        // To prevent that, we cancelled "select results" action
                        if (SoMachineBasicContext.Instance.ApplicationContext.IsConnected &&
                            _programController.SelectedPouController is IlLadderController &&
                            ((IlLadderController)_programController.SelectedPouController).SelectedRung != null &&
                            !((IlLadderController)_programController.SelectedPouController).SelectedRung.IsSynchronized &&
                            _programController.SelectedPouController != _programController.GetPouController(_selectedSearchResult.Pou.Id))
                        {
                            // By now the new value has already been stored and announced, so only
                            // the navigation is skipped.
                            return;
                        }

                        // The flag wraps the POU change, so any selection callback it raises does
                        // not start a new search.
                        _isSelecting = true;
                        _programController.SelectedPouController = _programController.GetPouController(_selectedSearchResult.Pou.Id);
                        _isSelecting = false;

                        // Rung-level navigation needs a result tied to a rung and a POU that has
                        // rungs; otherwise the editor stops at the POU.
                        if (_selectedSearchResult.Rung != null &&
                            _programController.SelectedPouController is IlLadderController)
                        {
                            var ilLadderController = (IlLadderController)_programController.SelectedPouController;

                            // The rung must belong to the POU that is now selected; if it does
                            // not, navigation stops at the POU.
                            if (ilLadderController.Rungs.Contains(_selectedSearchResult.Rung))
                            {
                                // This is the same connected-mode guard as above, applied to a
                                // different rung inside the same POU.
                                if (SoMachineBasicContext.Instance.ApplicationContext.IsConnected &&
                                    ilLadderController.SelectedRung != null &&
                                    !ilLadderController.SelectedRung.IsSynchronized &&
                                    ilLadderController.SelectedRung != _selectedSearchResult.Rung)
                                {
                                    return;
                                }

                                _isSelecting = true;
                                ilLadderController.SelectedRung = _selectedSearchResult.Rung;
                                _isSelecting = false;

                                // A negative index means the result points at the rung as a whole,
                                // so no element or instruction is selected.
                                if (_selectedSearchResult.Rung != null && _selectedSearchResult.IndexNumber >= 0)
                                {
                                    // The rung's current view decides what the index means: a
                                    // position in LadderElements in ladder view, or an IL line
                                    // index otherwise. For example, index 2 selects the third
                                    // ladder element.
                                    if (_selectedSearchResult.Rung.IsLadderSelected)
                                    {
                                        _isSelecting = true;
                                        _selectedSearchResult.Rung.PouController.UpdateLadderSelection(_selectedSearchResult.Rung.LadderElements[_selectedSearchResult.IndexNumber], true);
                                        _isSelecting = false;
                                    }
                                    else
                                    {
                                        _isSelecting = true;
                                        _selectedSearchResult.Rung.PouController.UpdateIlSelection(_selectedSearchResult.IndexNumber);
                                        _isSelecting = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Constructors

        public ElementPropertiesController(IProgramWorkspaceController programWorkspaceController)
        {
            _programController = programWorkspaceController;
            _searchResults = new ObservableCollection<ElementSearchResultViewModel>();
            _isVisible = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Call by the MainViewModel when the ElementPropertiesView is visible.
        /// </summary>
        /// <param name="isVisible"></param>
        public void UpdateVisibility(bool isVisible)
        {
            // Visibility changes caused by navigation are ignored, so results stay in place while
            // the editor moves.
            if (_isSelecting) { return; }

            // The flag is stored before searching because SearchForElement returns at once while
            // it is false.
            _isVisible = isVisible;

            // When the view is visible but the POU is not a ladder/IL one or has no selected rung,
            // neither branch runs and the earlier results stay.
            if (_isVisible && _programController.SelectedPouController != null)
            {
                var ilLadderController = _programController.SelectedPouController as IlLadderController;
                if (ilLadderController != null && ilLadderController.SelectedRung != null)
                {
                    if (ilLadderController.SelectedRung.IsLadderSelected)
                    {
                        SearchForElement(ilLadderController.SelectedRung.SelectedElements);
                    }
                    else
                    {
                        SearchForElement(ilLadderController.SelectedRung.SelectedInstructions);
                    }
                }
            }
            else
            {
                // The selection is cleared before the list, so nothing stays selected that is no
                // longer in SearchResults.
                SelectedSearchResult = null;
                SearchResults.Clear();
            }
        }
        
        /// <summary>
        /// Call by the IlLadderController when the current selected element(s) in the Ladder have changed
        /// </summary>
        public void SearchForElement(IEnumerable<LadderElementViewModel> selectedElements)
        {
            if (!_isVisible || _isSearching || _isSelecting)
            {
                return;
            }

            // The flag is raised before the selection is cleared, so the setter does not navigate
            // while the list is rebuilt.
            _isSearching = true;
            SelectedSearchResult = null;
            var searchList = new List<string>();
            
            // Ordering by row, then column, gives the tokens in reading order; later duplicates
            // are dropped in GetSearchResults.
            foreach (var element in selectedElements.OrderBy(e => e.Row).ThenBy(e => e.Column))
            {
                // A comparison expression takes precedence over an operation expression when an
                // element has both.
                if (!string.IsNullOrEmpty(element.Entity.ComparisonExpression) || !string.IsNullOrEmpty(element.Entity.OperationExpression))
                {
                    var expression = !string.IsNullOrEmpty(element.Entity.ComparisonExpression)
                                         ? element.Entity.ComparisonExpression
                                         : element.Entity.OperationExpression;

                    // Only tokens that start with %, are known PLC addresses, and lie outside
                    // string literals are kept. A token counts as inside a literal when the text
                    // before its first occurrence holds an odd number of double quotes; one
                    // opening quote before it drops it.
                    searchList.AddRange(MultiOperandHelper.TokenRegex.Split(expression)
                                                           .Select(t => t.Trim())
                                                           .Where(t =>
                                                               {
                                                                   bool isAllocated;
                                                                   return !string.IsNullOrEmpty(t) && t.StartsWith("%") && SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(t, out isAllocated) &&
                                                                       expression.Substring(0, expression.IndexOf(t)).Count(c => c == '"') % 2 == 0;
                                                               }
                                                               )
                                                           .ToList());
                }
                else if (!string.IsNullOrEmpty(element.Constant))
                {
                    // Constants are searched as written.
                    searchList.Add(element.Constant);
                }
                else if (!element.IsConnector && !string.IsNullOrEmpty(element.Entity.Descriptor))
                {
                    // Edge and loop/condition elements are searched by their IL text rather than
                    // by their descriptor, and connectors add nothing.
                    if (element is LadderRisingOrFallingViewModel || element is LadderLoopOrConditionsViewModel)
                    {
                        searchList.Add(element.ToIL(false));

                        // Retrieve parameters of for element
                        var forViewModel = element as LadderForViewModel;
                        // For loops also add the loop counter, plus each of start, end and step
                        // that names a %MW word. With start 0, end %MW10 and step 1, only %MW10 is
                        // added besides the counter.
                        if (forViewModel != null)
                        {
                            searchList.Add(forViewModel.LoopCounter);

                            if (forViewModel.StartValue.StartsWith("%MW"))
                            {
                                searchList.Add(forViewModel.StartValue);
                            }

                            if (forViewModel.EndValue.StartsWith("%MW"))
                            {
                                searchList.Add(forViewModel.EndValue);
                            }

                            if (forViewModel.IncrementationStep.StartsWith("%MW"))
                            {
                                searchList.Add(forViewModel.IncrementationStep);
                            }
                        }
                    }
                    else
                    {
                        // All other elements are searched by their descriptor.
                        searchList.Add(element.Entity.Descriptor);
                    }
                }
            }

            // The old results are replaced as a whole, not merged.
            SearchResults.Clear();
            SearchResults.AddRange(GetSearchResults(searchList));

            // Lowered only after the list is filled, so selection changes made while it fills do
            // not navigate.
            _isSearching = false;
        }

        /// <summary>
        /// Call by the IlLadderController when the current selected element(s) in the IL have changed
        /// </summary>
        public void SearchForElement(IEnumerable<InstructionLineViewModel> selectedInstructionLines)
        {
            if (!_isVisible || _isSearching || _isSelecting)
            {
                return;
            }

            _isSearching = true;
            SelectedSearchResult = null;
            var searchList = new List<string>();

            // IL lines are taken in serial-number order. Every token starting with % is kept,
            // without the address and string-literal checks used for ladder expressions.
            foreach (var element in selectedInstructionLines.OrderBy(e => e.SerialNumber))
            {
                if (!string.IsNullOrEmpty(element.InstructionLineEntity.InstructionLine))
                {
                    var tokens = MultiOperandHelper.TokenRegex.Split(element.InstructionLineEntity.InstructionLine)
                                                              .Select(t => t.Trim())
                                                              .Where(t => !string.IsNullOrEmpty(t) && t.StartsWith("%"))
                                                              .ToList();

                    searchList.AddRange(tokens);
                }
            }

            SearchResults.Clear();
            SearchResults.AddRange(GetSearchResults(searchList));

            _isSearching = false;
        }

        /// <summary>
        /// Searches the rungs and the function block configurations for each of the specified tokens.
        /// </summary>
        private IEnumerable<ElementSearchResultViewModel> GetSearchResults(IEnumerable<string> searchList)
        {
            // Returns an empty list when no tokens are given. Otherwise results come from rungs
            // and then function block configurations, for each token in turn.
            var elementSearchResults = new List<ElementSearchResultViewModel>();
            // Records every token already searched, including word bases taken from bit
            // extractions, so each is searched only once.
            var treatedTokens = new HashSet<string>();

            if (searchList.Count() > 0)
            {
                // Duplicates are removed ignoring case, so %mw1 and %MW1 cause one search.
                foreach (var token in searchList.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    if (!treatedTokens.Contains(token))
                    {
                        foreach (var searchResult in BusinessSearchAndReplaceTools.SearchInRungs(SearchOptions.Program | SearchOptions.IncludeRanges, token, false, null))
                        {
                            elementSearchResults.Add(new ElementSearchResultViewModel(token, searchResult));
                        }

                        // Function block configuration hits are passed with true, which sets them
                        // apart from rung hits.
                        foreach (var searchResult in BusinessSearchAndReplaceTools.SearchInFunctionBlockConfiguration(token, SoMachineBasicContext.Instance.CurrentProject))
                        {
                            elementSearchResults.Add(new ElementSearchResultViewModel(token, searchResult, true));
                        }

                        treatedTokens.Add(token);

                        // For a bit extraction, the word part before ":X" is also searched; for
                        // example %MW3:X5 also searches %MW3. This is done only when that word is
                        // a known PLC object.
                        if (OperandTypeHelpers.IsBitExtraction(token))
                        {
                            var token1 = token.Split(new[] {":X"}, StringSplitOptions.None).First();

                            if (SoMachineBasicContext.Instance.PlcObjects.GetPlcObject(token1, false, true) != null)
                            {
                                foreach (var searchResult in BusinessSearchAndReplaceTools.SearchInRungs(SearchOptions.Program | SearchOptions.IncludeRanges, token1, false, null))
                                {
                                    elementSearchResults.Add(new ElementSearchResultViewModel(token1, searchResult));
                                }

                                foreach (var searchResult in BusinessSearchAndReplaceTools.SearchInFunctionBlockConfiguration(token1, SoMachineBasicContext.Instance.CurrentProject))
                                {
                                    elementSearchResults.Add(new ElementSearchResultViewModel(token1, searchResult, true));
                                }

                                // Because the base is recorded, for the list %MW3:X5 followed by
                                // %MW3 the second entry is skipped rather than searched twice.
                                treatedTokens.Add(token1);
                            }
                        }
                    }
                }
            }

            return elementSearchResults;
        }

        #endregion
    }
}
