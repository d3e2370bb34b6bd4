namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator
{
    /// <summary>
    /// Result of the generation of a UMS file for the remote graphic terminal.
    /// </summary>
    public interface IUmsFileGenerationResult
    {
        /// <summary>
        /// Gets whether the file was generated.
        /// </summary>
        bool IsSucceeded { get; }

        /// <summary>
        /// Gets the content of the file.
        /// </summary>
        byte[] GetUmsData();
    }
}
