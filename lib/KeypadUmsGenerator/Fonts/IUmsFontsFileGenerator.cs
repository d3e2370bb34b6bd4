namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Fonts
{
    /// <summary>
    /// Generates the UMS file holding the characters the terminal must be able to draw.
    /// </summary>
    public interface IUmsFontsFileGenerator
    {
        /// <summary>
        /// Gives the characters to write, the version and whether the basic ASCII characters are added.
        /// </summary>
        void Initialize(char[] characters, int version, bool includeAscii);

        /// <summary>
        /// Generates the file; with <paramref name="withHeader"/> the file starts with its header.
        /// </summary>
        IUmsFileGenerationResult Generate(bool withHeader);
    }
}
