/*
 * Status change callback that receives only the sender, with no event data.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels.EntityViewModels
{
    public delegate void StatusChangedEventHandler(object sender);
}
