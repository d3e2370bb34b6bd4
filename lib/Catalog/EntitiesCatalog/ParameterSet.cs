using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The parameters a connector of a catalogue device gives its host.
    /// </summary>
    public class ParameterSet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterSet"/> class.
        /// </summary>
        public ParameterSet()
        {
            Parameters = new List<Parameter>();
        }

        /// <summary>Gets the parameters.</summary>
        public List<Parameter> Parameters { get; private set; }
    }
}
