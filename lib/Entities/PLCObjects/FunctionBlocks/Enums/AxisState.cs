namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// State of a motion axis (PLCopen state diagram).
    /// </summary>
    public enum AxisState
    {
        /// <summary>Disabled.</summary>
        Disabled,

        /// <summary>Standstill.</summary>
        Standstill,

        /// <summary>Homing.</summary>
        Homing,

        /// <summary>Discrete motion.</summary>
        DiscreteMotion,

        /// <summary>Continuous motion.</summary>
        ContinuousMotion,

        /// <summary>Synchronized motion.</summary>
        SynchronizedMotion,

        /// <summary>Stopping.</summary>
        Stopping,

        /// <summary>Error stop.</summary>
        ErrorStop
    }
}
