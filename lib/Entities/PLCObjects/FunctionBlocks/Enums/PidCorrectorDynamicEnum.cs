namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Dynamic of the corrector set by auto-tuning.
    /// </summary>
    public enum PidCorrectorDynamicEnum
    {
        /// <summary>Disable.</summary>
        Disable,

        /// <summary>Slow.</summary>
        Slow,

        /// <summary>Medium.</summary>
        Medium,

        /// <summary>Fast.</summary>
        Fast,

        /// <summary>Adapt.</summary>
        Adapt,

        /// <summary>Word.</summary>
        Word
    }
}
