namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// A connector of a catalogue device.
    /// </summary>
    public class Connector
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Connector"/> class.
        /// </summary>
        public Connector()
        {
            HostParameterSet = new ParameterSet();
        }

        /// <summary>Gets or sets the name of the connector.</summary>
        public string Name { get; set; }

        /// <summary>Gets the parameters given to the host.</summary>
        public ParameterSet HostParameterSet { get; private set; }
    }
}
