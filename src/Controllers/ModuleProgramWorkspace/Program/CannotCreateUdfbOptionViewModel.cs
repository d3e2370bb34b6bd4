/*
 * Reports that the named UDFB POU cannot be imported. It formats the UDFB-specific localized
 * message with the name and passes both to the base.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class CannotCreateUdfbOptionViewModel : CannotCreateGenericFunctionPouOptionViewModel
    {
        public CannotCreateUdfbOptionViewModel(string udfbPouName) : base(udfbPouName, 
                                                                          string.Format(LocalizationResources.UdfbPouImportImpossibleMessage, udfbPouName)) {}
    }
}
