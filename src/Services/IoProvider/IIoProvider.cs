using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider
{
    /// <summary>
    /// Supplies I/O that counting, pulse and positioning objects can be assigned.
    /// </summary>
    public interface IIoProvider
    {
        Type GetProviderType { get; }

        /// <summary>
        /// Maps each object to the I/O it may be assigned; rebuilt by UpdateIoMapping.
        /// </summary>
        Dictionary<BasePlcObject, IEnumerable<AssignedIo>> AssignableIos { get; }

        /// <summary>
        /// Flat list of every assignment across objects.
        /// </summary>
        List<AssignedIo> AllAssignedIos { get; }

        /// <summary>
        /// Remove all existing IO assignments (in PULSE, COUNT, POSITION)
        /// </summary>
        void ClearExixstingUsages();

        /// <summary>
        /// Stops listening to changes of assignable I/O.
        /// </summary>
        void UnSubscribeAssignableIo();

        /// <summary>
        /// Rebuild AssignableIOs for each HC, PULSE, COUNT, and POSITION
        /// </summary>
        void UpdateIoMapping();

        /// <summary>
        /// Mark the assigned IOs as used
        /// </summary>
        void UpdateIoUsage();

        /// <summary>
        /// Check that the assigned IOs are up to date, remove them otherwise
        /// </summary>
        void CheckConsistency();

        /// <summary>
        /// Get the AssignedIo instance with this id.
        /// </summary>
        /// <returns>The AssignedIO instance.</returns>
        AssignedIo GetAssignedIo(BasePlcObject pulseGenerator, string assignedIoId);
    }
}
