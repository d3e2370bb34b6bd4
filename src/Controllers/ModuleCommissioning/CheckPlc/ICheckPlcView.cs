using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.CheckPlc
{
    /// <summary>
    /// View of the PLC status panel: it only shows the common messages.
    /// </summary>
    public interface ICheckPlcView : ICommonView
    {
    }
}
