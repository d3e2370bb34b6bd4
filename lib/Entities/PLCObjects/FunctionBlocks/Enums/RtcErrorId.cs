namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Error reported by the clock function block.
    /// </summary>
    public enum RtcErrorId
    {
        /// <summary>No error.</summary>
        NoError,

        /// <summary>Invalid date.</summary>
        InvalidDate,

        /// <summary>Invalid time.</summary>
        InvalidTime,

        /// <summary>Rtc missing.</summary>
        RtcMissing
    }
}
