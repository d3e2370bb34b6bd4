/*
 * UDFB counterpart of the UDF conflict option. It formats the convert message with the existing
 * and new names and the use-existing message with only the existing name, then passes the
 * insertion order to the base.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class ConflictWithAnExistingUdfbOptionViewModel : ConflictWithAnExistingGenericFunctionPouOptionViewModel
    {
        public ConflictWithAnExistingUdfbOptionViewModel(string existingUdfbPouName, string newUdfbPouName, int insertionOrder) :
            base(existingUdfbPouName,
                 newUdfbPouName, 
                 insertionOrder, 
                 string.Format(LocalizationResources.ConvertImportedUdfbPouMessage, existingUdfbPouName, newUdfbPouName), 
                 string.Format(LocalizationResources.UseTheExistingUdfbPouConfigurationMessage, existingUdfbPouName))
        {
        }      
    }
}
