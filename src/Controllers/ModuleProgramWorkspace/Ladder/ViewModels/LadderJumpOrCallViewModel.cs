/*
 * Represents one ladder jump or subroutine-call element and keeps its descriptor text in step with
 * its LadderEntity and with the rung or subroutine it points to. Setting Descriptor uppercases the
 * text, writes it to Entity.Descriptor, raises LadderDescriptorChanging with the entity's prior
 * value and then notifies the view. While a labeled rung or called subroutine is attached, the
 * element listens to its PropertyChanged, so a subroutine renumbering rewrites the descriptor and
 * a cleared rung label drops the jump target. ValidationState is set from outside and drives
 * IsDescriptorValid, IsConfigured and the error text. Registered instances enter the usages
 * service at construction and leave it in Dispose, which also detaches the handlers.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    #region Usings

    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using Microsoft.Practices.ServiceLocation;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.Events;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Business.Services.Usages;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.UndoRedo;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder.LadderProgram;

    #endregion

    /// <summary>
    /// ViewModel class representing a Jump or a sub routine in a <see cref="RungController" />.
    /// </summary>
    public class LadderJumpOrCallViewModel : LadderElementViewModel, ILadderDescriptorChangingUndoRedo
    {
        #region Fields

        /// <summary>
        /// Created empty in the constructor and never filled in this class; other code reaches it
        /// through DescriptorSuggestions.
        /// </summary>
        private readonly ObservableCollection<string> _descriptorSuggestions;
        private JumpOrCallValidationState _validationState;
        /// <summary>
        /// Uppercased copy of Entity.Descriptor once assigned through Descriptor; the constructor
        /// copies the entity value unchanged.
        /// </summary>
        private string _descriptor;
        private string _futureDescriptor;

        /// <summary>
        /// Each of these two is observed through its PropertyChanged while set; their setters and
        /// Dispose detach the handler.
        /// </summary>
        private IlLadderPouViewModel _calledSubRoutine;
        private RungController _labeledRung;

        #endregion


        #region Events

        /// <summary>
        /// Raised from the Descriptor setter after the entity is updated but before
        /// PropertyChanged, carrying the entity's previous descriptor and the new uppercased one.
        /// </summary>
        public event EventHandler<OldValueNewValueChangingEventArgs<string>> LadderDescriptorChanging;
        #endregion

        #region Properties

        #region ViewModel Properties

        /// <summary>
        /// Gets a boolean reprensenting if this der is a jump or call.
        /// </summary>
        public override bool IsJumpOrCall
        {
            get
            {
                return true;
            }
        }

        public override bool IsFinal
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True only while a labeled rung is attached; OnRungPropertyChanged resets it when that
        /// rung's label is cleared.
        /// </summary>
        public override bool IsJump
        {
            get
            {
                return _labeledRung != null;
            }
        }

        public override bool IsSubroutineCall
        {
            get
            {
                return _calledSubRoutine != null;
            }
        }

        /// <summary>
        /// Gets or sets the subroutine called by this element, if it is a subroutine call.
        /// </summary>
        public IlLadderPouViewModel CalledSubRoutine
        {
            get
            {
                return _calledSubRoutine;
            }
            set
            {
                // Detaching from the old subroutine first stops its Number changes from rewriting
                // this descriptor; reassigning the same instance detaches and reattaches it, so
                // the handler is never added twice.
                if (_calledSubRoutine != null)
                {
                    _calledSubRoutine.PropertyChanged -= OnSubroutinePropertyChanged;
                }

                _calledSubRoutine = value;
                OnPropertyChanged("CalledSubRoutine");

                if (_calledSubRoutine != null)
                {
                    _calledSubRoutine.PropertyChanged += OnSubroutinePropertyChanged;
                }
            }
        }

        /// <summary>
        /// Jump descriptor is the jump rung label. This property sets the jump rung label.
        /// </summary>
        public RungController LabeledRung
        {
            get
            {
                return _labeledRung;
            }
            set
            {
                // Same detach-then-attach order as CalledSubRoutine, so only the current rung's
                // label changes reach OnRungPropertyChanged.
                if (_labeledRung != null)
                {
                    _labeledRung.PropertyChanged -= OnRungPropertyChanged;
                }

                _labeledRung = value;

                OnPropertyChanged("LabeledRung");

                if (_labeledRung != null)
                {
                    _labeledRung.PropertyChanged += OnRungPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Gets if the der is configured or not.
        /// </summary>
        public override bool IsConfigured
        {
            get
            {
                return IsDescriptorValid;
            }
        }

        /// <summary>
        /// Gets the descriptor of each jump cn instruction
        /// </summary>
        public ObservableCollection<string> DescriptorSuggestions
        {
            get { return _descriptorSuggestions; }
        }

        /// <summary>
        /// Stored and notified only; nothing in this class reads it back.
        /// </summary>
        public string FutureDescriptor
        {
            get { return _futureDescriptor; }
            set
            {
                if (_futureDescriptor != value)
                {
                    _futureDescriptor = value;
                    OnPropertyChanged("FutureDescriptor");
                }
            }
        }

        /// <summary>
        /// Descriptor is the edited value on the ladder diagram.
        /// </summary>
        public string Descriptor
        {
            get { return _descriptor; }
            set
            {
                // The comparison uses the raw value before uppercasing, so assigning "sr2" when
                // the descriptor is "SR2" still passes, writes "SR2" again and raises both
                // notifications.
                if (_descriptor != value)
                {
                    _descriptor = value;

                    // Null and empty skip uppercasing and go to the entity as they are; otherwise
                    // "%l4" is stored as "%L4".
                    if (!string.IsNullOrEmpty(_descriptor))
                    {
                        _descriptor = _descriptor.ToUpperInvariant();
                    }
                    // Read from the entity before it is overwritten, because _descriptor already
                    // holds the new value at this point.
                    var old = this.Entity.Descriptor;                    

                    this.Entity.Descriptor = this._descriptor;

                    if (LadderDescriptorChanging != null)
                    {
                        LadderDescriptorChanging(this, new OldValueNewValueChangingEventArgs<string>(old, _descriptor));
                    }

                    OnPropertyChanged("Descriptor");
                }
            }
        }

        /// <summary>
        /// Gets or sets the validation state.
        /// </summary>
        public JumpOrCallValidationState ValidationState
        {
            get
            {
                return _validationState;
            }
            set
            {
                if (_validationState != value)
                {
                    _validationState = value;
                    OnPropertyChanged("ValidationState");
                    OnPropertyChanged("IsDescriptorValid");
                }

                // Raised even when the state is unchanged, because the InexistantLabelOrSubroutine
                // and SubroutineAlreadyUsed messages embed _descriptor, which may have changed
                // since the last notification.
                OnPropertyChanged("DescriptorErrorMessage");
            }
        }

        /// <summary>
        /// Gets jump or call descriptor validity value.
        /// </summary>
        public bool IsDescriptorValid
        {
            get
            {
                return _validationState == JumpOrCallValidationState.Valid;
            }
        }

        /// <summary>
        /// Gets the descriptor error message.
        /// </summary>
        public string DescriptorErrorMessage
        {
            get
            {
                // Valid and any unlisted state fall through to the bare descriptor text, which may
                // be null.
                switch (_validationState)
                {
                    case JumpOrCallValidationState.MissingLabelOrSubroutine:
                        return LocalizationResources.LadderJumpOrCallMissingLabelOrSubroutine;
                    case JumpOrCallValidationState.InexistantLabelOrSubroutine:
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInexistantLabelOrSubroutine, _descriptor);
                    case JumpOrCallValidationState.SubroutineAlreadyUsed:
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderSubroutineAlreadyUsed, _descriptor);
                    case JumpOrCallValidationState.NestedSubroutine:
                        return LocalizationResources.InvalidSubroutineNestedCall;
                    case JumpOrCallValidationState.SubroutineInJumpcn:
                        return LocalizationResources.LadderSubroutineInJumpcn;
                    case JumpOrCallValidationState.SubroutineUsingInUdfPou:
                        return LocalizationResources.SubroutineUsingInUdfPouMessage;
                }

                return _descriptor;
            }
        }

        #endregion

        #endregion Properties

        #region Constructor & destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LadderJumpOrCallViewModel" /> class.
        /// <param name="entity"><see cref="LadderEntity" /> defining the viewModel.</param>
        /// <param name="parentRung">The parent rung.</param>
        /// <param name="register">if set to <c>true</c> [register].</param>
        /// </summary>
        public LadderJumpOrCallViewModel(LadderEntity entity, IRungController parentRung, bool register)
            : base(entity, parentRung, register)
        {
            // A new element with no connections is wired west to east, and that wiring is stored
            // as its initial connection; existing connections are left alone.
            if (Connections == Connections.NoConnection)
            {
                Connections = Connections.WestToEast;
                StoreInitialConnection();
            }

            _descriptor = entity.Descriptor;
            _descriptorSuggestions = new ObservableCollection<string>();

            // _register comes from the base constructor; clones pass false, so they never enter
            // the usages service.
            if (_register)
            {
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().RegisterLadderElementViewModel(this);
            }
        }

        #endregion

        #region Methods

        public override LadderElementViewModel Clone()
        {
            return Clone(Entity.Clone());
        }

        /// <summary>
        /// Keeps the source entity's Id by wrapping the cloned entity in a new LadderEntity,
        /// whereas Clone() passes the entity clone as it is.
        /// </summary>
        public override LadderElementViewModel CloneStrictly()
        {
            return Clone(new LadderEntity(Entity.Clone(), Entity.Id));
        }

        
        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The clone has no parent rung and is not registered. _validationState is copied
            // without notification, while LabeledRung and CalledSubRoutine go through their
            // setters, so the clone subscribes to the same rung and subroutine and must be
            // disposed to detach. Connections set here overrides the constructor's default.
            return new LadderJumpOrCallViewModel(ladderEntity, null, false)
            {
                IsSelected = IsSelected,
                IsMultiSelected = IsMultiSelected,
                IsFloating = IsFloating,
                Connections = Connections,
                _validationState = _validationState,
                LabeledRung = _labeledRung,
                CalledSubRoutine = _calledSubRoutine,
                ReportFootnote = ReportFootnote
            };
        }

        public override string ToIL(bool useSymbols)
        {            
            // A jump is either linked to a labeled rung or written as a %L label. JumpCN yields
            // JMPC and JumpCNC yields JMPCN, e.g. JumpCNC with "%L3" gives "JMPCN %L3"; any other
            // element type, or a descriptor such as "SR2", returns the descriptor alone.
            if (IsJump || (!string.IsNullOrEmpty(_descriptor) && _descriptor.StartsWith("%L")))
            {
                switch (ElementType)
                {
                    case ProgramElementTypes.JumpCN:
                        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "JMPC", _descriptor);
                    case ProgramElementTypes.JumpCNC:
                        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", "JMPCN", _descriptor);
                }
            }

            return _descriptor ?? string.Empty;
        }

        #region Events

        private void OnSubroutinePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a Number change matters: subroutine 5 renumbered to 7 turns the descriptor into
            // "SR7" through the Descriptor setter, which also updates the entity and raises
            // LadderDescriptorChanging.
            if (e.PropertyName == "Number")
            {
                // The transaction manager is switched off for that assignment and then set back to
                // its prior value rather than to true, so a manager that was already disabled
                // stays disabled.
                var UndoplayerState = ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable;
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = false;
                Descriptor = string.Format(CultureInfo.InvariantCulture, "{0}{1}", "SR", _calledSubRoutine.Number);
                ServiceLocator.Current.GetInstance<ITransactionManager>().IsEnable = UndoplayerState;
            }
        }

        private void OnRungPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clearing the rung's label unlinks the jump, which unsubscribes from the rung and
            // makes IsJump false; renaming it to a non-empty label keeps the link.
            if (e.PropertyName == "Label" && string.IsNullOrEmpty(_labeledRung.Label))
            {
                this.LabeledRung = null;
            }
        }
        #endregion events

        #region Dispose pattern

        public override void Dispose()
        {
            if (_calledSubRoutine != null)
            {
                _calledSubRoutine.PropertyChanged -= OnSubroutinePropertyChanged;
            }

            if (_labeledRung != null)
            {
                _labeledRung.PropertyChanged -= OnRungPropertyChanged;
            }

            if (_register)
            {
                // Reporting an empty usage list first clears the usages the service holds for this
                // element, and only then is the element unregistered.
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UpdateLadderJumpOrCallViewModelUsages(this, new System.Collections.Generic.List<string>());
                ServiceLocator.Current.GetInstance<IProgramUsagesService>().UnregisterLadderElementViewModel(this);
            }

            base.Dispose();
        }
        #endregion Dispose pattern
        #endregion Methods

    }
}
