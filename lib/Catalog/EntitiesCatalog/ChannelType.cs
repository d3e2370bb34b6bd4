using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// One type of analog channel of a module (voltage, current, temperature …), with its scopes and samplings.
    /// </summary>
    public class ChannelType
    {
        /// <summary>
        /// The name of the type in the catalogue.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value the configuration stores for this type.
        /// </summary>
        public DynamiqueEnumType ValueType { get; set; }

        /// <summary>
        /// The name of the scope chosen by default.
        /// </summary>
        public string DefaultScopeName { get; set; }

        /// <summary>
        /// The name of the sampling chosen by default.
        /// </summary>
        public string DefaultSamplingName { get; set; }

        /// <summary>
        /// The scopes of the type, by name.
        /// </summary>
        public Dictionary<string, Scope> Scopes { get; set; }

        /// <summary>
        /// The samplings of the type, by name.
        /// </summary>
        public Dictionary<string, Sampling> Samplings { get; set; }

        /// <summary>
        /// The input filter the type allows (none when the catalogue gives no filter).
        /// </summary>
        public InputFiltering InputFiltering { get; set; } = new InputFiltering();

        /// <summary>
        /// The number of the type (that of <see cref="ValueType"/>).
        /// </summary>
        public int Value
        {
            get { return ValueType != null ? ValueType.Value : 0; }
        }
    }
}
