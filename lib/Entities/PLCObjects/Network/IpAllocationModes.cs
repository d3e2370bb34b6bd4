namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// How an Ethernet port gets its IP address.
    /// </summary>
    public enum IpAllocationModes
    {
        /// <summary>Fixed address.</summary>
        Fixe = 0,
        /// <summary>Fixed address.</summary>
        Static = Fixe,
        /// <summary>Fixed address.</summary>
        Manual = Fixe,
        /// <summary>From a DHCP server.</summary>
        DHCP = 1,
        /// <summary>From a DHCP server.</summary>
        Dhcp = DHCP,
        /// <summary>From a BOOTP server.</summary>
        BOOTP = 2,
        /// <summary>From a BOOTP server.</summary>
        BootP = BOOTP,
        /// <summary>From a BOOTP server.</summary>
        Bootp = BOOTP
    }
}
