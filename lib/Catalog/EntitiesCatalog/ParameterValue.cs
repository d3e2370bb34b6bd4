namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// A value of a connector parameter of a catalogue device.
    /// </summary>
    public class ParameterValue
    {
        /// <summary>Gets or sets the text of the value.</summary>
        public string Text { get; set; }
    }
}
