using System;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Reads a device from the catalogue file for a given catalogue version, without changing the catalogue loaded.
    /// The device is read again from the file, so the caller may change it freely.
    /// </summary>
    public class CatalogCustomService : ICatalogCustomService
    {
        private readonly ICatalogueService _catalogueService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogCustomService"/> class.
        /// </summary>
        /// <param name="catalogueService">The catalogue whose file is read.</param>
        public CatalogCustomService(ICatalogueService catalogueService)
        {
            _catalogueService = catalogueService;
        }

        /// <summary>
        /// Returns the device of a reference as the catalogue of a version describes it, or null when the reference is
        /// unknown or the device is not available at that catalogue version.
        /// </summary>
        public Device LoadCustomDevice(Version catalogVersion, string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }
            CatalogueReader catalogue = CatalogueReader.Read(Path.Combine(_catalogueService.ResourcePath, CatalogueService.CatalogueFileName));
            if (catalogVersion != null && catalogVersion > catalogue.Version)
            {
                return null;
            }
            return catalogue.Devices.FirstOrDefault(d => d.Reference == reference);
        }
    }
}
