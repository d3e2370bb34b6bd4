namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Kind of step of a motion task table.
    /// </summary>
    public enum MotionStepTypeEnum
    {
        /// <summary>None.</summary>
        None,

        /// <summary>I d l e.</summary>
        IDLE,

        /// <summary>Move absolute.</summary>
        MoveAbsolute,

        /// <summary>Move relative.</summary>
        MoveRelative,

        /// <summary>Move additive.</summary>
        MoveAdditive,

        /// <summary>Move velocity.</summary>
        MoveVelocity,

        /// <summary>Move velocity to zero.</summary>
        MoveVelocityToZero,

        /// <summary>Go to velocity.</summary>
        GoToVelocity,

        /// <summary>Go to zero.</summary>
        GoToZero,

        /// <summary>Move.</summary>
        Move,

        /// <summary>Halt.</summary>
        Halt,

        /// <summary>Set position.</summary>
        SetPosition,

        /// <summary>Wait.</summary>
        Wait,

        /// <summary>Unsupported.</summary>
        Unsupported
    }
}
