namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.Tokenizer
{
    /// <summary>
    /// Separators of the IL text the program conversion reads and writes.
    /// </summary>
    public static class ConversionConstants
    {
        /// <summary>
        /// Ends a rung label in IL ("%L3:").
        /// </summary>
        public const string Colon = ":";
    }
}
