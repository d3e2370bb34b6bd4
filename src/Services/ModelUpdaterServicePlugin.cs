using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    /// <summary>
    /// Gives the model updaters registered with the services.
    /// </summary>
    public class ModelUpdaterServicePlugin
    {
        /// <summary>
        /// Gets the registered model updaters.
        /// </summary>
        public IEnumerable<IModelUpdaterService> Services
        {
            get { yield return ServiceLocator.Current.GetInstance<IModelUpdaterService>(); }
        }
    }
}
