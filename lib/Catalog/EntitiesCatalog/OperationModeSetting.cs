using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The operating-mode parameters of a special module: parameter name to the channel type or scope name it requires.
    /// </summary>
    public class OperationModeSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationModeSetting"/> class.
        /// </summary>
        public OperationModeSetting()
        {
            Parameters = new Dictionary<string, string>();
        }

        /// <summary>Gets the parameters.</summary>
        public Dictionary<string, string> Parameters { get; private set; }
    }
}
