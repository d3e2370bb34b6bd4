using System;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels.Pto
{
    /// <summary>
    /// One row of the motion task table assistant: an editing copy of a MotionStep. The step's
    /// instruction takes a PTO block from the assistant's free list; the row's symbol is that
    /// block's symbol. Values reach the step only on SaveCurrentViewModel.
    /// </summary>
    public class MotionTaskTableStepViewModel : DirtyViewModelBase
    {
        #region Fields

        private readonly MotionStep _motionStep;
        private readonly MotionTaskTablesAssistantViewModel _assistant;
        private int _step;
        private MotionStepTypeEnum _ptoType;
        private MotionTaskTablePtoViewModel _selectedPto;
        private string _pos;
        private string _distance;
        private string _vel;
        private string _acc;
        private string _dec;
        private string _jerkRatio;
        private MotionStepNextEnum _nextStep;
        private string _event;
        private string _delay;
        private string _symbol;
        private bool _hasSymbolUnicityError;
        private bool _isMoveAbsoluteAvailable = true;
        private bool _isMoveRelativeAvailable = true;
        private bool _isMoveVelocityAvailable = true;
        private bool _isHaltAvailable = true;
        private bool _isSetPositionAvailable = true;
        private bool _isProbeInputEventAvailable = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the row of the given step in the given assistant and loads the step's values.
        /// </summary>
        public MotionTaskTableStepViewModel(MotionStep motionStep, MotionTaskTablesAssistantViewModel assistant)
        {
            if (motionStep == null)
            {
                throw new ArgumentNullException("motionStep");
            }

            _motionStep = motionStep;
            _assistant = assistant;
            CleanCurrentViewModel();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the step number (1-based, follows the row order).
        /// </summary>
        public int Step
        {
            get { return _step; }
            set
            {
                if (_step != value)
                {
                    _step = value;
                    OnPropertyChanged("Step");
                }
            }
        }

        /// <summary>
        /// Gets or sets the step instruction. Changing it gives back the PTO block held so far and
        /// takes the first free block of the new instruction.
        /// </summary>
        public MotionStepTypeEnum PtoType
        {
            get { return _ptoType; }
            set
            {
                if (_ptoType == value)
                {
                    return;
                }

                ReleaseSelectedPto();
                _ptoType = value;
                if (_assistant != null && value != MotionStepTypeEnum.None)
                {
                    var pto = _assistant.GetFirstAvailablePto(value);
                    if (pto != null && _assistant.Allocate(value, pto.Index))
                    {
                        SelectedPto = pto;
                        Symbol = pto.Symbol;
                    }
                }

                OnPropertyChanged("PtoType");
                if (_assistant != null)
                {
                    _assistant.RefreshAvailablePto();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PTO block this step drives.
        /// </summary>
        public MotionTaskTablePtoViewModel SelectedPto
        {
            get { return _selectedPto; }
            set
            {
                _selectedPto = value;
                OnPropertyChanged("SelectedPto");
            }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public string Pos
        {
            get { return _pos; }
            set { _pos = value; OnPropertyChanged("Pos"); }
        }

        /// <summary>
        /// Gets or sets the distance.
        /// </summary>
        public string Distance
        {
            get { return _distance; }
            set { _distance = value; OnPropertyChanged("Distance"); }
        }

        /// <summary>
        /// Gets or sets the velocity.
        /// </summary>
        public string Vel
        {
            get { return _vel; }
            set { _vel = value; OnPropertyChanged("Vel"); }
        }

        /// <summary>
        /// Gets or sets the acceleration.
        /// </summary>
        public string Acc
        {
            get { return _acc; }
            set { _acc = value; OnPropertyChanged("Acc"); }
        }

        /// <summary>
        /// Gets or sets the deceleration.
        /// </summary>
        public string Dec
        {
            get { return _dec; }
            set { _dec = value; OnPropertyChanged("Dec"); }
        }

        /// <summary>
        /// Gets or sets the jerk ratio (percent).
        /// </summary>
        public string JerkRatio
        {
            get { return _jerkRatio; }
            set { _jerkRatio = value; OnPropertyChanged("JerkRatio"); }
        }

        /// <summary>
        /// Gets or sets how the next step starts.
        /// </summary>
        public MotionStepNextEnum NextStep
        {
            get { return _nextStep; }
            set
            {
                if (_nextStep != value)
                {
                    _nextStep = value;
                    OnPropertyChanged("NextStep");
                }
            }
        }

        /// <summary>
        /// Gets or sets the event the next step waits on.
        /// </summary>
        public string Event
        {
            get { return _event; }
            set { _event = value; OnPropertyChanged("Event"); }
        }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        public string Delay
        {
            get { return _delay; }
            set { _delay = value; OnPropertyChanged("Delay"); }
        }

        /// <summary>
        /// Gets or sets the symbol of the PTO block of this step (upper-case, spaces as underscores).
        /// </summary>
        public string Symbol
        {
            get { return _symbol; }
            set
            {
                var symbol = string.IsNullOrWhiteSpace(value) ? value : value.ToUpperInvariant().Replace(' ', '_');
                if (_symbol != symbol)
                {
                    _symbol = symbol;
                    OnPropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether another step or object already holds this symbol.
        /// </summary>
        public bool HasSymbolUnicityError
        {
            get { return _hasSymbolUnicityError; }
            set
            {
                if (_hasSymbolUnicityError != value)
                {
                    _hasSymbolUnicityError = value;
                    OnCleanPropertyChanged("HasSymbolUnicityError");
                    OnCleanPropertyChanged("Symbol");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the MoveAbsolute instruction may be chosen.
        /// </summary>
        public bool IsMoveAbsoluteAvailable
        {
            get { return _isMoveAbsoluteAvailable; }
            set { _isMoveAbsoluteAvailable = value; OnCleanPropertyChanged("IsMoveAbsoluteAvailable"); }
        }

        /// <summary>
        /// Gets or sets whether the MoveRelative instruction may be chosen.
        /// </summary>
        public bool IsMoveRelativeAvailable
        {
            get { return _isMoveRelativeAvailable; }
            set { _isMoveRelativeAvailable = value; OnCleanPropertyChanged("IsMoveRelativeAvailable"); }
        }

        /// <summary>
        /// Gets or sets whether the MoveVelocity instruction may be chosen.
        /// </summary>
        public bool IsMoveVelocityAvailable
        {
            get { return _isMoveVelocityAvailable; }
            set { _isMoveVelocityAvailable = value; OnCleanPropertyChanged("IsMoveVelocityAvailable"); }
        }

        /// <summary>
        /// Gets or sets whether the Halt instruction may be chosen.
        /// </summary>
        public bool IsHaltAvailable
        {
            get { return _isHaltAvailable; }
            set { _isHaltAvailable = value; OnCleanPropertyChanged("IsHaltAvailable"); }
        }

        /// <summary>
        /// Gets or sets whether the SetPosition instruction may be chosen.
        /// </summary>
        public bool IsSetPositionAvailable
        {
            get { return _isSetPositionAvailable; }
            set { _isSetPositionAvailable = value; OnCleanPropertyChanged("IsSetPositionAvailable"); }
        }

        /// <summary>
        /// Gets or sets whether the input event may be chosen as next step condition.
        /// </summary>
        public bool IsProbeInputEventAvailable
        {
            get { return _isProbeInputEventAvailable; }
            set { _isProbeInputEventAvailable = value; OnCleanPropertyChanged("IsProbeInputEventAvailable"); }
        }

        /// <summary>
        /// Gets whether this row has unsaved edits.
        /// </summary>
        public bool DeepDirty
        {
            get { return Dirty; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the row: no instruction (its PTO block is given back when releasePto is set),
        /// zero values, no event, no symbol.
        /// </summary>
        public void SetDefaultValues(bool releasePto)
        {
            if (releasePto)
            {
                PtoType = MotionStepTypeEnum.None;
            }
            else
            {
                _ptoType = MotionStepTypeEnum.None;
                SelectedPto = null;
                OnPropertyChanged("PtoType");
            }

            Pos = "0";
            Distance = "0";
            Vel = "0";
            Acc = "0";
            Dec = "0";
            JerkRatio = "0";
            NextStep = MotionStepNextEnum.NoEvent;
            Event = string.Empty;
            Delay = string.Empty;
            Symbol = string.Empty;
        }

        /// <summary>
        /// Removes the table's usage from the PTO block the saved step names.
        /// </summary>
        public void RemoveOldUsage()
        {
            var block = FindPtoBlock(_motionStep.Pto);
            if (block != null && _assistant != null)
            {
                block.RemoveUsage(_assistant.GetUsage());
            }
        }

        /// <summary>
        /// Adds the table's usage to the PTO block this row holds and gives it the row's symbol.
        /// </summary>
        public void AddNewUsage()
        {
            var block = SelectedPto == null ? null : FindPtoBlock(SelectedPto.Address);
            if (block != null && _assistant != null)
            {
                var usage = _assistant.GetUsage();
                if (!block.Usages.Contains(usage))
                {
                    block.AddUsage(usage);
                }

                block.Symbol = Symbol;
            }
        }

        /// <summary>
        /// Writes the row into its step and marks it clean.
        /// </summary>
        public void SaveCurrentViewModel()
        {
            _motionStep.Step = Step;
            _motionStep.Type = PtoType;
            _motionStep.Pto = SelectedPto != null ? SelectedPto.Address : string.Empty;
            _motionStep.Pos = Pos;
            _motionStep.Distance = Distance;
            _motionStep.Vel = Vel;
            _motionStep.Acc = Acc;
            _motionStep.Dec = Dec;
            _motionStep.JerkRatio = JerkRatio;
            _motionStep.Next = NextStep;
            _motionStep.Event = Event;
            _motionStep.Delay = Delay;
            SetClean();
        }

        /// <summary>
        /// Reloads the row from its step and marks it clean.
        /// </summary>
        public void CleanCurrentViewModel()
        {
            _step = _motionStep.Step;
            _ptoType = _motionStep.Type;
            _pos = _motionStep.Pos;
            _distance = _motionStep.Distance;
            _vel = _motionStep.Vel;
            _acc = _motionStep.Acc;
            _dec = _motionStep.Dec;
            _jerkRatio = _motionStep.JerkRatio;
            _nextStep = _motionStep.Next;
            _event = _motionStep.Event;
            _delay = _motionStep.Delay;
            _hasSymbolUnicityError = false;

            _selectedPto = null;
            _symbol = string.Empty;
            if (_ptoType != MotionStepTypeEnum.None && !string.IsNullOrEmpty(_motionStep.Pto))
            {
                var block = FindPtoBlock(_motionStep.Pto);
                _selectedPto = new MotionTaskTablePtoViewModel
                {
                    Address = _motionStep.Pto,
                    Index = block != null ? block.Index : IndexOfAddress(_motionStep.Pto),
                    Symbol = block != null ? block.Symbol : string.Empty,
                    PtoType = _ptoType
                };
                _symbol = _selectedPto.Symbol;
            }

            SetClean();
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Gets the first error of the row's columns.
        /// </summary>
        public override string Error
        {
            get
            {
                return new[] { "Symbol", "Pos", "Distance", "Vel", "Acc", "Dec", "JerkRatio", "Delay" }
                    .Select(column => this[column])
                    .FirstOrDefault(error => !string.IsNullOrEmpty(error)) ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the error of one column: a symbol of wrong syntax or already held, or a value that
        /// is not an integer on a configured step.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Symbol":
                        if (!string.IsNullOrEmpty(_symbol))
                        {
                            if (!SymbolValidationHelper.IsValidSyntaxForSymbol(_symbol))
                            {
                                return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolInvalidSyntaxError, _symbol);
                            }

                            if (HasSymbolUnicityError)
                            {
                                return LocalizationResources.SymbolAlreadyExistingError;
                            }
                        }

                        return string.Empty;
                    case "Pos":
                        return IntegerError(_pos);
                    case "Distance":
                        return IntegerError(_distance);
                    case "Vel":
                        return IntegerError(_vel);
                    case "Acc":
                        return IntegerError(_acc);
                    case "Dec":
                        return IntegerError(_dec);
                    case "JerkRatio":
                        return IntegerError(_jerkRatio);
                    case "Delay":
                        return IntegerError(_delay);
                }

                return string.Empty;
            }
        }

        #endregion

        #region Private

        private string IntegerError(string value)
        {
            int number;
            if (PtoType == MotionStepTypeEnum.None || string.IsNullOrEmpty(value)
                || int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return string.Empty;
            }

            return LocalizationResources.InvalidValue;
        }

        private void ReleaseSelectedPto()
        {
            if (_selectedPto != null && _assistant != null && _ptoType != MotionStepTypeEnum.None)
            {
                _assistant.Deallocate(_ptoType, _selectedPto.Index);
            }

            _selectedPto = null;
            Symbol = string.Empty;
        }

        private static BasePlcObject FindPtoBlock(string address)
        {
            if (string.IsNullOrEmpty(address) || SoMachineBasicContext.Instance.PlcObjects == null)
            {
                return null;
            }

            return SoMachineBasicContext.Instance.PlcObjects.AllPlcObjects()
                .OfType<PtoFunctionBlockBase>()
                .FirstOrDefault(block => string.Equals(block.Address, address, StringComparison.OrdinalIgnoreCase));
        }

        private static int IndexOfAddress(string address)
        {
            var digits = new string(address.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            int index;
            return int.TryParse(digits, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) ? index : 0;
        }

        #endregion
    }
}
