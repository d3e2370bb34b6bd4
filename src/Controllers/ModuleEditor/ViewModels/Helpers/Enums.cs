/*
 * Internal three-state settings, Never, ToBeDetermined or Always, for I/O editability and
 * availability.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.Helpers
{
    enum IoEditable
    {
        Never,
        ToBeDetermined,
        Always
    }

    enum IoAvailability
    {
        Never,
        ToBeDetermined,
        Always
    }
}
