namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// Transfer rate of an Ethernet port.
    /// </summary>
    public enum TransfertRates
    {
        /// <summary>Negotiated.</summary>
        Auto = 0,
        /// <summary>10 Mbit/s.</summary>
        Rate10 = 10,
        /// <summary>100 Mbit/s.</summary>
        Rate100 = 100
    }
}
