using System.Globalization;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// Used for all loops or conditions
    /// </summary>
    public abstract class LadderLoopOrConditionsViewModel : DeviceBasedLadderElementViewModel
    {
        private LoopsOrConditionsValidationState _validationState;

        /// <summary>
        /// Instruction parser engine used for device-based element registration
        /// </summary>
        private readonly IInstructionParserEngine _instructionParserEngine;

        /// <summary>
        /// Event registration requirement
        /// </summary>
        private bool _registerDisposingEvent;

        #region public accessors

        /// <summary>
        /// Gets/sets a value specifying if the loop/condition operator is valid. (syntax and so on...)
        /// </summary>
        public LoopsOrConditionsValidationState ValidationState
        {
            get
            {
                return _validationState;
            }
            set
            {
                // Notify only on a real change, so bindings are not refreshed when the state is
                // reassigned to the same value.
                if (_validationState != value)
                {
                    _validationState = value;
                    // Notify the view of the new validation state
                    OnPropertyChanged("ValidationState");
                    OnPropertyChanged("IsDescriptorValid");
                }

                // Raised even when the state is unchanged, so the message is re-read after each
                // validation pass.
                OnPropertyChanged("DescriptorErrorMessage");
            }
        }

        /// <summary>
        /// True only in the Valid state; every other state, including those without a custom
        /// message, counts as invalid.
        /// </summary>
        public bool IsDescriptorValid
        {
            get
            {
                return _validationState == LoopsOrConditionsValidationState.Valid;
            }
        }

        /// <summary>
        /// Gets the error message matching the current validation state.
        /// </summary>
        public override string DescriptorErrorMessage
        {
            get
            {
                var ladderElementValidationState = _validationState;
                // Render custom explanatory error message
                switch (ladderElementValidationState)
                {
                    // States without a custom message fall back to the message of the base
                    // element.
                    default:
                        return base.DescriptorErrorMessage;
                    // An invalid descriptor names the descriptor; the out-of-bound message is
                    // formatted with the label limitation constant.
                    case LoopsOrConditionsValidationState.InvalidDescriptor:
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LadderInvalidDescriptor, Descriptor);
                    case LoopsOrConditionsValidationState.OutOfBoundIndexError:
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.OutOfBoundIndexError, PlcObjectLimitationConstants.AllLabelsLimitation);
                    case LoopsOrConditionsValidationState.FunctionnalLevelError:
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.LoopCondFunctionnalLevelError);
                }
            }
        }

        #endregion

        /// <summary>
        /// Clones pass false for registerEvent, so only the instance living in the rung registers
        /// with the parser engine. The engine field stays null otherwise.
        /// </summary>
        protected LadderLoopOrConditionsViewModel(LadderEntity entity, IRungController parentRung, bool registerEvent = true)
            : base(entity, parentRung, registerEvent)
        {
            _registerDisposingEvent = registerEvent;

            // The same flag later decides whether Disposing unregisters. Registration and
            // unregistration therefore always come in pairs.
            if (_registerDisposingEvent)
            {
                _instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();
                _instructionParserEngine.RegisterLadderLoopOrConditionsViewModel(this);
            }
        }

        #region public methods

        public override void Disposing()
        {
            base.Disposing();

            if (_registerDisposingEvent)
            {
                // Unregister from the instruction parser engine
                _instructionParserEngine.UnregisterLadderLoopOrConditionsViewModel(this);
                // Clearing the flag makes later calls to Disposing or Dispose skip the
                // unregistration, so the engine is never unregistered twice.
                _registerDisposingEvent = false;
            }
        }

        /// <summary>
        /// Unregister from the instruction parser engine and dispose
        /// </summary>
        public override void Dispose()
        {
            // Unregistration runs before the base dispose tears the element down.
            Disposing();
            base.Dispose();
        }

        #endregion
    }
}
