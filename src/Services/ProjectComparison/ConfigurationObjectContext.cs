/*
 * Holds plain data for project comparison. ConfigurationDatas keeps one name/value pair, and
 * ConfigurationObjectContext groups such pairs under an index. Dictionary subclasses group those
 * contexts, or ReportConfigurationDiff lists, by display report type or configuration view type.
 * HardwareObjectsConfiguration collects groupings for the CPU, numbered extensions, two-level bus
 * couplers and two cartridge slots, and HardwareObjectsDiff mirrors that shape for differences. No
 * comparison happens here; callers fill and read these collections.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum;
using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison
{
    using System.Collections.Generic;
    using Controllers.ModuleCompareProjects;
    using Controllers.ModuleHardwareTree;
    using Controllers.ModuleProgramWorkspace.Mapping;
    using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;

    public class ConfigurationDatas
    {
        public string ConfigurationString
        {
            // Joins name and value with one space. For example, name "Baud" and value "9600" give
            // "Baud 9600".
            get { return string.Format("{0} {1}", ConfigurationPropertyName, ConfigurationPropertyValue); }
        }
        public string ConfigurationPropertyName { get; private set; }
        public string ConfigurationPropertyValue { get; private set; }


        public ConfigurationDatas(string configurationPropertyName, string configurationPropertyValue)
        {
            ConfigurationPropertyValue = configurationPropertyValue;
            ConfigurationPropertyName = configurationPropertyName;
        }
        /// <summary>
        /// Chains to the two-argument constructor, with both name and value set to string.Empty.
        /// </summary>
        public ConfigurationDatas()
            : this(string.Empty, string.Empty)
        {
        }
    }
    public class ConfigurationObjectContext
    {
        public int Index { get; private set; }
        public IEnumerable<ConfigurationDatas> Configurations { get; private set; }

        public ConfigurationObjectContext(int index, IEnumerable<ConfigurationDatas> configurations)
        {
            Index = index;
            // The sequence reference is stored as passed, so later changes to the source
            // collection are seen through Configurations.
            Configurations = configurations;
        }
    }

    public class DisplayObjectsConfiguration : Dictionary<DisplayReportType, List<ConfigurationObjectContext>>
    {
    }

    public class DisplayObjectsDiff : Dictionary<DisplayReportType, List<ReportConfigurationDiff>>
    {
    }

    public class DeviceObjectsConfiguration : Dictionary<ConfigurationViewType, List<ConfigurationObjectContext>>
    {
    }

    public class DeviceObjectsDiff : Dictionary<ConfigurationViewType, List<ReportConfigurationDiff>>
    {
    }

    public class HardwareObjectsConfiguration
    {
        private readonly Dictionary<int, DeviceObjectsConfiguration> _extensionsConfiguration;
        /// <summary>
        /// Both the outer and inner keys are CompareProjectsType. Each AddBusCouplerConfiguration
        /// call adds one outer entry holding a whole inner dictionary.
        /// </summary>
        private readonly Dictionary<CompareProjectsType, Dictionary<CompareProjectsType, DeviceObjectsConfiguration>> _busCouplersConfiguration;
        private readonly Dictionary<ModuleHardwareTreeItemType, DeviceObjectsConfiguration> _cartridgesConfiguration;

        #region Properties
        public DeviceObjectsConfiguration CpuConfiguration { get; private set; }

        public Dictionary<int, DeviceObjectsConfiguration> ExtensionsConfiguration
        {
            get { return _extensionsConfiguration; }
        }
        public Dictionary<CompareProjectsType, Dictionary<CompareProjectsType, DeviceObjectsConfiguration>> BusCouplersConfiguration
        {
            get { return _busCouplersConfiguration; }
        }
        public Dictionary<ModuleHardwareTreeItemType, DeviceObjectsConfiguration> CartridgesConfiguration
        {
            get { return _cartridgesConfiguration; }
        }
        #endregion Properties

        /// <summary>
        /// The three collections start empty, so their read-only properties never return null.
        /// CpuConfiguration stays null until AddCpuConfiguration is called.
        /// </summary>
        public HardwareObjectsConfiguration()
        {
            _extensionsConfiguration = new Dictionary<int, DeviceObjectsConfiguration>();
            _busCouplersConfiguration = new Dictionary<CompareProjectsType, Dictionary<CompareProjectsType, DeviceObjectsConfiguration>>();
            _cartridgesConfiguration = new Dictionary<ModuleHardwareTreeItemType, DeviceObjectsConfiguration>();
        }

        /// <summary>
        /// Assigns rather than adds, so a second call replaces the earlier CPU configuration.
        /// </summary>
        public void AddCpuConfiguration(DeviceObjectsConfiguration configuration)
        {
            CpuConfiguration = configuration;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the index is already present, so each
        /// extension index can be added only once.
        /// </summary>
        public void AddExtensionConfiguration(int index, DeviceObjectsConfiguration configuration)
        {
            _extensionsConfiguration.Add(index, configuration);
        }

        public void AddBusCouplerConfiguration(CompareProjectsType index, Dictionary<CompareProjectsType, DeviceObjectsConfiguration> configuration)
        {
            _busCouplersConfiguration.Add(index, configuration);
        }

        /// <summary>
        /// A second call throws from Dictionary.Add, because the Cartridge1 key already exists. The
        /// same holds for Cartridge2 below.
        /// </summary>
        public void AddCartridge1Configuration(DeviceObjectsConfiguration configuration)
        {
            _cartridgesConfiguration.Add(ModuleHardwareTreeItemType.Cartridge1, configuration);
        }

        public void AddCartridge2Configuration(DeviceObjectsConfiguration configuration)
        {
            _cartridgesConfiguration.Add(ModuleHardwareTreeItemType.Cartridge2, configuration);
        }
    }

    public class HardwareObjectsDiff
    {
        /// <summary>
        /// Unlike the configuration class, the CPU diff is created in the constructor and has no
        /// setter, so callers fill it in place.
        /// </summary>
        private readonly DeviceObjectsDiff _cpuConfiguration;
        private readonly Dictionary<int, DeviceObjectsDiff> _extensionsConfiguration;
        private readonly Dictionary<CompareProjectsType, Dictionary<CompareProjectsType, DeviceObjectsDiff>> _busCouplersConfigurationConfiguration;
        private readonly Dictionary<ModuleHardwareTreeItemType, DeviceObjectsDiff> _cartridgesConfiguration;

        #region Properties
        public DeviceObjectsDiff CpuConfiguration
        {
            get { return _cpuConfiguration; }
        }

        public Dictionary<int, DeviceObjectsDiff> ExtensionsConfiguration
        {
            get { return _extensionsConfiguration; }
        }

        public Dictionary<ModuleHardwareTreeItemType, DeviceObjectsDiff> CartridgesConfiguration
        {
            get { return _cartridgesConfiguration; }
        }

        public Dictionary<CompareProjectsType, Dictionary<CompareProjectsType, DeviceObjectsDiff>> BusCouplersConfiguration
        {
            get { return _busCouplersConfigurationConfiguration; }
        } 
        #endregion Properties

        public HardwareObjectsDiff()
        {
            _cpuConfiguration = new DeviceObjectsDiff();
            _extensionsConfiguration = new Dictionary<int, DeviceObjectsDiff>();
            _cartridgesConfiguration = new Dictionary<ModuleHardwareTreeItemType, DeviceObjectsDiff>();
            _busCouplersConfigurationConfiguration = new Dictionary<CompareProjectsType, Dictionary<CompareProjectsType, DeviceObjectsDiff>>();
        }
    }

    /// <summary>
    /// Keyed by program tree item type, with one list of IL line differences for each key.
    /// </summary>
    public class IlLinesDiff : Dictionary<ProgramTreeItemType, List<ReportIlLineDiff>>
    {
    }
}
