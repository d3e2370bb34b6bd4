using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Engine;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels
{
    /// <summary>
    /// Ladder element which represents an 'Initialization of indexed user functions as block on Ladder'
    /// </summary>
    public class LadderInitIndexedUdfbViewModel : LadderElementViewModel
    {
        private readonly IInstructionParserEngine _instructionParserEngine;

        /// <summary>
        /// True only while registered with the parser. Cleared on unregistering, so repeated
        /// Disposing calls unregister only once.
        /// </summary>
        private bool _registerDisposingEvent;
        /// <summary>
        /// Initializes a new instance of the <see cref="LadderInitIndexedUdfbViewModel"/> class.
        /// </summary>
        /// <param name="entity">Ladder entity.</param>
        /// <param name="parentRung">Parent rung.</param>
        /// <param name="registerEvent">if set to <c>true</c> [register event].</param>
        public LadderInitIndexedUdfbViewModel(LadderEntity entity, IRungController parentRung, bool registerEvent = true)
            : base(entity, parentRung, registerEvent)
        {
            _registerDisposingEvent = registerEvent;
            // The parser is looked up only when registering, so _instructionParserEngine stays
            // null when registerEvent is false.
            if (_registerDisposingEvent)
            {
                // Get instruction parser instance
                _instructionParserEngine = ServiceLocator.Current.GetInstance<IInstructionParserEngine>();

                // Register ladder indexed UDFB element to receive update notification
                _instructionParserEngine.RegisterLadderInitIndexedUdfbViewModel(this);
            }
        }

        /// <summary>
        /// Provides the opportunity to cleanup resources
        /// </summary>
        public override void Disposing()
        {
            base.Disposing();

            if (_registerDisposingEvent)
            {
                // Unregister ladder indexed UDFB element
                _instructionParserEngine.UnregisterLadderInitIndexedUdfbViewModel(this);
                _registerDisposingEvent = false;
            }
        }

        /// <summary>
        /// Optional call to release "unmanaged" resources
        /// </summary>
        public override void Dispose()
        {
            // Dispose goes through Disposing, so callers that only dispose still unregister from
            // the parser.
            Disposing();
            base.Dispose();
        }
    }
}
