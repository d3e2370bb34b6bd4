using System;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// Reads a device of the catalogue for a given catalogue version, without changing the catalogue loaded.
    /// </summary>
    public interface ICatalogCustomService
    {
        /// <summary>Returns the device of a reference as the catalogue of a version describes it, or null.</summary>
        Device LoadCustomDevice(Version catalogVersion, string reference);
    }
}
