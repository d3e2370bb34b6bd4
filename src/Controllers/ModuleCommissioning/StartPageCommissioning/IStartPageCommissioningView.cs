/*
 * Defines the view that the start-page commissioning controller calls to get a project path,
 * report a failed open and ask which detected macro types to convert.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;
using JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.StartPageCommissioning
{
    public interface IStartPageCommissioningView : ICommonView
    {
        string GetProjectFilePath();
        void WarnThatProjectOpenFail();
        MacroConversionFlag AskMacroTypesAllowedToBeConverted(MacroConversionFlag detectedTypes);
    }
}
