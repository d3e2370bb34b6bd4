/*
 * Exposes two shared lookups that are resolved again on every read: the Prism event aggregator
 * from the service locator, and the management level of the project currently open in the
 * application context.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Tools
{
    internal static class DisplayHelper
    {
        public static IEventAggregator MessagingEventManager
        {
            get { return ServiceLocator.Current.GetInstance<IEventAggregator>(); }
        }

        public static ManagementLevel CurrentFunctionalLevel
        {
            get
            {
                return SoMachineBasicContext.Instance.CurrentProject.ManagementLevel;
            }
        }
    }
}
