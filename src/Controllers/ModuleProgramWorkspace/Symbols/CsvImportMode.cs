using JaldeMex.Automation.SoMachineBasic.Business.Attributes;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Symbols
{
    /// <summary>
    /// Output in file generation
    /// </summary>
    public enum CsvImportMode
    {
        /// <summary>
        /// Delta output (Vsocfg file)
        /// </summary>
        [LocalizableDescription("DeltaMode", typeof(LocalizationResources))]
        Delta,

        /// <summary>
        /// Full output (Csv file)
        /// </summary>
        [LocalizableDescription("FullMode", typeof(LocalizationResources))]
        Full
    }
}
