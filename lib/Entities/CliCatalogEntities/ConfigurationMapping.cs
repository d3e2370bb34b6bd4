using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Entities.CliCatalogEntities
{
    /// <summary>
    /// The analog configuration modules of a catalogue device and the default input and output module names.
    /// </summary>
    public class ConfigurationMapping
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationMapping"/> class.
        /// </summary>
        public ConfigurationMapping()
        {
            Modules = new Dictionary<string, ModuleType>();
        }

        /// <summary>Gets the modules, by name.</summary>
        public Dictionary<string, ModuleType> Modules { get; private set; }

        /// <summary>Gets or sets the name of the module used by default for the inputs.</summary>
        public string DefaultInputModuleName { get; set; }

        /// <summary>Gets or sets the name of the module used by default for the outputs.</summary>
        public string DefaultOutputModuleName { get; set; }
    }
}
