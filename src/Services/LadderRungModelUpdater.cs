using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Records the ladder rungs changed online, and forgets those of a POU whose change was refused.
    /// </summary>
    public class LadderRungModelUpdater : ILadderRungModelUpdater
    {
        private readonly List<Tuple<Guid, Guid>> _rungsOnLocalModifications = new List<Tuple<Guid, Guid>>();

        /// <summary>
        /// Gets the rungs (POU id, rung id) changed online and accepted by the controller.
        /// </summary>
        public ICollection<Tuple<Guid, Guid>> RungsOnLocalModifications
        {
            get { return _rungsOnLocalModifications; }
        }

        /// <summary>
        /// Forgets the rungs of the POU recorded as changed online.
        /// </summary>
        public void UndoLocally(Guid pouId)
        {
            _rungsOnLocalModifications.RemoveAll(rung => rung.Item1 == pouId);
        }
    }
}
