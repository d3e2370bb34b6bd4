namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.RtcTimeManagement
{
    /// <summary>
    /// Where the date and time written to the controller's clock come from.
    /// </summary>
    public enum AutomaticTypeEnum
    {
        /// <summary>The date and time the user enters.</summary>
        Manual = 0,

        /// <summary>The PC's date and time.</summary>
        Auto = 1
    }
}
