namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Condition that starts the next step of a motion task table.
    /// </summary>
    public enum MotionStepNextEnum
    {
        /// <summary>No event.</summary>
        NoEvent,

        /// <summary>Blending.</summary>
        Blending,

        /// <summary>Delay.</summary>
        Delay,

        /// <summary>Input event.</summary>
        InputEvent,

        /// <summary>Evt time out.</summary>
        EvtTimeOut,

        /// <summary>Evt time out inside.</summary>
        EvtTimeOutInside,

        /// <summary>Wheel stop.</summary>
        WheelStop
    }
}
