using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Events
{
    /// <summary>
    /// Event arguments triggered when an action is to be performed on a Grafcet element
    /// </summary>
    [Serializable]
    public class GrafcetElementActionEventArgs : EventArgs
    {
        /// <summary>
        /// The <see cref="IGrafcetElement"/> associated with the current action
        /// </summary>
        private readonly IGrafcetElement _grafcetElement;

        /// <summary>
        /// Gets the <see cref="IGrafcetElement"/> associated with the current action
        /// </summary>
        public IGrafcetElement GrafcetElement
        {
            // Read-only so handlers all see the same element.
            get { return _grafcetElement; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GrafcetElementActionEventArgs" /> class
        /// </summary>
        /// <param name="grafcetElement">The model of the action to be performed</param>
        public GrafcetElementActionEventArgs(IGrafcetElement grafcetElement)
        {
            // No null check; null is stored as given.
            _grafcetElement = grafcetElement;
        }
    }
}
