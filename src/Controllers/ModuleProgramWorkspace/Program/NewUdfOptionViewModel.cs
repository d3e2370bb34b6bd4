/*
 * Builds a UDF option for a POU without a conflict. Both texts are formatted with pouName, while
 * initialPouName is only stored. The second text comes from the message about removing UDF calls
 * from the program.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class NewUdfOptionViewModel : NewGenericFunctionPouOptionViewModel
    {
        public NewUdfOptionViewModel(string pouName, string initialPouName, int insertionOrder) : base(pouName,
                                                                                                       initialPouName,
                                                                                                       insertionOrder,
                                                string.Format(LocalizationResources.ImportUdfPouMessage, pouName),
                                                string.Format(LocalizationResources.RemoveAllUdfPouCallInProgramMessage, pouName)) {}
    }
}
