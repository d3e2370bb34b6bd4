/*
 * Presents a GrafcetStep through the shared data configuration base, passing true as the base
 * constructor's second argument, and adds no members of its own.
 */
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    public class GrafcetStepViewModel : DataConfigurationViewModelBase
    {
        public GrafcetStepViewModel(GrafcetStep grafcetStep): base(grafcetStep,true)
        {
        }
    }
}
