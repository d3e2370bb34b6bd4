namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Homing method of a pulse output axis.
    /// </summary>
    public enum HomeMode
    {
        /// <summary>Position setting.</summary>
        PositionSetting,

        /// <summary>Long reference switch.</summary>
        LongReferenceSwitch,

        /// <summary>Long reference and index.</summary>
        LongReferenceAndIndex,

        /// <summary>Short reference reversal.</summary>
        ShortReferenceReversal,

        /// <summary>Short reference no reversal.</summary>
        ShortReferenceNoReversal,

        /// <summary>Captured cmpf indexing.</summary>
        CapturedCmpfIndexing,

        /// <summary>Z.</summary>
        Z
    }
}
