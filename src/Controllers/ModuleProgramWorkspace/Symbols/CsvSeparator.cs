using JaldeMex.Automation.SoMachineBasic.Business.Attributes;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Available separator in csv file
    /// </summary>
    public enum CsvSeparator
    {
        /// <summary>
        /// Csv file with semicolon separator
        /// </summary>
        [LocalizableDescription("SemicolonSeparator", typeof(LocalizationResources))]
        Semicolon,

        /// <summary>
        /// Csv file with comma separator
        /// </summary>
        [LocalizableDescription("CommaSeparator", typeof(LocalizationResources))]
        Comma
    }
}
