
using Microsoft.Practices.Prism.Events;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleReport
{
    /// <summary>
    /// Manages all interactions with the report view.
    /// </summary>
    public class ReportViewController : BaseController<IModuleReportView>
    {
        #region Properties
        /// <summary>
        /// Gets or sets the Current Report View Model
        /// </summary>
        public IDirtyViewModel CurrentReportViewModel { get; set; }
        #endregion

        #region Apply commands

        /// <summary>
        /// Applies changes.
        /// </summary>
        public void ApplyCommandExecute()
        {
        }

        /// <summary>
        /// Verifies whether the operation can be executed or not.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        public bool ApplyCommandCanExecute()
        {
            // Apply needs pending changes anywhere in the view model tree and a valid state; with
            // no view model set, the command stays disabled.
            return CurrentReportViewModel != null && CurrentReportViewModel.DeepDirty && CurrentReportViewModel.IsValid;
        }
        #endregion

        #region CancelCommand
        /// <summary>
        /// Cancels changes.
        /// </summary>
        public void CancelCommandExecute()
        {
            // Cleaning is skipped when nothing is dirty, matching CancelCommandCanExecute so a
            // direct call without changes does nothing.
            if (CurrentReportViewModel != null && CurrentReportViewModel.DeepDirty)
            {
                CurrentReportViewModel.CleanCurrentViewModel();
            }
        }

        /// <summary>
        /// Verifies whether the operation can be executed or not.
        /// </summary>
        /// <returns>True if the command can be executed.</returns>
        public bool CancelCommandCanExecute()
        {
            // Unlike apply, cancelling does not require the view model to be valid, so invalid
            // edits can still be discarded.
            return CurrentReportViewModel != null && CurrentReportViewModel.DeepDirty;
        }
        #endregion
    }
}
