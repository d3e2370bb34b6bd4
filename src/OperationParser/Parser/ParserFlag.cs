namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    /// <summary>
    /// The parser can be call in different context 
    /// </summary>
    public enum ParserFlag
    {
        /// <summary>
        /// For general programming
        /// </summary>
        BuildAll = 0,

        /// <summary>
        /// For temporary address calculation
        /// </summary>
        BuildTempAddress = 1,

        /// <summary>
        ///  Keep instructions' decomposition. For instance "a := b + 1e-2" is decomposed into two instructions "TempAddress := 1e-2" where  "a := b + TempAddress"
        /// </summary>
        KeepDecomposition = 2,
    }
}
