using System.ComponentModel;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// Special rising/falling detection view model
    /// </summary>
    public class LadderRisingOrFallingViewModel : DeviceBasedLadderElementViewModel
    {
        /// <summary>
        /// Handler the rising/falling element registers with
        /// </summary>
        private readonly IRisingFallingHandler _risingFallingHandler;

        public override bool IsRisingFalling { get { return true; } }

        public bool IsRising
        {
            get { return ElementType == ProgramElementTypes.Rising; }
        }

        public bool IsFalling
        {
            get { return ElementType == ProgramElementTypes.Falling; }
        }

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entity">Model of the view model</param>
        /// <param name="parentRung">Rung containing this viewmodel</param>
        /// <param name="registerEvent">If the element should be registered in the rising/falling handler</param>
        public LadderRisingOrFallingViewModel(LadderEntity entity, IRungController parentRung, bool registerEvent = true)
            : base(entity, parentRung, registerEvent)
        {
            // The handler is resolved for every instance, clones included, because Dispose may use
            // it. Registration itself depends on _register.
            _risingFallingHandler = ServiceLocator.Current.GetInstance<IRisingFallingHandler>();

            if (_register)
            {
                // Registration is deferred to the IsFloating change, so a floating element that
                // has not been dropped is not registered yet.
                PropertyChanged += OnPropertyChanged;
            }
        }

        /// <summary>
        /// Event fired when the Ladder viewmodel has changed
        /// </summary>
        /// <param name="sender">Sender of the event. In this case, equals to "this"</param>
        /// <param name="propertyChangedEventArgs">Arguments of the event, with the name of the updated property </param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Once the element is no longer floating, it is registered in the rising/falling handler
            if (propertyChangedEventArgs.PropertyName.Equals("IsFloating") && !IsFloating && _register)
            {
                // This runs on each change of IsFloating to false, not only the first one.
                _risingFallingHandler.RegisterLadderViewModel(this);
            }
        }
        #endregion

        #region methods
        public override LadderElementViewModel Clone()
        {
            return Clone(Entity.Clone());
        }

        public override LadderElementViewModel CloneStrictly()
        {
            return Clone(new LadderEntity(Entity.Clone(), Entity.Id));
        }

        protected override LadderElementViewModel Clone(LadderEntity ladderEntity)
        {
            // The clone is built with registration off. Setting IsFloating in the initializer
            // therefore never registers it with the handler.
            return new LadderRisingOrFallingViewModel(ladderEntity, null, false)
            {
                IsSelected = IsSelected,
                IsMultiSelected = IsMultiSelected,
                IsFloating = IsFloating,
                Connections = Connections,
                ValidationState = ValidationState,
                ReportFootnote = ReportFootnote,
            };
        }


        /// <summary>
        /// Called when the Viewmodel is disposed
        /// </summary>
        public override void Dispose()
        {
            // The base dispose runs first. Then the handler registration and the event hookup are
            // undone, only for instances that made them.
            base.Dispose();

            if (_register)
            {
                // Remove the registration in the rising/falling handler and the event
                _risingFallingHandler.UnregisterLadderViewModel(this);
                PropertyChanged -= OnPropertyChanged;
            }
        }

        #endregion
    }
}
