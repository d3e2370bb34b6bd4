namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Monitoring
{
    /// <summary>
    /// Interace for the watchliste view
    /// </summary>
    public interface IWatchListView
    {
        /// <summary>
        /// Displays the trace view and highlights the selected item
        /// </summary>
        void OpenTraceView();
    }
}
