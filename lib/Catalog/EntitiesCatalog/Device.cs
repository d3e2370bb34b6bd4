using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using JaldeMex.Automation.SoMachineBasic.Entities.CliCatalogEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// An entry of the hardware catalogue: a controller, cartridge, expansion module, bus coupler or modem.
    /// </summary>
    public class Device
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Device"/> class.
        /// </summary>
        public Device()
        {
            Informations = new DeviceInformations();
            Identification = new DeviceIdentification();
            Details = new Dictionary<string, string>(StringComparer.Ordinal);
            SupportedInputTypes = new List<DynamiqueEnumType>();
            SupportedOutputTypes = new List<DynamiqueEnumType>();
            SupportedInputScopes = new List<DynamiqueEnumType>();
            SupportedOutputScopes = new List<DynamiqueEnumType>();
            SupportedPolarizations = new List<DynamiqueEnumType>();
            SupportedPhysicalMediums = new List<DynamiqueEnumType>();
            SupportedModes = new List<DynamiqueEnumType>();
            DefaultSerialLineValues = new List<PropertyValueAccess>();
            SystemBitPrenaming = new Dictionary<string, IoPrenaming>();
            SystemWordPrenaming = new Dictionary<string, IoPrenaming>();
            DigitalInputPrenaming = new List<IoPrenaming>();
            DigitalOutputPrenaming = new List<IoPrenaming>();
            ConfigurationStructure = new DeviceConfigurationStructure();
            SystemObjectsReadOnly = new List<string>();
            AssociatedTemplates = new List<string>();
            Connectors = new List<Connector>();
            TwidoReferences = new List<string>();
            PtoMappings = new List<PulseTrainOutputMapping>();
        }

        #endregion

        #region Properties

        /// <summary>Gets or sets the reference of the device.</summary>
        public string Reference { get; set; }

        /// <summary>Gets or sets the kind of the device.</summary>
        public DeviceKind Kind { get; set; }

        /// <summary>Gets the descriptive informations of the device.</summary>
        public DeviceInformations Informations { get; private set; }

        /// <summary>Gets the identification of the device.</summary>
        public DeviceIdentification Identification { get; private set; }

        /// <summary>Gets the detail fields of the device (characteristics by name, as text).</summary>
        public Dictionary<string, string> Details { get; private set; }

        /// <summary>Gets or sets the range of functional levels supporting the device.</summary>
        public DeviceCatalogVersion CatalogVersion { get; set; }

        /// <summary>Gets or sets the analog configuration modules of the device.</summary>
        public ConfigurationMapping ConfigurationMapping { get; set; }

        /// <summary>Gets or sets the particular configuration of a special module.</summary>
        public ConfForSpecialModule ConfForSpecialModule { get; set; }

        /// <summary>Gets or sets the exceptions the device makes to its channel types and scopes.</summary>
        public CatalogExceptions CatalogException { get; set; }

        /// <summary>Gets the analog input types supported.</summary>
        public List<DynamiqueEnumType> SupportedInputTypes { get; private set; }

        /// <summary>Gets the analog output types supported.</summary>
        public List<DynamiqueEnumType> SupportedOutputTypes { get; private set; }

        /// <summary>Gets the analog input scopes supported.</summary>
        public List<DynamiqueEnumType> SupportedInputScopes { get; private set; }

        /// <summary>Gets the analog output scopes supported.</summary>
        public List<DynamiqueEnumType> SupportedOutputScopes { get; private set; }

        /// <summary>Gets the serial line polarizations supported.</summary>
        public List<DynamiqueEnumType> SupportedPolarizations { get; private set; }

        /// <summary>Gets the serial line physical mediums supported.</summary>
        public List<DynamiqueEnumType> SupportedPhysicalMediums { get; private set; }

        /// <summary>Gets the analog operating modes supported.</summary>
        public List<DynamiqueEnumType> SupportedModes { get; private set; }

        /// <summary>Gets the default serial line values the device imposes (name, value, access).</summary>
        public List<PropertyValueAccess> DefaultSerialLineValues { get; private set; }

        /// <summary>Gets the default symbols and comments of the system bits, by address.</summary>
        public Dictionary<string, IoPrenaming> SystemBitPrenaming { get; private set; }

        /// <summary>Gets the default symbols and comments of the system words, by address.</summary>
        public Dictionary<string, IoPrenaming> SystemWordPrenaming { get; private set; }

        /// <summary>Gets the default symbols and comments of the digital inputs, by channel index.</summary>
        public List<IoPrenaming> DigitalInputPrenaming { get; private set; }

        /// <summary>Gets the default symbols and comments of the digital outputs, by channel index.</summary>
        public List<IoPrenaming> DigitalOutputPrenaming { get; private set; }

        /// <summary>Gets or sets the prefix added to the default symbols of the device's channels.</summary>
        public string PrenamingSymbolPrefix { get; set; }

        /// <summary>Gets the configuration structure of the module as the controller's bus expects it.</summary>
        public DeviceConfigurationStructure ConfigurationStructure { get; private set; }

        /// <summary>Gets the addresses of the system objects that the program may not write.</summary>
        public List<string> SystemObjectsReadOnly { get; private set; }

        /// <summary>Gets the names of the sample projects associated with the device.</summary>
        public List<string> AssociatedTemplates { get; private set; }

        /// <summary>Gets the connectors of the device.</summary>
        public List<Connector> Connectors { get; private set; }

        /// <summary>Gets the legacy references that this device replaces when a legacy project is converted.</summary>
        public List<string> TwidoReferences { get; private set; }

        /// <summary>Gets the I/O mappings of the pulse generators of a controller, one for each generator and type.</summary>
        public List<PulseTrainOutputMapping> PtoMappings { get; private set; }

        #endregion

        #region Methods

        /// <summary>Returns true when the device is a controller of the main family.</summary>
        public bool IsCpu()
        {
            return Kind == DeviceKind.Cpu;
        }

        /// <summary>Returns true when the device is a controller of the second family.</summary>
        public bool IsXintuCpu()
        {
            return Kind == DeviceKind.XintuCpu;
        }

        /// <summary>Returns true when the device is a cartridge.</summary>
        public bool IsCartridge()
        {
            return Kind == DeviceKind.Cartridge;
        }

        /// <summary>Returns true when the device is a bus expander module.</summary>
        public bool IsExpander()
        {
            return Kind == DeviceKind.Expander;
        }

        /// <summary>Returns the number of serial lines of the device.</summary>
        public int GetSerialLineNumber()
        {
            string value;
            int number;
            if (Details.TryGetValue("SerialLines", out value) && int.TryParse(value, out number))
            {
                return number;
            }
            return 0;
        }

        #endregion
    }
}
