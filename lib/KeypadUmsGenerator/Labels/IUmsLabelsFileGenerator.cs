using JaldeMex.Automation.SoMachineBasic.Entities.Display.UserLabels;

namespace JaldeMex.Automation.SoMachineBasic.KeypadUmsGenerator.Labels
{
    /// <summary>
    /// Generates the UMS file holding the user labels of the terminal.
    /// </summary>
    public interface IUmsLabelsFileGenerator
    {
        /// <summary>
        /// Gives the labels to write, the labels version and whether only activated languages are written.
        /// </summary>
        void Initialize(DisplayUserLabelsConfiguration configuration, int version, bool activatedLanguagesOnly);

        /// <summary>
        /// Generates the file; with <paramref name="withHeader"/> the file starts with its header.
        /// </summary>
        IUmsFileGenerationResult Generate(bool withHeader);
    }
}
