using System;
using System.Globalization;
using System.Text;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// ViewModel class for a Ladder element
    /// </summary>
    public class LadderElementViewModel
        : DirtyViewModelBase, ILadderIlViewModelBase, IDisposable, IDisposing
    {
        /// <summary>
        /// Null when the test constructor is used or the element is a clone; members reached only
        /// from the editor may use it, but nothing here checks it.
        /// </summary>
        protected readonly IRungController _parentRung;

        /// <summary>
        /// Positional, comment and connection setters write through to this entity, so it always
        /// holds the last committed value for saving.
        /// </summary>
        private readonly LadderEntity _entity;
        /// <summary>
        /// Stored from the constructor argument; derived classes decide what it means, and clones
        /// always pass false.
        /// </summary>
        protected readonly bool _register;

        public string LoadingMessage
        {
            get { return LocalizationResources.LadderTemporaryLoadingMessage; }
        }

        /// <summary>
        /// Only the parameterless constructor sets this, so a loading view model is one built
        /// without an entity.
        /// </summary>
        private readonly bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
        }

        /// <summary>
        /// Entity associated to the viewModel
        /// </summary>
        public LadderEntity Entity
        {
            get
            {
                return _entity;
            }
        }

        /// <summary>
        /// Entity Id associated to the viewModel
        /// </summary>
        public EntityId EntityId
        {
            // Relies on an implicit conversion from LadderEntity to EntityId; with the test
            // constructor the entity is null.
            get { return _entity; }
        }

        private ILadderProgramElement _ladderProgramElement;
        private Connections _connections;
        private string _comment;
        private int _row;
        private int _column;
        private Connections _backupConnection;
        private bool _isSelected;
        private bool _isMultiSelected;
        private bool _isConnectionValid = true;
        private bool _isFloating;
        private bool _isStacked;
        private bool _isValidated;
        private Connections _virtualConnections;
        private Connections _initConnection;

        /// <summary>
        /// -1 means no drag has started; BackupPosition returns (-1,-1) until IsFloating first
        /// becomes true.
        /// </summary>
        private int _backupRow = -1;
        private int _backupColumn = -1;
        private int _selectionPositionRow;
        private int _selectionPositionColumn;

        /// <summary>
        /// Gets or sets the element comment.
        /// </summary>
        /// <value>The element comment.</value>
        public virtual string Comment
        {
            get { return _comment; }

            set
            {
                if (_comment != value)
                {
                    _comment = value;
                    Entity.Comment = value;
                    OnPropertyChanged(() => Comment);
                }
            }
        }

        /// <summary>
        /// Gets Ladder program element class.
        /// </summary>
        public ILadderProgramElement LadderProgramElement
        {
            get
            {
                return _ladderProgramElement;
            }
            protected set
            {
                // Reference comparison, so assigning an equal but distinct element still refreshes
                // the entity type, name and cached size.
                if (!ReferenceEquals(_ladderProgramElement, value))
                {
                    // Value must not be null; the entity type and name are updated before the new
                    // element is stored.
                    _entity.ElementType = value.ElementType;
                    _entity.ElementName = value.ElementName;
                    // Overwrites the cached size so Width and Height do not keep the previous
                    // element's dimensions.
                    _width = value.Width;
                    _height = value.Height;

                    _ladderProgramElement = value;

                    OnPropertyChanged(() => LadderProgramElement);
                    OnPropertyChanged(() => ElementType);
                    OnPropertyChanged(() => ElementName);
                    OnPropertyChanged(() => Width);
                    OnPropertyChanged(() => Height);
                }
            }
        }

        /// <summary>
        /// Gets element type.
        /// </summary>
        public ProgramElementTypes ElementType
        {
            get
            {
                return _ladderProgramElement.ElementType;
            }
        }
        /// <summary>
        /// Gets ladder program element name.
        /// </summary>
        public string ElementName
        {
            get
            {
                return _ladderProgramElement.ElementName;
            }
        }

        /// <summary>
        /// Gets whether element is a rising/falling element.
        /// </summary>
        public virtual bool IsRisingFalling
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a loop or a condition.
        /// </summary>
        public bool IsLoopOrCondition
        {
            get { return IsCondition || IsEndFor || IsFor; }
        }

        /// <summary>
        /// Gets whether element is a condition.
        /// </summary>
        public virtual bool IsCondition
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a endfor.
        /// </summary>
        public virtual bool IsEndFor
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a for.
        /// </summary>
        public virtual bool IsFor
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a constant (True, False or Open).
        /// </summary>
        public bool IsConstant
        {
            get
            {
                // Xor variants have a Constant text but are not counted here, so IsConstant and
                // Constant can disagree.
                return
                  _ladderProgramElement.ElementType == ProgramElementTypes.Nomp
                  || _ladderProgramElement.ElementType == ProgramElementTypes.Open
                  || _ladderProgramElement.ElementType == ProgramElementTypes.Short
                  || _ladderProgramElement.ElementType == ProgramElementTypes.End
                  || _ladderProgramElement.ElementType == ProgramElementTypes.EndCn
                  || _ladderProgramElement.ElementType == ProgramElementTypes.InitInstances;
            }
        }

        /// <summary>
        /// Gets the element constant string.
        /// </summary>
        public string Constant
        {
            get
            {
                switch (_ladderProgramElement.ElementType)
                {
                    case ProgramElementTypes.Nomp:
                        // Nomp is shown as NOT here but emitted as "N" by ToIL.
                        return "NOT";

                    case ProgramElementTypes.End:
                        return "END";

                    case ProgramElementTypes.EndCn:
                        return "ENDCN";

                    case ProgramElementTypes.Open:
                        return "OPEN";

                    case ProgramElementTypes.Short:
                        return "SHORT";

                    case ProgramElementTypes.Xor:
                        return "XOR";

                    case ProgramElementTypes.Xorr:
                        return "XORR";

                    case ProgramElementTypes.Xorf:
                        return "XORF";

                    case ProgramElementTypes.Xorn:
                        return "XORN";

                    case ProgramElementTypes.EndTransition:
                        return "ENDT";

                    case ProgramElementTypes.InitInstances:
                        return "INIT_INSTANCES";

                    default:
                        // Any type without a constant form gives an empty string rather than null.
                        return string.Empty;
                }
            }
        }

        private int _width = -1;

        /// <summary>
        /// Gets element width.
        /// </summary>
        public int Width
        {
            get
            {
                // -1 marks "not cached yet"; an element whose real width is -1 would be read again
                // each time.
                if(_width != -1)
                {
                    return _width;
                }

                return _width = _ladderProgramElement.Width;
            }
        }

        private int _height = -1;

        /// <summary>
        /// Gets element height.
        /// </summary>
        public int Height
        {
            get
            {
                if(_height != -1)
                {
                    return _height;
                }

                return _height = _ladderProgramElement.Height;
            }
        }

        /// <summary>
        /// Gets whether element is a connector.
        /// </summary>
        public virtual bool IsConnector
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is an horizontal connector.
        /// </summary>
        public virtual bool IsHorizontal
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a vertical connector.
        /// </summary>
        public virtual bool IsVertical
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a comparator.
        /// </summary>
        public virtual bool IsComparator
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is an operator.
        /// </summary>
        public virtual bool IsOperator
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a coil.
        /// </summary>
        public virtual bool IsCoil
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a grafcet.
        /// </summary>
        public virtual bool IsGrafcet
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a contact.
        /// </summary>
        public virtual bool IsContact
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a XOR element.
        /// </summary>
        public virtual bool IsXor
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a function block call.
        /// </summary>
        public virtual bool IsSeveralFunctionBlock
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a END or ENDCN element.
        /// </summary>
        public virtual bool IsFinal
        {
            get
            {
                return _ladderProgramElement.ElementType == ProgramElementTypes.EndCn
                       || _ladderProgramElement.ElementType == ProgramElementTypes.End
                       || _ladderProgramElement.ElementType == ProgramElementTypes.EndTransition
                       || _ladderProgramElement.ElementType == ProgramElementTypes.InitInstances;
            }
        }

        /// <summary>
        /// Gets whether element is a start element.
        /// </summary>
        public virtual bool IsStartElement
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a function block.
        /// </summary>
        public virtual bool IsFunctionBlock
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a jump or a subroutine call.
        /// </summary>
        public virtual bool IsJumpOrCall
        {
            get { return false; }
        }

        public virtual bool IsJump
        {
            get { return false; }
        }

        public virtual bool IsSubroutineCall
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether element is a Grafcet end transition.
        /// </summary>
        public bool IsEndTransition
        {
            get
            {
                return _ladderProgramElement.ElementType == ProgramElementTypes.EndTransition;
            }
        }

        /// <summary>
        /// Gets whether element is a read only element.
        /// </summary>
        public bool IsReadOnlyItem
        {
            get
            {
                // Read-only items can never become selected; see IsSelected.
                return IsEndTransition || _ladderProgramElement.ElementType==ProgramElementTypes.Assertion;
            }
        }

        /// <summary>
        /// Gets or sets element row position.
        /// </summary>
        public int Row
        {
            get
            {
                return _row;
            }

            set
            {
                if (_row != value)
                {
                    _row = value;
                    _entity.Row = value;
                    OnPropertyChanged(() => Row);
                }
            }
        }

        /// <summary>
        /// Gets or sets element column position.
        /// </summary>
        public int Column
        {
            get
            {
                return _column;
            }

            set
            {
                if (_column != value)
                {
                    _column = value;
                    _entity.Column = value;
                    OnPropertyChanged(() => Column);
                }
            }
        }

        /// <summary>
        /// Gets element backup position.
        /// </summary>
        public LadderCell BackupPosition
        {
            get
            {
                return
                  new LadderCell
                  {
                      Row = _backupRow,
                      Column = _backupColumn
                  };
            }
        }

        /// <summary>
        /// Gets or sets position of the selection rectangle row
        /// </summary>
        public int SelectionPositionRow
        {
            get
            {
                return _selectionPositionRow;
            }
            set
            {
                _selectionPositionRow = value;
                OnPropertyChanged(() => SelectionPositionRow);
            }
        }

        /// <summary>
        /// Gets or sets position of the selection rectangle column
        /// </summary>
        public int SelectionPositionColumn
        {
            get
            {
                return _selectionPositionColumn;
            }
            set
            {
                _selectionPositionColumn = value;
                OnPropertyChanged(() => SelectionPositionColumn);
            }
        }

        /// <summary>
        /// Gets or sets iron connection.
        /// </summary>
        public virtual Connections Connections
        {
            get { return _connections; }

            set
            {
                // An empty cell has no wiring, so any value assigned to it is turned into None.
                // IsEmpty is tested against the old connections.
                if (IsEmpty)
                {
                    value = Connections.None;
                }

                if (_connections != value)
                {
                    // Every ordinary element is forced to be left-connected. Only connectors and
                    // function blocks keep exactly the assigned flags. Without this, a child could
                    // reset a parent to None, and the parent could reset the child in turn.
                    if (!IsConnector && !IsFunctionBlock)
                    {
                        // Don't consider None connection
                        // -> avoid recursive child/parent connections calls.
                        // Don't break without doing changes for function blocks and connectors.
                        // => there aren't any connection to children elements.
                        value |= Connections.LeftConnected; // Add Left connection.
                    }

                    // The entity is updated before the notification, so listeners that read the
                    // entity see the new wiring.
                    _connections = value;
                    _entity.ChosenConnection = value;

                    OnPropertyChanged(() => Connections);

                    // Has to run after _connections changes, because the connector type is chosen
                    // from the new flags.
                    AdjustLine();
                }
            }
        }

        /// <summary>
        /// Gets or sets element connection validity.
        /// </summary>
        public bool IsConnectionValid
        {
            get
            {
                return _isConnectionValid;
            }

            set
            {
                if (_isConnectionValid != value)
                {
                    _isConnectionValid = value;
                    OnPropertyChanged(() => IsConnectionValid);
                }
            }
        }

        /// <summary>
        /// Gets whether element down connection is used.
        /// </summary>
        public bool IsDownConnected
        {
            get { return (_connections & Connections.DownConnected) == Connections.DownConnected; }
        }

        /// <summary>
        /// Gets whether element up connection is used.
        /// </summary>
        public bool IsUpConnected
        {
            get { return (_connections & Connections.UpConnected) == Connections.UpConnected; }
        }

        /// <summary>
        /// Gets whether element right connection is used.
        /// </summary>
        public bool IsRightConnected
        {
            get { return (_connections & Connections.RightConnected) == Connections.RightConnected; }
        }

        /// <summary>
        /// Gets whether element left connection is used.
        /// </summary>
        public bool IsLeftConnected
        {
            // The None test only makes a difference if LeftConnected has the value 0.
            get { return _connections != Connections.None && (_connections & Connections.LeftConnected) == Connections.LeftConnected; }
        }

        /// <summary>
        /// Gets whether element is empty.
        /// </summary>
        public bool IsEmpty
        {
            // Empty means a Virtual placeholder with no wiring at all. Once any flag is set, it
            // stops being empty.
            get { return _ladderProgramElement.ElementType == ProgramElementTypes.Virtual && _connections == Connections.None; }
        }

        /// <summary>
        /// Gets or sets whether element is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                if (_isSelected != value)
                {
                    // For read-only items the flag stays false but the block below still runs.
                    // That clears multi-selection and the edition index.
                    if (!IsReadOnlyItem)
                    {
                        _isSelected = value;
                        OnPropertyChanged(() => IsSelected);
                    }

                    // The new state is read back from the field, so deselecting always resets
                    // multi-selection and sets EditionIndex to -1, meaning no edit slot.
                    if (!_isSelected)
                    {
                        IsMultiSelected = false;
                        EditionIndex = -1;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets whether the element is part of a multiple selection
        /// </summary>
        public bool IsMultiSelected
        {
            get { return _isMultiSelected; }

            set
            {
                if (_isMultiSelected != value)
                {
                    _isMultiSelected = value;
                    OnPropertyChanged(() => IsMultiSelected);
                    OnPropertyChanged(() => IsNotMultiSelected);
                }
            }
        }

        /// <summary>
        /// Gets whether element is not multi selected.
        /// </summary>
        public bool IsNotMultiSelected
        {
            get { return !_isMultiSelected; }
        }

        private int _editionIndex = -1;

        /// <summary>
        /// Get/Set current edition index.
        /// </summary>
        public int EditionIndex
        {
            get
            {
                return _editionIndex;
            }

            set
            {
                if (_editionIndex != value)
                {
                    _editionIndex = value;

                    // An index above MaxIndex is clamped, not rejected. With MaxIndex 1 it falls
                    // back to 0; otherwise to 1. Example: 5 on a comparator (max 2) becomes 1.
                    if (_editionIndex > MaxIndex)
                    {
                        if(MaxIndex == 1)
                        {
                            _editionIndex = 0;
                        }
                        else
                        {
                            _editionIndex = 1;
                        }
                    }
                }

                // Raised even when the value did not change.
                OnPropertyChanged(() => EditionIndex);
            }

        }

        private int MaxIndex
        {
            get
            {
                // Jumps and calls have slots 0..1, comparators and operators 0..2, and everything
                // else 0..3.
                if (IsJumpOrCall)
                {
                    return 1;
                }

                if (IsComparator || IsOperator)
                {
                    return 2;
                }

                return 3;
            }
        }

        /// <summary>
        /// Gets or sets whether ladder is floating (it is currently dragged) or stuck to the rung.
        /// </summary>
        public bool IsFloating
        {
            get { return _isFloating; }
            set
            {
                if (_isFloating != value)
                {
                    _isFloating = value;
                    OnPropertyChanged(() => IsFloating);

                    // Dropping marks the element validated and pushes the change to the entity.
                    // Starting a drag instead snapshots position and wiring for BackupPosition and
                    // GetStoredConnection.
                    if (!_isFloating)
                    {
                        // We consider that a dropped element is validated
                        _isValidated = true;

                        // If we drop a connector we don't need to update the entity
                        if (!IsConnector || _connections != Connections.None)
                        {
                            // A connector dropped with no wiring has nothing to save, so the
                            // entity is not notified.
                            _entity.RaisePropertyChanged(() => IsFloating, true);
                        }
                    }
                    else
                    {
                        _backupRow = _row;
                        _backupColumn = _column;
                        _backupConnection = _connections;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether element belongs a stacked selection.
        /// </summary>
        public bool IsStacked
        {
            get { return _isStacked; }

            set
            {
                if (_isStacked != value)
                {
                    _isStacked = value;
                    OnPropertyChanged(() => IsStacked);
                }
            }
        }

        /// <summary>
        /// Gets whether element is validated or not (a validated element has been previously dropped).
        /// </summary>
        public bool IsValidated
        {
            get { return _isValidated; }
        }

        /// <summary>
        /// Gets whether element is configured or not.
        /// </summary>
        public virtual bool IsConfigured
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or Sets the virtual connections used for a contact Xored.
        /// </summary>
        public Connections VirtualConnections
        {
            get { return _virtualConnections; }
            set
            {
                if (_virtualConnections != value)
                {
                    _virtualConnections = value;

                    OnPropertyChanged(() => VirtualConnections);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether element is an invisible neighbour.
        /// </summary>
        public bool IsInvisibleNeighbour { get; set; }

        /// <summary>
        /// Gets the parent rung.
        /// </summary>
        public IRungController ParentRung
        {
            get { return _parentRung; }
        }

        /// <summary>
        /// Gets or sets the report footnote.
        /// </summary>
        public string ReportFootnote { get; set; }

        /// <summary>
        /// Gets the connections to store.
        /// </summary>
        public Connections GetStoredConnection()
        {
            // Holds the connection as it was when the drag started or at the last
            // StoreTemporaryConnection.
            return _backupConnection;
        }

        /// <summary>
        /// Stores the connection.
        /// </summary>
        public void StoreTemporaryConnection()
        {
            _backupConnection = _connections;
        }

        /// <summary>
        /// Stores the initial connection used when a contact has been xored.
        /// </summary>
        public void StoreInitialConnection()
        {
            _initConnection = _connections;
        }

        /// <summary>
        /// Restores the initial connection when a contact has been xored.
        /// </summary>
        public void RestoreInitialConnection()
        {
            // Goes through the Connections setter, so the left flag is forced back on and
            // AdjustLine runs again.
            Connections = _initConnection;
        }

        /// <summary>
        /// Gets the initial connection used when a contact has been xored.
        /// </summary>
        /// <returns>Xored elements.</returns>
        public Connections GetInitConnection()
        {
            return _initConnection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderElementViewModel"/> class.
        /// Mainly used in test functions.
        /// </summary>
        public LadderElementViewModel()
        {
            // Leaves the entity and element null, so most members throw on this instance. The
            // selection position starts at -1, meaning none.
            _isLoading = true;
            _selectionPositionRow = -1;
            _selectionPositionColumn = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderElementViewModel"/> class.
        /// </summary>
        /// <param name="entity">Ladder entity.</param>
        /// <param name="parentRung">Parent rung.</param>
        /// <param name="register">Entiy must be registered into parent rung (Add behavior).</param>
        public LadderElementViewModel(LadderEntity entity, IRungController parentRung = null, bool register = false)
        {
            _entity = entity;
            _parentRung = parentRung;
            _register = register;

            // The element is set first, because its setter writes the type and name back to the
            // entity and caches the size.
            LadderProgramElement = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().LadderProgramElementFactory(_entity.ElementType, _entity.ElementName);

            _row = entity.Row;
            _column = entity.Column;
            _comment = entity.Comment;
            // Fields are filled directly, so the setters' left-flag rule and change notifications
            // are skipped during loading.
            _connections = entity.ChosenConnection;
            // The backup and initial connections start equal to the loaded wiring, so a restore
            // before any store does not change it.
            _backupConnection = _connections;
            _initConnection = _connections;

            _backupRow = -1;
            _backupColumn = -1;

            _selectionPositionRow = -1;
            _selectionPositionColumn = -1;

            // Normalizes connector types once the wiring from the file is known. This may replace
            // LadderProgramElement.
            AdjustLine();

            // Set last and without notification, so the entity is not told about a drop while it
            // is being built.
            _isFloating = true;
        }

        /// <summary>
        /// Clones the element.
        /// </summary>
        /// <returns>Cloned element.</returns>
        public virtual LadderElementViewModel Clone()
        {
            // The entity clone gets its own id.
            return Clone(_entity.Clone());
        }

        /// <summary>
        /// Clones the element, doesn't change Id (to avoid problem in Undo/Redo).
        /// </summary>
        /// <returns>Cloned element.</returns>
        public virtual LadderElementViewModel CloneStrictly()
        {

            LadderEntity entity = _entity.Clone();
            // Keeps the original id, so undo and redo can match the copy to the original.
            var ladderEntity = new LadderEntity(entity, _entity.Id);

            return Clone(ladderEntity);
        }

        /// <summary>
        /// Clones the element with a given entity.
        /// </summary>
        /// <param name="ladderEntity">Entity to clone.</param>
        /// <returns>Cloned element.</returns>
        protected virtual LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // Built with a null rung and register false, so the copy is detached from any rung.
            // Selection and floating state are copied field by field, bypassing their setters.
            var es = new LadderElementViewModel(ladderEntity, null, false)
                     {
                         _isSelected = _isSelected,
                         _isMultiSelected = _isMultiSelected,
                         _isFloating = _isFloating,
                         ReportFootnote = ReportFootnote
                     };
            return es;
        }

        /// <summary>
        /// Gets Ladder preview of the element
        /// </summary>
        /// <param name="useSymbols">Use symbols or descriptor</param>
        /// <returns>Ladder preview</returns>
        public virtual string ToIL(bool useSymbols)
        {
            switch (_ladderProgramElement.ElementType)
            {
                case ProgramElementTypes.Nomp:
                    return "N";

                case ProgramElementTypes.Short:
                    // The leading space separates the constant from the operator in the
                    // instruction line.
                    return " 1";

                case ProgramElementTypes.Open:
                    return " 0";

                case ProgramElementTypes.End:
                    // End is emitted as ENDC, while Constant shows END.
                    return "ENDC";

                case ProgramElementTypes.EndCn:
                    return "ENDCN";

                case ProgramElementTypes.EndTransition:
                    return "ENDT";

                case ProgramElementTypes.Rising:
                    // The descriptor is appended without a separator, so it must carry its own
                    // leading space.
                    return "RISING" + _entity.Descriptor;

                case ProgramElementTypes.Falling:
                    return "FALLING" + _entity.Descriptor;

                case ProgramElementTypes.If:
                    return "IF" + _entity.Descriptor;

                case ProgramElementTypes.Then:
                    return "THEN" + _entity.Descriptor;

                case ProgramElementTypes.Else:
                    return "ELSE" + _entity.Descriptor;

                case ProgramElementTypes.EndIf:
                    return "ENDIF" + _entity.Descriptor;

                case ProgramElementTypes.For:
                    return "FOR" + _entity.Descriptor;

                case ProgramElementTypes.EndFor:
                    return "ENDFOR" + _entity.Descriptor;

                case ProgramElementTypes.InitInstances:
                    return "INIT_INSTANCES";

                default:
                    // Element types handled only by subclasses give an empty string here.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets Ladder preview of the element
        /// </summary>
        /// <param name="useSymbols">Use symbols or descriptor</param>
        /// <returns>Ladder preview</returns>
        public virtual string AsString(bool useSymbols)
        {
            return ToIL(useSymbols);
        }

        /// <summary>
        /// Sample function to show action about Smart coding
        /// </summary>
        public virtual void SmartCodingAwaken()
        {
            // Do nothing;
        }

        /// <summary>
        /// Tells whether the element starts at a cell (X = column, Y = row).
        /// </summary>
        /// <param name="cell">The cell.</param>
        public bool IsStartAt(System.Drawing.Point cell)
        {
            return _column == cell.X && _row == cell.Y;
        }

        /// <summary>
        /// Gets a string representation of the element.
        /// </summary>
        /// <returns>String representation of the element.</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Formatting uses the current culture, so the output is meant for display and logs,
            // not parsing.
            sb.Append(string.Format(CultureInfo.CurrentCulture, "{0} ({1},{2}) {3} ", _ladderProgramElement, _row, _column, _connections));

            // Only the first non-empty of descriptor, comparison and operation is appended.
            if (!string.IsNullOrEmpty(_entity.Descriptor))
            {
                sb.Append(_entity.Descriptor + " ");
            }
            else if (!string.IsNullOrEmpty(_entity.ComparisonExpression))
            {
                sb.Append(_entity.ComparisonExpression + " ");
            }
            else if (!string.IsNullOrEmpty(_entity.OperationExpression))
            {
                sb.Append(_entity.OperationExpression + " ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Optional call to release "unmanaged" resources
        /// </summary>
        public virtual void Dispose()
        {
            // Do nothing
        }

        /// <summary>
        /// Provides the opportunity to cleanup resources (like timer...)
        /// </summary>
        public virtual void Disposing()
        {

        }


        /// <summary>
        /// Keeps the connector type in line with the wiring. A left-connected connector or Virtual
        /// cell becomes a vertical connector. A horizontal connector that is not left-connected, or
        /// a Virtual cell wired only up, down or right, becomes an empty connector.
        /// </summary>
        private void AdjustLine()
        {

            // Replacing LadderProgramElement here does not re-enter the Connections setter, so
            // this cannot recurse.
            if (IsVertical && IsLeftConnected)
            {
                // No vertical connector after NOT, OPEN, SHORT
                // It can be the case in file or previous versions of this software
                // like 4.0 RC, or user has rotate a line in horizantal state
                LadderProgramElement = new LadderProgramElement(ProgramElementTypes.ConnectorVertical);
                OnPropertyChanged(() => IsVertical);
                OnPropertyChanged(() => IsHorizontal);
            }
            else if (IsHorizontal && !IsLeftConnected)
            {
                // No vertical connector after NOT, OPEN, SHORT
                // It's the case because we can connect a vertical bar to an Line element
                // As ConnectorHorizontal, right bar is already displayed when we use a contact
                // Right bar isn't needed
                LadderProgramElement = new LadderProgramElement(ProgramElementTypes.ConnectorEmpty);
                OnPropertyChanged(() => IsVertical);
                OnPropertyChanged(() => IsHorizontal);
            }
            else if (_ladderProgramElement.ElementType == ProgramElementTypes.Virtual)
            {
                if (IsLeftConnected)
                {
                    LadderProgramElement = new LadderProgramElement(ProgramElementTypes.ConnectorVertical);
                    OnPropertyChanged(() => IsVertical);
                    OnPropertyChanged(() => IsHorizontal);
                }
                else if (IsDownConnected || IsUpConnected || IsRightConnected)
                {
                    LadderProgramElement = new LadderProgramElement(ProgramElementTypes.ConnectorEmpty);
                    OnPropertyChanged(() => IsVertical);
                    OnPropertyChanged(() => IsHorizontal);
                }
            }
        }
    }
}
