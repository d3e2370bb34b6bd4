using JaldeMex.Automation.SoMachineBasic.Business.Attributes;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Available codepage for file format
    /// </summary>
    public enum CsvCodepage
    {
        /// <summary>
        /// Unicode file format
        /// </summary>
        [LocalizableDescription("UnicodeCodepage", typeof(LocalizationResources))]
        Unicode,

        /// <summary>
        /// Ansi file format
        /// </summary>
        [LocalizableDescription("AnsiCodepage", typeof(LocalizationResources))]
        Ansi
    }
}
