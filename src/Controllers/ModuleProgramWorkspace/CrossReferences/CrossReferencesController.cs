/*
 * Backs the cross references dialog: it holds the search and replace text and options, runs
 * searches over program rungs and function block configuration, and fills an observable result
 * list that the view binds to. Choosing a result moves the program workspace to that result's POU,
 * rung and element. When connected, it stays put if the current rung is unsynchronized. Replace
 * first re-runs the search, then rewrites the displayed code of the chosen results, collecting
 * distinct symbol notifications raised meanwhile and passing the unreplaced ones to the attached
 * view. Loading a project resets all fields and clears both result lists.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Input;

    using Microsoft.Practices.Prism;
    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.Controllers;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers.SearchReplace;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Events;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;

    /// <summary>
    ///     Cross References dialog controller.
    /// </summary>
    public class CrossReferencesController : BaseController<ICrossReferencesView>
    {
        /// <summary>
        ///     The SearchReplace manager.
        /// </summary>
        private static SearchReplaceManager SearchReplace
        {
            get
            {
                // Every access goes through the one manager held by BusinessSearchAndReplaceTools,
                // so wildcards and replace rules match those used by the search helpers.
                return BusinessSearchAndReplaceTools.SearchAndReplaceManager;
            }
        }

        private string _search;
        private string _replace;
        private SearchOptions _searchIn;
        private ReplaceOptions _replaceOptions;

        private SearchResultViewModel _selectedSearchResult;
        /// <summary>
        /// Created once in the constructor and only cleared and refilled afterwards, so the view's
        /// binding to this instance stays valid across searches.
        /// </summary>
        private readonly ObservableCollection<SearchResultViewModel> _searchResults;
        /// <summary>
        /// Filled from outside this class (the property exposes the list itself); Replace reads it
        /// to decide which results to rewrite when ReplaceOptions is SelectedResults.
        /// </summary>
        private readonly IList<SearchResultViewModel> _selectedSearchResults;

        #region Public Methods and Properties

        public string SearchText
        {
            get
            {
                return _search;
            }

            set
            {
                _search = value;
                RaisePropertyChanged("SearchText");
            }
        }

        public string ReplaceText
        {
            get
            {
                return _replace;
            }

            set
            {
                _replace = value;
                RaisePropertyChanged("ReplaceText");
            }
        }

        public SearchOptions SearchIn
        {
            get
            {
                return _searchIn;
            }

            set
            {
                _searchIn = value;
                RaisePropertyChanged("SearchIn");
            }
        }

        public ReplaceOptions ReplaceOptions
        {
            get
            {
                return _replaceOptions;
            }

            set
            {
                _replaceOptions = value;
                RaisePropertyChanged("ReplaceOptions");
            }
        }

        public ObservableCollection<SearchResultViewModel> SearchResults
        {
            get
            {
                return _searchResults;
            }
        }

        public IList<SearchResultViewModel> SelectedSearchResults
        {
            get
            {
                return _selectedSearchResults;
            }
        }

        /// <summary>
        /// Gets or sets selected search result.
        /// </summary>
        public SearchResultViewModel SelectedSearchResult
        {
            get
            {
                return _selectedSearchResult;
            }

            set
            {
                // Setting the same result again does nothing, so re-selecting does not re-navigate
                // the workspace.
                if(_selectedSearchResult != value)
                {
                    _selectedSearchResult = value;

                    RaisePropertyChanged("SelectedSearchResult");

                    // A result that is null or not valid still becomes the selection and raises
                    // the change, but does not move the workspace.
                    if(_selectedSearchResult != null && _selectedSearchResult.IsValid)
                    {
                        var programWorkspaceController = ServiceLocator.Current.GetInstance<IProgramWorkspaceController>();

                        // Offline, the POU always switches; online, the unsynchronized rung check
                        // below may block the switch.
                        if (ApplicationContext.IsConnected)
                        {
                            // keep the current POU while its selected rung is not synchronized
                            if (programWorkspaceController.SelectedPouController is IlLadderController&&
                                (((IlLadderController)programWorkspaceController.SelectedPouController).SelectedRung != null) &&
                                (((IlLadderController)programWorkspaceController.SelectedPouController).SelectedRung.IsSynchronized == false) &&
                                (programWorkspaceController.SelectedPouController !=
                                 programWorkspaceController.GetPouController(_selectedSearchResult.Pou.Id)))
                            {
                                // Returning here leaves the new selection stored and announced
                                // while the workspace stays on the old POU and rung.
                                return;
                            }

                            programWorkspaceController.SelectedPouController = programWorkspaceController.GetPouController(_selectedSearchResult.Pou.Id);
                        }
                        else
                        {
                            programWorkspaceController.SelectedPouController = programWorkspaceController.GetPouController(_selectedSearchResult.Pou.Id);
                        }

                        // Rung navigation only applies when the now selected POU is an IL/Ladder
                        // editor and the result carries a rung.
                        if (_selectedSearchResult.Rung != null && programWorkspaceController.SelectedPouController is IlLadderController)
                        {
                            var ilLadderController = (IlLadderController)programWorkspaceController.SelectedPouController;
                            // A rung that is not in the selected editor's list is ignored, so the
                            // POU switch stands but no rung is chosen.
                            if(ilLadderController.Rungs.Contains(_selectedSearchResult.Rung))
                            {
                                if (ApplicationContext.IsConnected)
                                {
                                    // keep the current rung while it is not synchronized
                                    if ((ilLadderController.SelectedRung != null) &&
                                        (ilLadderController.SelectedRung.IsSynchronized == false) &&
                                        (ilLadderController.SelectedRung != _selectedSearchResult.Rung))
                                    {
                                        // Same rule as for the POU: an unsynchronized rung keeps
                                        // the focus unless it is itself the result's rung.
                                        return;
                                    }
                                }

                                ilLadderController.SelectedRung = _selectedSearchResult.Rung;
                                // A negative IndexNumber means no element: the rung is selected
                                // but no element is highlighted.
                                if (_selectedSearchResult.Rung != null && _selectedSearchResult.IndexNumber >= 0)
                                {
                                    // The same IndexNumber is read as an index into LadderElements
                                    // in ladder view and as an IL selection index otherwise.
                                    if (_selectedSearchResult.Rung.IsLadderSelected)
                                    {
                                        _selectedSearchResult.Rung.PouController.UpdateLadderSelection(
                                            _selectedSearchResult.Rung.LadderElements[_selectedSearchResult.IndexNumber],
                                            true);
                                    }
                                    else
                                    {
                                        _selectedSearchResult.Rung.PouController.UpdateIlSelection(_selectedSearchResult.IndexNumber);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public CrossReferencesController()
        {
            _searchResults = new ObservableCollection<SearchResultViewModel>();
            // Default scope is program and comments; OnCurrentProjectLoaded restores the same
            // value.
            _searchIn = SearchOptions.Program | SearchOptions.Comments;
            _selectedSearchResults = new List<SearchResultViewModel>();
        }

        /// <summary>
        /// Allows user to search references.
        /// </summary>
        /// <param name="search">The variable to search.</param>
        public void SearchReferences(string search)
        {
            // Unlike SearchCommandExecute, this entry does not check SearchCommandCanExecute
            // before searching.
            SearchResults.Clear();
            // Clearing the replace text makes ReplaceCommandCanExecute false until the user types
            // a new replacement.
            ReplaceText = string.Empty;
            SearchText = search;
            SearchTheResults();
        }

        /// <summary>
        /// Executes the Search command.
        /// </summary>
        public void SearchCommandExecute()
        {
            if(!SearchCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "SearchCommandExecute", "SearchCommandCanExecute"));
            }

            SearchTheResults();
        }

        /// <summary>
        /// Checks whether Search command can be executed.
        /// </summary>
        /// <returns>
        /// True if command can be executed; otherwise, false
        /// </returns>
        public bool SearchCommandCanExecute()
        {
            // A search made only of spaces, or an empty search scope, disables the command.
            return (!string.IsNullOrWhiteSpace(_search) && _searchIn != SearchOptions.None);
        }

        /// <summary>
        /// Executes the Replace command.
        /// </summary>
        public void ReplaceCommandExecute()
        {
            if(!ReplaceCommandCanExecute())
            {
                throw new InvalidOperationException(string.Format(NonLocalized.InvalidOperationCannotExecuteCommand, "ReplaceCommandExecute", "ReplaceCommandCanExecute"));
            }

            // Copied before SearchTheResults, which clears the result list and fills it with new
            // view models; the copy keeps the selection as it was, matched later by value in
            // IsContainedInSelectedResults.
            List<SearchResultViewModel> selectedResults = new List<SearchResultViewModel>(_selectedSearchResults);

            SearchTheResults();

            List<SearchResultEventArgs> msgs = new List<SearchResultEventArgs>();

            SearchResultEventArgsEquality argsEquality = new SearchResultEventArgsEquality();

            // Collects each distinct notification once, using SearchResultEventArgsEquality, so a
            // symbol reported by several results is shown to the user one time.
            EventHandler<SearchResultEventArgs> eventInvalidSymbolDetected =
               delegate(object sender, SearchResultEventArgs args)
               {
                   if(!msgs.Contains(args, argsEquality))
                   {
                       msgs.Add(args);
                   }

               };

            // The replacement is turned into an address when it names a symbol, so program code
            // receives addresses, not symbols.
            var replaceValue = TryGetAddressFromInput(_replace);

            foreach(SearchResultViewModel result in _searchResults)
            {
                // Results found in the assistant are left unchanged by Replace.
                if (!result.SearchInAssistant)
                {
                    // For program results the "!" characters are removed from the code before
                    // replacing, and the replacement is upper-cased with the current culture;
                    // comment results keep both as typed.
                    var resultCode = result.About == SearchOptions.Program ? result.Code.Replace("!", string.Empty) : result.Code;
                    var searchFormat = result.About == SearchOptions.Program ? replaceValue.ToUpper(CultureInfo.CurrentCulture) : replaceValue;
                    var searchValue = TryGetAddressFromInput(_search);
                    // With ReplaceOptions.All every result is rewritten; with SelectedResults only
                    // those matching the copied selection; any other option rewrites nothing.
                    if ((ReplaceOptions == ReplaceOptions.SelectedResults && IsContainedInSelectedResults(selectedResults, result)) || ReplaceOptions == ReplaceOptions.All)
                    {
                        // The handler is attached only around this assignment, so only
                        // notifications raised while this result is rewritten are collected.
                        result.OnSearchResultChanged += eventInvalidSymbolDetected;
                        result.DisplayedCode = SearchReplace.Replace(resultCode, searchValue, searchFormat);
                        result.OnSearchResultChanged -= eventInvalidSymbolDetected;
                    }
                }
            }

            if(msgs.Count > 0)
            {
                foreach(var msg in msgs)
                {
                    // Only notifications whose IsAbout is "NoReplacedSymbol" reach the view;
                    // others are collected but not shown.
                    if (msg.IsAbout.Equals("NoReplacedSymbol"))
                    {
                        // With no attached view the notifications are dropped.
                        if (AttachedView != null)
                        {
                            AttachedView.NotifyIncorrectSymbol(msg.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a typed symbol to its address and otherwise returns the input unchanged. For
        /// example, an input of motor matches an object whose Symbol is Motor, ignoring case, and
        /// yields that object's Address. If more than one object has a matching symbol,
        /// SingleOrDefault throws InvalidOperationException.
        /// </summary>
        private string TryGetAddressFromInput(string input)
        {
            var result = input;
            var plcObjects = SoMachineBasicContext.Instance.PlcObjects.GetObjectsWithSymbols();
            BasePlcObject o = plcObjects.SingleOrDefault(o1 => o1.Symbol.Equals(input, StringComparison.InvariantCultureIgnoreCase));
            if (o != null)
            {
                result = o.Address;
            }
            else
            {
                // The isInDoubt output is not used; the result is the input whether or not the
                // address is known.
                bool isInDoubt;
                var contains = SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(input, out isInDoubt);
                if (contains)
                {
                    result = input;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks whether Replace command can be executed.
        /// </summary>
        /// <returns>
        /// True if command can be executed; otherwise, false
        /// </returns>
        public bool ReplaceCommandCanExecute()
        {
            // Checks are applied in order: editable configuration, non-empty search, search not
            // "ENDT" after trimming and upper-casing (so " endt " is rejected), non-empty
            // replacement and a non-empty scope. Unlike the Search check, a search of only spaces
            // passes here.
            return
                ApplicationContext.CanEditConfiguration &&
                !string.IsNullOrEmpty(_search) &&
                !_search.Trim().ToUpperInvariant().Equals("ENDT", StringComparison.InvariantCulture) &&
                !string.IsNullOrEmpty(_replace) &&
                _searchIn != SearchOptions.None;
        }

        protected override void OnCurrentProjectLoaded(Object sender, ProjectLoadedEventArgs args)
        {
            base.OnCurrentProjectLoaded(sender, args);

            // Results from the previous project would point at rungs and POUs that no longer
            // exist, so both lists are cleared before the fields are reset.
            SearchResults.Clear();
            SelectedSearchResults.Clear();

            SearchIn = SearchOptions.Program | SearchOptions.Comments;
            ReplaceOptions = ReplaceOptions.All;
            SearchText = string.Empty;
            ReplaceText = string.Empty;
        }

        #endregion Public Methods and Properties

        #region Private methods

        private void SearchTheResults()
        {
            // The wait cursor is set before the lists change and reset at the end of a normal run.
            SECursor.OverrideCursor = Cursors.Wait;

            _searchResults.Clear();

            // Wildcards and underscores are removed only for the symbol check below; the search
            // helpers still receive the original _search.
            var wildcards = new[]{SearchReplace.SeveralWildcard, SearchReplace.OneWildcard,
                "_"};

            var search = wildcards
                .Aggregate(_search, (current, s) => current.Replace(s, string.Empty));

            // For example, "MY_VAR OTHER" becomes "MYVAR OTHER" and splits into two words; if any
            // word is a valid symbol, the rung search is told the text contains a symbol.
            var searchWords = search
                .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            bool searchContainsValidSymbol =
                searchWords.Any(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().IsValidSymbol);

            _searchResults.AddRange(
                BusinessSearchAndReplaceTools.SearchInRungs(
                    _searchIn | SearchOptions.IncludeRanges,
                    _search,
                    searchContainsValidSymbol,
                    null));

            // Function block configuration is searched with the same text regardless of SearchIn.
            _searchResults.AddRange(BusinessSearchAndReplaceTools.SearchInFunctionBlockConfiguration(_search, CurrentProject));

            if(_searchResults.Count == 0)
            {
                // A default result is added when nothing was found, so the list is never empty
                // after a search.
                _searchResults.Add(new SearchResultViewModel());
            }

            SECursor.OverrideCursor = null;
        }

        /// <summary>
        /// Checks whether a specified search result is contained in the specified collection of selected search results.
        /// </summary>
        /// <param name="selectedResults">The selected search results.</param>
        /// <param name="resultViewModel">The search result.</param>
        /// <returns>
        /// True if the specified search result is contained in the specified collection of selected search results; otherwise, false
        /// </returns>
        private bool IsContainedInSelectedResults(IEnumerable<SearchResultViewModel> selectedResults, SearchResultViewModel resultViewModel)
        {
            // Search results are rebuilt on every search, so membership is tested by comparing
            // index, displayed code, POU id, rung, symbol use and scope instead of by reference.
            return selectedResults.Any(
                selectedResult => selectedResult.IndexNumber.Equals(resultViewModel.IndexNumber)
                    && selectedResult.DisplayedCode == resultViewModel.DisplayedCode
                    && selectedResult.Pou.Id == resultViewModel.Pou.Id
                    && selectedResult.Rung == resultViewModel.Rung
                    && selectedResult.UseSymbols == resultViewModel.UseSymbols
                    && selectedResult.About == resultViewModel.About);                                               
        }

        #endregion Private methods
    }
}
