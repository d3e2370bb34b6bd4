/*
 * Reports that the named UDF POU cannot be imported. It formats the UDF-specific localized message
 * with the name and passes both to the base.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program
{
    public class CannotCreateUdfOptionViewModel : CannotCreateGenericFunctionPouOptionViewModel
    {
        public CannotCreateUdfOptionViewModel(string udfPouName) : base(udfPouName, 
                                                                          string.Format(LocalizationResources.UdfPouImportImpossibleMessage, udfPouName)) {}
    }
}
