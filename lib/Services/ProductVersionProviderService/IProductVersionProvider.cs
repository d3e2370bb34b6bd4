using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService
{
    /// <summary>
    /// Tells which controller families the installation deploys.
    /// </summary>
    public interface IProductVersionProvider
    {
        /// <summary>
        /// The families deployed, the main one first.
        /// </summary>
        IEnumerable<FamilyType> GetProductVersionsDeployed();
    }
}
