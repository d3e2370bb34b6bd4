namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums
{
    /// <summary>
    /// Output mode of a pulse train output.
    /// </summary>
    public enum PtoOutputMode
    {
        /// <summary>PulseDirection.</summary>
        PulseDirection = 0,
        /// <summary>PulseDirection.</summary>
        PTO = PulseDirection,
        /// <summary>PulseDirection.</summary>
        Default = PulseDirection,
        /// <summary>CWCCW.</summary>
        CWCCW = 1,
        /// <summary>CWCCW.</summary>
        Cwccw = CWCCW,
        /// <summary>CWCCW.</summary>
        ClockWiseCounterClockWise = CWCCW
    }
}
