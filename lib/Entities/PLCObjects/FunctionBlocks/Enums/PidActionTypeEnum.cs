namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Direction of action of a PID controller.
    /// </summary>
    public enum PidActionTypeEnum
    {
        /// <summary>Standard.</summary>
        Standard,

        /// <summary>Inverse.</summary>
        Inverse,

        /// <summary>Controlled by d i.</summary>
        ControlledByDI,

        /// <summary>Management by bit.</summary>
        ManagementByBit,

        /// <summary>Input hardware.</summary>
        InputHardware,

        /// <summary>Outputs greather than setpoint.</summary>
        OutputsGreatherThanSetpoint,

        /// <summary>Outputs less than setpoint.</summary>
        OutputsLessThanSetpoint
    }
}
