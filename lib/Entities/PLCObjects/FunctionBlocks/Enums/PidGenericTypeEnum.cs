namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Mode of a PID option (limits, manual mode, states …).
    /// </summary>
    public enum PidGenericTypeEnum
    {
        /// <summary>Off.</summary>
        Off,

        /// <summary>On.</summary>
        On,

        /// <summary>Controlled by d i.</summary>
        ControlledByDI,

        /// <summary>Management by bit.</summary>
        ManagementByBit,

        /// <summary>Bit.</summary>
        Bit,

        /// <summary>Auto.</summary>
        Auto,

        /// <summary>Dynamic.</summary>
        Dynamic,

        /// <summary>Inhib.</summary>
        Inhib,

        /// <summary>Deactivated.</summary>
        Deactivated,

        /// <summary>Disabled.</summary>
        Disabled
    }
}
