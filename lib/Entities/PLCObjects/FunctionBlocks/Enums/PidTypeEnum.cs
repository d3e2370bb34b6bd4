namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Kind of PID controller.
    /// </summary>
    public enum PidTypeEnum
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Pid.</summary>
        Pid,

        /// <summary>Pi.</summary>
        Pi,

        /// <summary>Pid a.</summary>
        PidA,

        /// <summary>Pid m.</summary>
        PidM,

        /// <summary>Pid r.</summary>
        PidR,

        /// <summary>Pid inverse.</summary>
        PidInverse,

        /// <summary>Pid autotuning.</summary>
        PidAutotuning,

        /// <summary>Auto tuning.</summary>
        AutoTuning,

        /// <summary>Auto tuning pid.</summary>
        AutoTuningPid,

        /// <summary>Loop.</summary>
        Loop,

        /// <summary>Observer only.</summary>
        ObserverOnly,

        /// <summary>Operation mode word.</summary>
        OperationModeWord,

        /// <summary>Standard time cycle.</summary>
        StandardTimeCycle
    }
}
