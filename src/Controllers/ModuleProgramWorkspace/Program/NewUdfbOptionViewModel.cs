/*
 * Same as the UDF variant but with UDFB messages: the import text and the text about removing UDFB
 * instances are both formatted with pouName.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class NewUdfbOptionViewModel : NewGenericFunctionPouOptionViewModel
    {
        public NewUdfbOptionViewModel(string pouName, string initialPouName, int insertionOrder) : base(pouName, initialPouName, insertionOrder, 
                                                string.Format(LocalizationResources.ImportUdfbPouMessage, pouName),
                                                string.Format(LocalizationResources.RemoveAllUdfbPouInstanceInProgramMessage, pouName)) {}        
    }
}
