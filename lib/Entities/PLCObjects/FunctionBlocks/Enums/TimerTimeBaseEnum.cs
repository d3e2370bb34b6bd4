namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums
{
    /// <summary>
    /// Time base of a timer.
    /// </summary>
    public enum TimerTimeBaseEnum
    {
        /// <summary>Ms1.</summary>
        ms1,

        /// <summary>Ms; same as ms1.</summary>
        Ms = ms1,

        /// <summary>Ms10.</summary>
        ms10,

        /// <summary>Ms100.</summary>
        ms100,

        /// <summary>S1.</summary>
        s1,

        /// <summary>M1.</summary>
        m1
    }
}
