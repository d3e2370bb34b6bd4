namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder
{
    /// <summary>
    /// Mark left on a ladder cell by the IL to ladder conversion.
    /// </summary>
    public enum ConversionFlag
    {
        /// <summary>None.</summary>
        None = 0,
        /// <summary>MarginRight.</summary>
        MarginRight = 1,
        /// <summary>Id.</summary>
        Id = 2
    }
}
