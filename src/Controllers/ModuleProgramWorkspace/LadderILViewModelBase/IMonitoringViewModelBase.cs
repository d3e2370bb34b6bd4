using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.LadderILViewModelBase
{
    /// <summary>
    /// Common interface for Il and Ld language viewmodel
    /// </summary>
    public interface IMonitoringViewModelBase
    {
        /// <summary>
        /// Gets monitored object view model
        /// </summary>
        IEnumerable<MonitoredObjectViewModel> MonitoredObjects { get; }

        /// <summary>
        /// Tells if the this language object should be subscribed into the monitored objects list
        /// </summary>
        bool SubscribeMonitoredObjects { get; }
    }
}
