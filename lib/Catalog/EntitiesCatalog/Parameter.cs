namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// A parameter of a connector of a catalogue device (e.g. a modem's initialization command).
    /// </summary>
    public class Parameter
    {
        /// <summary>Gets or sets the name of the parameter.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the default value of the parameter.</summary>
        public ParameterValue Default { get; set; }
    }
}
