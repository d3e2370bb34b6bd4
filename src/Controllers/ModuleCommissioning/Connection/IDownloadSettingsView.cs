using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Download settings pop-up. Only closing it is added to the common message and question calls.
    /// </summary>
    public interface IDownloadSettingsView : ICommonView
    {
        /// <summary>
        /// Notifies the view that it must close
        /// </summary>
        void NotifyClosePopup();
    }
}
