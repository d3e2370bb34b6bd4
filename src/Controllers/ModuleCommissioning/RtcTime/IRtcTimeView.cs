using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.RtcTime
{
    /// <summary>
    /// View of the controller clock (RTC) panel: it only shows the common messages.
    /// </summary>
    public interface IRtcTimeView : ICommonView
    {
    }
}
