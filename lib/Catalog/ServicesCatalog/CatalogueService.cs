using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The hardware catalogue read from the catalogue file shipped beside the assembly (lib/Catalog/Catalogue.xml).
    /// No product family is activated by the catalogue: it holds no activation key.
    /// </summary>
    public class CatalogueService : ICatalogueService
    {
        #region Fields

        /// <summary>Name of the catalogue file in the resource folder.</summary>
        public const string CatalogueFileName = "Catalogue.xml";

        private readonly object _lock = new object();
        private readonly string _resourcePath;
        private readonly Dictionary<FamilyType, bool> _requestedActivations = new Dictionary<FamilyType, bool>();
        private CatalogueReader _catalogue;
        private Dictionary<string, Device> _devicesByReference;
        private Version _currentVersion;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogueService"/> class on the catalogue shipped beside the program.
        /// </summary>
        public CatalogueService()
            : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib", "Catalog"))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogueService"/> class on the catalogue of a folder.
        /// </summary>
        /// <param name="resourcePath">The folder holding the catalogue file and its resources.</param>
        public CatalogueService(string resourcePath)
        {
            _resourcePath = resourcePath;
            ReadCatalogue();
            _currentVersion = _catalogue.Version;
        }

        #endregion

        #region Properties

        /// <summary>Gets the version of the catalogue loaded.</summary>
        public Version CurrentVersion
        {
            get { return _currentVersion; }
        }

        /// <summary>Gets the folder holding the catalogue file and its resources.</summary>
        public string ResourcePath
        {
            get { return _resourcePath; }
        }

        #endregion

        #region Methods / Public

        /// <summary>Loads the catalogue for a catalogue version.</summary>
        public void LoadCatalog(Version version, bool forceReload)
        {
            lock (_lock)
            {
                if (forceReload || _catalogue == null)
                {
                    ReadCatalogue();
                }
                _currentVersion = version ?? _catalogue.Version;
            }
        }

        /// <summary>Returns the catalogue entry of a reference, or null.</summary>
        public Device GetCatalogueItem(string reference)
        {
            if (string.IsNullOrEmpty(reference))
            {
                return null;
            }
            Device device;
            return _devicesByReference.TryGetValue(reference, out device) ? device : null;
        }

        /// <summary>Returns every entry of the catalogue.</summary>
        public List<Device> GetCatalogueItems()
        {
            return _catalogue.Devices.ToList();
        }

        /// <summary>Returns the controllers of the catalogue.</summary>
        public List<Device> GetCatalogueCPUItems()
        {
            return _catalogue.Devices.Where(d => d.IsCpu() || d.IsXintuCpu()).ToList();
        }

        /// <summary>Returns the cartridges of the catalogue.</summary>
        public List<Device> GetCatalogueCartridgeItems()
        {
            return _catalogue.Devices.Where(d => d.IsCartridge()).ToList();
        }

        /// <summary>Returns the modems of the catalogue.</summary>
        public List<Device> GetCatalogueModemItems()
        {
            return _catalogue.Devices.Where(d => d.Kind == DeviceKind.Modem).ToList();
        }

        /// <summary>Returns the reference of the bus expander module.</summary>
        public string GetExpanderReference()
        {
            return _catalogue.ExpanderReference;
        }

        /// <summary>Returns the entries that replace a legacy reference.</summary>
        public List<Device> GetCatalogueTwidoItem(string twidoReference)
        {
            return _catalogue.Devices.Where(d => d.TwidoReferences.Contains(twidoReference)).ToList();
        }

        /// <summary>
        /// Returns the controllers that replace a legacy controller reference. With an Ethernet module in the legacy
        /// configuration the controllers with Ethernet come first; a legacy reference that no controller replaces is a
        /// hardware error.
        /// </summary>
        public List<Device> GetCatalogueTwidoItem(string twidoReference, bool containsEthernetModule, out bool isPowerSupplyIssue, out bool isHardwareError)
        {
            List<Device> controllers = GetCatalogueTwidoItem(twidoReference).Where(d => d.IsCpu()).ToList();
            isHardwareError = controllers.Count == 0;
            isPowerSupplyIssue = false;
            if (containsEthernetModule)
            {
                controllers = controllers.OrderByDescending(d => d.Details.ContainsKey("Ethernet") && d.Details["Ethernet"] == "true").ToList();
            }
            if (controllers.Count > 0)
            {
                // The legacy power supply is kept only when the replacing controller is supplied the same way.
                string legacySupply;
                string supply;
                Device first = controllers[0];
                if (first.Details.TryGetValue("TwidoPowerSupply", out legacySupply) && first.Details.TryGetValue("PowerSupply", out supply))
                {
                    isPowerSupplyIssue = !string.Equals(legacySupply, supply, StringComparison.Ordinal);
                }
            }
            return controllers;
        }

        /// <summary>Returns the I/O scanner devices of a configuration; each item's <c>Device</c> holds its attributes.</summary>
        public IEnumerable<dynamic> GetIoScannerDevices(DeviceSupportedConfiguration configuration)
        {
            var result = new List<dynamic>();
            foreach (ExpandoObject ioScannerDevice in _catalogue.IoScannerDevices)
            {
                var attributes = (IDictionary<string, object>)ioScannerDevice;
                object configurations;
                List<string> supported = attributes.TryGetValue("Configurations", out configurations)
                    ? ((string)configurations).Split(',').Select(c => c.Trim()).ToList()
                    : new List<string>();
                if (configuration == DeviceSupportedConfiguration.All || supported.Contains(DeviceSupportedConfiguration.All.ToString()) || supported.Contains(configuration.ToString()))
                {
                    dynamic item = new ExpandoObject();
                    item.Device = ioScannerDevice;
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>Returns the attributes of the I/O scanner device of a device type id, or null.</summary>
        public dynamic GetIoScannerDeviceFromDeviceTypeId(int deviceTypeId)
        {
            string id = deviceTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return _catalogue.IoScannerDevices.FirstOrDefault(d =>
            {
                object value;
                return ((IDictionary<string, object>)d).TryGetValue("DeviceTypeId", out value) && (string)value == id;
            });
        }

        /// <summary>
        /// Returns whether a product family is activated, and its activation key. The catalogue holds no key: no family
        /// is activated and the key is null, so no typed key matches it.
        /// </summary>
        public Tuple<bool, string> GetFamilyActivationInformations(FamilyType familyType)
        {
            return new Tuple<bool, string>(false, null);
        }

        /// <summary>
        /// Records a request to activate a product family. The request is kept, but activation still needs a valid key,
        /// which the catalogue does not hold.
        /// </summary>
        public void SaveActivationKey(FamilyType familyType)
        {
            lock (_lock)
            {
                _requestedActivations[familyType] = true;
            }
        }

        /// <summary>Records a request to remove the activation of a product family.</summary>
        public void ResetActivationKey(FamilyType familyType)
        {
            lock (_lock)
            {
                _requestedActivations[familyType] = false;
            }
        }

        #endregion

        #region Methods / Private

        private void ReadCatalogue()
        {
            CatalogueReader catalogue = CatalogueReader.Read(Path.Combine(_resourcePath, CatalogueFileName));
            var byReference = new Dictionary<string, Device>(StringComparer.Ordinal);
            foreach (Device device in catalogue.Devices)
            {
                byReference[device.Reference] = device;
            }
            _catalogue = catalogue;
            _devicesByReference = byReference;
        }

        #endregion
    }
}
