namespace JaldeMex.Automation.SoMachineBasic.Common.CommonResources
{
    /// <summary>
    /// The time base of the trace.
    /// </summary>
    public enum TraceTimeBaseEnum
    {
        /// <summary>1 µs.</summary>
        Microsecond1 = 0,
        /// <summary>100 ms.</summary>
        TraceTimeBase100ms = 1
    }
}
