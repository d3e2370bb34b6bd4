namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine
{
    /// <summary>
    /// Kind of device an I/O scanner scans.
    /// </summary>
    public enum IoScannerDeviceType
    {
        /// <summary>Unknown device.</summary>
        Unknown = 0,
        /// <summary>Generic device.</summary>
        Generic = 1,
        /// <summary>Drive device.</summary>
        Drive = 2,
        /// <summary>DriveInterface device.</summary>
        DriveInterface = 3,
        /// <summary>BusCoupler device.</summary>
        BusCoupler = 4,
        /// <summary>TWIDOBUSCOUPLER device.</summary>
        TWIDOBUSCOUPLER = 5,
        /// <summary>EtherNetIPBusCoupler device.</summary>
        EtherNetIPBusCoupler = 6,
        /// <summary>EtherNetIPDrive device.</summary>
        EtherNetIPDrive = 7,
        /// <summary>ChannelInterface device.</summary>
        ChannelInterface = 8,
        /// <summary>ExtensionDevice device.</summary>
        ExtensionDevice = 9,
        /// <summary>IOModule device.</summary>
        IOModule = 10,
        /// <summary>OtherDeviceType device.</summary>
        OtherDeviceType = 11,
        /// <summary>PreferredDevice device.</summary>
        PreferredDevice = 12,
        /// <summary>SERIALLINE device.</summary>
        SERIALLINE = 13,
        /// <summary>Serial line master device (the same as <see cref="SERIALLINE"/>).</summary>
        SERIALLINE_MASTER = SERIALLINE,
        /// <summary>SerialLineNimBaseDevice device.</summary>
        SerialLineNimBaseDevice = 14,
        /// <summary>TCP device.</summary>
        TCP = 15
    }
}
