namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Kind of timer (%TM).
    /// </summary>
    public enum TimerTypeEnum
    {
        /// <summary>T o n.</summary>
        TON,

        /// <summary>T o f.</summary>
        TOF,

        /// <summary>T p.</summary>
        TP,

        /// <summary>Event.</summary>
        Event,

        /// <summary>Timeout.</summary>
        Timeout,

        /// <summary>Watchdog.</summary>
        Watchdog
    }
}
