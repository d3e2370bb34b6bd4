namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Error reported by a motion function block.
    /// </summary>
    public enum ErrorId
    {
        /// <summary>No error.</summary>
        NoError,

        /// <summary>Internal error.</summary>
        InternalError,

        /// <summary>Disabled axis.</summary>
        DisabledAxis,

        /// <summary>Hw position limit exceeded.</summary>
        HwPositionLimitExceeded,

        /// <summary>Position limit exceeded.</summary>
        PositionLimitExceeded,

        /// <summary>Sw position limit exceeded.</summary>
        SwPositionLimitExceeded,

        /// <summary>Invalid parameter.</summary>
        InvalidParameter,

        /// <summary>Axis not homed.</summary>
        AxisNotHomed
    }
}
