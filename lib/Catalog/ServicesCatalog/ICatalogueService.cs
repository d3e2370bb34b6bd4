using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The hardware catalogue: the devices a project may use, their characteristics and the product activation state.
    /// </summary>
    public interface ICatalogueService
    {
        /// <summary>Gets the version of the catalogue loaded.</summary>
        Version CurrentVersion { get; }

        /// <summary>Gets the folder holding the catalogue file and its resources (images, descriptions).</summary>
        string ResourcePath { get; }

        /// <summary>Loads the catalogue for a catalogue version.</summary>
        /// <param name="version">The catalogue version.</param>
        /// <param name="forceReload">True to read the catalogue file again even if this version is loaded.</param>
        void LoadCatalog(Version version, bool forceReload);

        /// <summary>Returns the catalogue entry of a reference, or null when the catalogue has none.</summary>
        Device GetCatalogueItem(string reference);

        /// <summary>Returns every entry of the catalogue.</summary>
        List<Device> GetCatalogueItems();

        /// <summary>Returns the controllers of the catalogue.</summary>
        List<Device> GetCatalogueCPUItems();

        /// <summary>Returns the cartridges of the catalogue.</summary>
        List<Device> GetCatalogueCartridgeItems();

        /// <summary>Returns the modems of the catalogue.</summary>
        List<Device> GetCatalogueModemItems();

        /// <summary>Returns the reference of the bus expander module.</summary>
        string GetExpanderReference();

        /// <summary>Returns the entries that replace a legacy reference.</summary>
        List<Device> GetCatalogueTwidoItem(string twidoReference);

        /// <summary>
        /// Returns the controllers that replace a legacy controller reference, those with Ethernet first when the
        /// legacy configuration has an Ethernet module.
        /// </summary>
        List<Device> GetCatalogueTwidoItem(string twidoReference, bool containsEthernetModule, out bool isPowerSupplyIssue, out bool isHardwareError);

        /// <summary>Returns the I/O scanner devices of a configuration; each item's <c>Device</c> holds its attributes.</summary>
        IEnumerable<dynamic> GetIoScannerDevices(DeviceSupportedConfiguration configuration);

        /// <summary>Returns the attributes of the I/O scanner device of a device type id, or null.</summary>
        dynamic GetIoScannerDeviceFromDeviceTypeId(int deviceTypeId);

        /// <summary>Returns whether a product family is activated, and its activation key.</summary>
        Tuple<bool, string> GetFamilyActivationInformations(FamilyType familyType);

        /// <summary>Records the activation of a product family.</summary>
        void SaveActivationKey(FamilyType familyType);

        /// <summary>Records the removal of the activation of a product family.</summary>
        void ResetActivationKey(FamilyType familyType);
    }
}
