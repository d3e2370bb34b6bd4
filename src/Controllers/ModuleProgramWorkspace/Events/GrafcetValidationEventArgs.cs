using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Debug;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    /// <summary>
    /// Event arguments triggered when a validation is occurring in the grafcet diagram
    /// </summary>
    [Serializable]
    public class GrafcetValidationEventArgs : EventArgs
    {
        #region FIELDS

        /// <summary>
        /// The debug messages by the grafcet elements
        /// </summary>
        private readonly List<DebugMessageViewModelBase> _debugMessages;

        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Gets the debug messages by the grafcet elements
        /// </summary>
        public IList<DebugMessageViewModelBase> DebugMessages
        {
            // Exposes the live list, so every handler can append its messages to the same
            // collection.
            get { return _debugMessages; }
        }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="GrafcetValidationEventArgs" /> class
        /// </summary>
        public GrafcetValidationEventArgs()
        {
            // Starts empty, so handlers can add messages without a null check.
            _debugMessages = new List<DebugMessageViewModelBase>();
        }

        #endregion CONSTRUCTORS
    }
}
