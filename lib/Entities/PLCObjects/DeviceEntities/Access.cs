namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// Whether the user may change a value.
    /// </summary>
    public enum Access
    {
        /// <summary>The value may be changed.</summary>
        ReadWrite = 0,
        /// <summary>The value is shown only.</summary>
        ReadOnly = 1,
        /// <summary>The value is shown only.</summary>
        Read = ReadOnly
    }
}
