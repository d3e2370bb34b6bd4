namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// Frame format of an Ethernet port.
    /// </summary>
    public enum EthernetProtocols
    {
        /// <summary>Ethernet II.</summary>
        Ethernet = 0,
        /// <summary>IEEE 802.3.</summary>
        Ieee8023 = 1
    }
}
