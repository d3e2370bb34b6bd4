using System;
using System.IO;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.CodeGeneratorService;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public partial class ConnectionController : BaseController<IModuleCommissioningView>
    {
        #region Upload

        /// <summary>
        /// The file that receives the application read from the controller; deleted once restored.
        /// </summary>
        private FileInfo tempFile;

        /// <summary>
        /// The result of the last transfer from the controller (its result holds what was read).
        /// </summary>
        private ActionResult uploadTask;

        /// <summary>
        /// Ends the transfer from the controller: on success the uploaded project is restored on the main
        /// thread, else the error is shown and the operation unlocked.
        /// </summary>
        private void BeginReadUploadCompleted(IAsyncResult asyncResult)
        {
            this.uploadTask = this._codeGeneratorService.EndPlcToPcTransfert(asyncResult);
            if (!this.uploadTask.Success)
            {
                AsyncHelper.TestActionResult(this.uploadTask);
                this.UnlockOperation(true);
                return;
            }

            this.tempFile = new FileInfo(Path.GetTempFileName());
            AsyncHelper.ExecuteActionInMainThread(this.CompleteUploadedProjectRestoration, true);
        }

        /// <summary>
        /// Shows the progress of an operation on the controller.
        /// </summary>
        /// <param name="progressPercentage">The progress, in percent.</param>
        /// <param name="increase">Whether the value is added to the current progress instead of replacing it.</param>
        private void RefreshUpload(float progressPercentage, bool increase)
        {
            this.UpdateProgress(new ProgressChangeEventArgs((int)progressPercentage, increase ? ProgressMode.Increase : ProgressMode.Replace));
        }

        #endregion
    }
}
