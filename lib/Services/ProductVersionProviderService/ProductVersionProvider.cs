using System.Collections.Generic;
using System.Configuration;

namespace JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService
{
    /// <summary>
    /// Reads the deployed families from the application settings: a family is deployed where the
    /// installation names its default controller.
    /// </summary>
    public class ProductVersionProvider : IProductVersionProvider
    {
        /// <summary>
        /// The families deployed, the main one first.
        /// </summary>
        public IEnumerable<FamilyType> GetProductVersionsDeployed()
        {
            var families = new List<FamilyType>();
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultM221CPUReference"]))
            {
                families.Add(FamilyType.Magelis);
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultXintuCPUReference"]))
            {
                families.Add(FamilyType.Xintu);
            }
            return families;
        }
    }
}
