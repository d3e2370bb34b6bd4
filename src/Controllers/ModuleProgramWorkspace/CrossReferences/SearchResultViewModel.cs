/*
 * A view model for one search or cross-reference hit, which the constructor sets up in one of
 * three forms. It can be a localized "no results" message, a property path found in the assistant
 * tree, or an element or instruction line at an index inside a rung. DisplayedCode reads and
 * writes the text of that target, choosing program text or comment by _about and ladder or IL by
 * the rung's current view. Code returns the editable ladder expression and otherwise falls back to
 * DisplayedCode. The _useSymbols field is shared by both getters and the setter. UseSymbols
 * changes it, and DisplayedCodeWithSymbol changes it briefly. Writing a symbol that PlcObjects
 * does not contain raises OnSearchResultChanged instead of changing the element.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.Grafcet;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.CustomerSoftware.Pace.ShellToolkit.ViewModel;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.CrossReferences
{
    public class SearchResultViewModel : ViewModelBase
    {
        #region constants

        /// <summary>
        /// Anchored at the start of the text: a percent sign, one or more letters, then one or more
        /// digits. For example, in "%MW10.Value" it matches "%MW10".
        /// </summary>
        private const string AddressMask = "^%[A-Z]+[0-9]+";
        #endregion

        #region fields

        private readonly ProgramOrganizationUnits _pou;
        private readonly RungController _rung;
        /// <summary>
        /// Position in LadderElements when the rung shows ladder, or in InstructionLines when it
        /// shows IL. The value -1 combined with SearchOptions.Comments stands for the rung's
        /// general comment.
        /// </summary>
        private readonly int _index;
        /// <summary>
        /// Selects whether the getters and setter work on program text (SearchOptions.Program) or
        /// on comments (SearchOptions.Comments).
        /// </summary>
        private readonly SearchOptions _about;
        /// <summary>
        /// Not readonly: DisplayedCodeWithSymbol and the UseSymbols setter change it after
        /// construction, and every text getter reads it.
        /// </summary>
        private bool _useSymbols;
        /// <summary>
        /// Set only by the parameterless constructor, so a non-empty value marks the "no results"
        /// placeholder.
        /// </summary>
        private readonly string _message;
        private readonly string _baseObjectAddress;
        private readonly ProgramTreeItemType _treeItemType;
        /// <summary>
        /// Set only by the assistant constructor. When symbols are on, its leading address may be
        /// swapped for a symbol before it is displayed.
        /// </summary>
        private readonly string _propertyPath;
        private bool _searchInAssistant;

        #endregion

        #region properties

        /// <summary>
        /// Raised only through FiredOnSearchResultChange. The DisplayedCode setter uses it to
        /// report a symbol that PlcObjects does not contain.
        /// </summary>
        public event EventHandler<SearchResultEventArgs> OnSearchResultChanged;

        public RungController Rung { get { return _rung; } }

        public string RungName
        {
            get
            {
                // Results without a rung (the message and assistant forms) show an empty rung
                // name.
                return _rung == null ? string.Empty : _rung.RungViewModel.DisplayedName;
            }
        }

        public ProgramOrganizationUnits Pou { get { return _pou; } }

        public string PouName
        {
            get
            {
                // A transition POU reports the name of its owning grafcet POU, so a hit inside a
                // transition is listed under the grafcet.
                if (_rung != null) 
                {
                    //For grafcet transition
                    if (_rung.PouController is TransitionPouController)
                        return ((TransitionPouController)_rung.PouController).GrafcetController.PouViewModel.DisplayedName;
                    return _rung.PouController.PouViewModel.DisplayedName;
                }
                return string.Empty;
            }
        }

        public string DisplayedCodeWithSymbol
        {
            // This writes the field directly, so no UseSymbols or Code change notification is
            // raised for the temporary switch.
            get
            {
                // Flips the shared flag only for the length of one DisplayedCode read, then
                // restores the earlier value.
                var previousUseSymbols = _useSymbols;
                _useSymbols = true;
                var code = DisplayedCode;
                _useSymbols = previousUseSymbols;
                return code;
            }
        }

        public string DisplayedCode
        {
            get
            {
                // Rung results are resolved from the element or line at _index. Every other result
                // uses the message or the property path. Any case left unresolved ends at
                // string.Empty.
                if (_rung != null)
                {
                    //for generation comment
                    if (_index == -1 && _about == SearchOptions.Comments)
                        return _rung.GeneralComment;

                    if (_rung.IsLadderSelected)
                    {
                        // An index outside the collection, or a null entry, falls through to
                        // string.Empty.
                        if (_index >= 0 && _index < _rung.LadderElements.Count)
                        {
                            var currentElement = _rung.LadderElements[_index];
                            if (currentElement != null)
                            {
                                if (_about == SearchOptions.Program)
                                    return currentElement.AsString(_useSymbols).Trim();

                                // In Comments mode only contacts, coils and function blocks supply
                                // a comment. Other ladder element kinds give string.Empty.
                                if (_about == SearchOptions.Comments && (currentElement is LadderContactOrCoilViewModel || currentElement is LadderFunctionBlockViewModel))
                                {
                                    var ladderElement = currentElement as DeviceBasedLadderElementViewModel;
                                    return ladderElement.Comment;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_index >= 0 && _index < _rung.InstructionLines.Count)
                        {
                            var il = _rung.InstructionLines[_index];
                            if (il != null)
                            {
                                if (_about == SearchOptions.Program)
                                {
                                    // Every "!" is removed before conversion, so "A!B" becomes
                                    // "AB". Null or empty instruction text is converted as an
                                    // empty string.
                                    var ilText = !string.IsNullOrEmpty(il.InstText) ? il.InstText.Replace("!", "") : string.Empty;
                                    return _useSymbols ? IlHelper.ConvertToSymbols(ilText, false) : IlHelper.ConvertToDescriptors(ilText, false);
                                }
                                if (_about == SearchOptions.Comments)
                                    return il.Comment;

                            }
                        }
                    }
                }
                else
                {
                    // The parameterless constructor's result always shows the localized no-results
                    // text here.
                    if (!string.IsNullOrEmpty(_message))
                        return _message;

                    // Only the assistant constructor sets a tree item type. A default value
                    // therefore yields string.Empty.
                    if (_treeItemType != default(ProgramTreeItemType))
                    {
                        if (_useSymbols)
                        {
                            //If DisplayedCode has address, and it has the symbol,it should be replaced by symbol.
                            var match = Regex.Match(_propertyPath, AddressMask, RegexOptions.IgnoreCase);
                            if (match.Success)
                            {
                                var address = match.Value;
                                bool hasCustomAddress;
                                if (SoMachineBasicContext.Instance.PlcObjects.ContainsAddress(address, out hasCustomAddress))
                                {
                                    var symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(address);
                                    if (!string.IsNullOrEmpty(symbol))
                                    {
                                        // The symbol replaces only the leading address. For
                                        // example, "%MW10.Value" with the symbol "Speed" for
                                        // "%MW10" becomes "Speed.Value".
                                        return Regex.Replace(_propertyPath, AddressMask, symbol);
                                    }
                                }
                            }
                        }
                        // Used when symbols are off, when no address leads the path, or when the
                        // address is unknown or has no symbol.
                        return _propertyPath;
                    }
                }
                return string.Empty;
            }

            set
            {
                // Writes change only rung results. Message and assistant results ignore the value
                // and raise no notifications.
                if (_rung != null)
                {
                    //for generation comment
                    if (_index == -1 && _about == SearchOptions.Comments && _rung.GeneralComment != null && !_rung.GeneralComment.Equals(value))
                        _rung.GeneralComment = value;

                    if (_rung.IsLadderSelected)
                    {
                        if (_index >= 0 && _index < _rung.LadderElements.Count)
                        {
                            var currentElement = _rung.LadderElements[_index];
                            if (currentElement != null)
                            {
                                if (_about == SearchOptions.Program)
                                {
                                    // In symbol mode, comparators and operators take the symbolic
                                    // expression. Contacts, coils and function blocks take the
                                    // symbol only if PlcObjects contains it. Jumps and calls set
                                    // Descriptor in both modes.
                                    if (_useSymbols)
                                    {
                                        if (currentElement is LadderComparatorViewModel)
                                        {
                                            var ladderElement = currentElement as LadderComparatorViewModel;
                                            ladderElement.SymbolComparisonExpression = value;
                                        }
                                        else if(currentElement is LadderOperatorViewModel)
                                        {
                                            var ladderElement = currentElement as LadderOperatorViewModel;
                                            ladderElement.SymbolOperationExpression = value;
                                        }
                                        else if (currentElement is LadderContactOrCoilViewModel || currentElement is LadderFunctionBlockViewModel)
                                        {
                                            var ladderElement = currentElement as DeviceBasedLadderElementViewModel;
                                            if (!SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(value))
                                                FiredOnSearchResultChange("NoReplacedSymbol", value);
                                            else
                                                ladderElement.Symbol = value;
                                        }
                                        else if(currentElement is LadderJumpOrCallViewModel) 
                                        {
                                            var ladderElement = currentElement as LadderJumpOrCallViewModel;
                                            ladderElement.Descriptor = value;
                                        }
                                    }
                                    else
                                    {
                                        if(currentElement is LadderComparatorViewModel)
                                        {
                                            var ladderElement = currentElement as LadderComparatorViewModel;
                                            ladderElement.ComparisonExpression = value;
                                        }
                                        else if(currentElement is LadderOperatorViewModel)
                                        {
                                            var ladderElement = currentElement as LadderOperatorViewModel;
                                            ladderElement.OperationExpression = value;
                                        }
                                        else if (currentElement is LadderContactOrCoilViewModel || currentElement is LadderFunctionBlockViewModel)
                                        {
                                            var ladderElement = currentElement as DeviceBasedLadderElementViewModel;
                                            ladderElement.Descriptor = value;
                                        }
                                        else if(currentElement is LadderJumpOrCallViewModel)
                                        {
                                            var ladderElement = currentElement as LadderJumpOrCallViewModel;
                                            ladderElement.Descriptor = value;
                                        }
                                    }
                                }
                                // Comment writes reach only contacts, coils and function blocks.
                                // Other element kinds ignore the value.
                                if (_about == SearchOptions.Comments && (currentElement is LadderContactOrCoilViewModel || currentElement is LadderFunctionBlockViewModel))
                                {
                                    var ladderElement = currentElement as DeviceBasedLadderElementViewModel;
                                    ladderElement.Comment = value;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (_index >= 0 && _index < _rung.InstructionLines.Count)
                        {
                            var il = _rung.InstructionLines[_index];
                            if (il != null)
                            {
                                // The value is stored as given, without the "!" stripping or
                                // symbol conversion the getter applies. A null or equal current
                                // text is left unchanged.
                                if (_about == SearchOptions.Program && il.InstText != null && !il.InstText.Equals(value))
                                    il.InstText = value;
                                if (_about == SearchOptions.Comments && il.Comment != null && !il.Comment.Equals(value))
                                    il.Comment = value;
                            }
                        }
                    }

                    // Raised after any write to a rung result, including writes that changed
                    // nothing.
                    OnPropertyChanged("Code");
                    OnPropertyChanged("CodeWithSymbol");
                }
            }
        }

        public string Code
        {
            get
            {
                // Ladder program hits return the element's raw expression or descriptor, not the
                // trimmed AsString rendering that DisplayedCode shows.
                if (_rung != null && _rung.IsLadderSelected)
                {
                    if (_index >= 0 && _index < _rung.LadderElements.Count)
                    {
                        var currentElement = _rung.LadderElements[_index];
                        if (currentElement != null && _about == SearchOptions.Program)
                        {
                            if (_useSymbols)
                            {
                                if (currentElement is LadderComparatorViewModel)
                                {
                                    var ladderElement = currentElement as LadderComparatorViewModel;
                                    // When no symbolic expression is set, the address-based
                                    // expression is returned instead.
                                    return string.IsNullOrEmpty(ladderElement.SymbolComparisonExpression) ? ladderElement.ComparisonExpression : ladderElement.SymbolComparisonExpression;
                                }
                                else if (currentElement is LadderOperatorViewModel)
                                {
                                    var ladderElement = currentElement as LadderOperatorViewModel;
                                    return string.IsNullOrEmpty(ladderElement.SymbolOperationExpression) ? ladderElement.OperationExpression : ladderElement.SymbolOperationExpression;
                                }
                                else if(currentElement is DeviceBasedLadderElementViewModel)
                                {
                                    var ladderElement = currentElement as DeviceBasedLadderElementViewModel;
                                    // A contact, coil or function block without a symbol gives
                                    // string.Empty here, with no fallback to its descriptor.
                                    return string.IsNullOrEmpty(ladderElement.Symbol) ? string.Empty : ladderElement.Symbol;
                                }
                                else if(currentElement is LadderJumpOrCallViewModel)
                                {
                                    var ladderElement = currentElement as LadderJumpOrCallViewModel;
                                    return ladderElement.Descriptor;
                                }
                                else if (currentElement.IsConstant || currentElement.IsXor || currentElement.IsEndTransition)
                                    return currentElement.Constant;
                            }
                            else
                            {
                                if(currentElement is LadderComparatorViewModel)
                                {
                                    var ladderElement = currentElement as LadderComparatorViewModel;
                                    return ladderElement.ComparisonExpression;
                                }
                                else if(currentElement is LadderOperatorViewModel)
                                {
                                    var ladderElement = currentElement as LadderOperatorViewModel;
                                    return ladderElement.OperationExpression;
                                }
                                else if(currentElement is DeviceBasedLadderElementViewModel)
                                {
                                    var ladderElement = currentElement as DeviceBasedLadderElementViewModel;
                                    return ladderElement.Descriptor;
                                }
                                else if(currentElement is LadderJumpOrCallViewModel)
                                {
                                    var ladderElement = currentElement as LadderJumpOrCallViewModel;
                                    return ladderElement.Descriptor;
                                }
                                else if (currentElement.IsConstant || currentElement.IsXor || currentElement.IsEndTransition)
                                    return currentElement.Constant;
                            }
                        }
                    }
                }
                // Used for IL rungs, comment searches, non-rung results, out-of-range indexes and
                // ladder elements that match none of the cases above.
                return DisplayedCode;
            }
        }

        public int IndexNumber
        {
            get { return _index; }
        }

        public bool UseSymbols 
        {
            get
            {
                return _useSymbols;
            }

            set
            {
                // Notifies Code and UseSymbols but not DisplayedCode, so only bindings to those
                // two refresh.
                _useSymbols = value;
                OnPropertyChanged("Code");
                OnPropertyChanged("UseSymbols");
            }
        }

        public SearchOptions About { get { return _about; } }

        public bool IsValid
        {
            get
            {
                // True only for the rung constructor with a non-null rung, since _pou is taken
                // from that rung's POU controller.
                return _pou != null && _rung != null;
            }
        }
        public string BaseObjectAddress
        {
            get { return _baseObjectAddress; }
        }

        public ProgramTreeItemType TreeItemType
        {
            get { return _treeItemType; }
        }

        public string PropertyPath
        {
            get { return _propertyPath; }
        }

        public bool SearchInAssistant { get { return _searchInAssistant; } }

        public bool IsVisible
        {
            get { return true; }
        }

        #endregion

        #region constructors

        public SearchResultViewModel()
        {
            // Placeholder result. DisplayedCode returns this message, and IsValid is false.
            _message = LocalizationResources.SearchReplaceNoSearchResults;
            _searchInAssistant = false;
        }

        public SearchResultViewModel(ProgramTreeItemType treeItemType, string baseObjectAddress, string propertyPath)
        {
            // Assistant result with no rung. DisplayedCode reads from the property path, and
            // writes are ignored.
            _treeItemType = treeItemType;
            _baseObjectAddress = baseObjectAddress;
            _propertyPath = propertyPath;
            _searchInAssistant = true;
        }

        public SearchResultViewModel(RungController rung, int index, SearchOptions about, bool useSymbols = false)
        {
            // A null rung leaves both _pou and _rung null. DisplayedCode then finds no message and
            // a default tree item type, and returns string.Empty.
            _pou = rung != null ? rung.PouController.Pou : null;
            _rung = rung;
            _index = index;
            _about = about;
            _useSymbols = useSymbols;
            _searchInAssistant = false;
        }

        #endregion

        #region Others

        private void FiredOnSearchResultChange(string isAbout, string value)
        {
            // Invoked only when a handler is attached. IsAbout carries a fixed key such as
            // "NoReplacedSymbol", and Value carries the rejected text.
            if (OnSearchResultChanged != null)
                OnSearchResultChanged(this, new SearchResultEventArgs
            {
                IsAbout = isAbout,
                Value = value
            });
        }
        #endregion
    }
}
