namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// Direction of an analog configuration module of a catalogue device.
    /// </summary>
    public enum ModuleIOEnum
    {
        /// <summary>Analog inputs.</summary>
        ai = 0,

        /// <summary>Analog outputs.</summary>
        aq = 1
    }
}
