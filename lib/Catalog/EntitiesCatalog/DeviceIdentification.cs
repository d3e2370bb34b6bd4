namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The identification of a catalogue device as reported by the hardware.
    /// </summary>
    public class DeviceIdentification
    {
        /// <summary>Gets or sets the identifier text (e.g. "101a 02" for a cartridge).</summary>
        public string Id { get; set; }
    }
}
