namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// How a motion block follows the one running before it (PLCopen).
    /// </summary>
    public enum BufferMode
    {
        /// <summary>Aborting.</summary>
        Aborting,

        /// <summary>Buffered.</summary>
        Buffered,

        /// <summary>Blending low.</summary>
        BlendingLow,

        /// <summary>Blending previous.</summary>
        BlendingPrevious,

        /// <summary>Blending next.</summary>
        BlendingNext,

        /// <summary>Blending high.</summary>
        BlendingHigh
    }
}
