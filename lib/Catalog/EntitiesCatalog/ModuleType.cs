using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// An analog configuration module (operating mode) of a catalogue device: the channel types it offers.
    /// </summary>
    public class ModuleType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleType"/> class.
        /// </summary>
        public ModuleType()
        {
            Types = new Dictionary<string, ChannelType>();
        }

        /// <summary>Gets or sets the name of the module.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the value stored in the project for this module.</summary>
        public DynamiqueEnumType ValueModule { get; set; }

        /// <summary>Gets or sets whether the module configures inputs or outputs.</summary>
        public ModuleIOEnum Io { get; set; }

        /// <summary>Gets the channel types offered, by name.</summary>
        public Dictionary<string, ChannelType> Types { get; private set; }

        /// <summary>Gets or sets the name of the default channel type.</summary>
        public string DefaultTypeName { get; set; }
    }
}
