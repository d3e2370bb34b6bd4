/*
 * Builds a UDF conflict option. The create-new text is formatted with both the existing and the
 * new name, the keep-existing text with the existing name alone, and the insertion order is passed
 * through unchanged.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class ConflictWithAnExistingUdfOptionViewModel : ConflictWithAnExistingGenericFunctionPouOptionViewModel
    {
        public ConflictWithAnExistingUdfOptionViewModel(string existingUdfPouName, string newUdfPouName, int insertionOrder) :
            base(existingUdfPouName,
                 newUdfPouName,
                 insertionOrder,
                 string.Format(LocalizationResources.ConvertImportedUdfPouMessage, existingUdfPouName, newUdfPouName),
                 string.Format(LocalizationResources.UseTheExistingUdfPouConfigurationMessage, existingUdfPouName))
        {
        }
    }
}
