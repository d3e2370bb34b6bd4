using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The exceptions a catalogue device makes to its channel types and scopes.
    /// </summary>
    public class CatalogExceptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogExceptions"/> class.
        /// </summary>
        public CatalogExceptions()
        {
            CustomExceptions = new List<CustomException>();
        }

        /// <summary>Gets the exceptions.</summary>
        public List<CustomException> CustomExceptions { get; private set; }
    }
}
