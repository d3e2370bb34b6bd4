using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Model updater of the ladder rungs changed online.
    /// </summary>
    public interface ILadderRungModelUpdater : IModelUpdaterService
    {
        /// <summary>
        /// Gets the rungs (POU id, rung id) changed online and accepted by the controller.
        /// </summary>
        ICollection<Tuple<Guid, Guid>> RungsOnLocalModifications { get; }
    }
}
