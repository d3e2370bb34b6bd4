using System;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.MemoryManagement
{
    /// <summary>
    /// Interface between presenters and views of the Memory management module.
    /// </summary>
    public interface IMemoryManagementView : ICommonView
    {
        /// <summary>
        /// Get the selected folder
        /// </summary>
        /// <returns></returns>
        String GetFolder();

        /// <summary>
        /// Get the selected source file
        /// </summary>
        /// <returns></returns>
        String GetSourceFile(string filter);

        /// <summary>
        /// Get the selected firmware file
        /// </summary>
        /// <returns></returns>
        String GetFirmwareFile();

        /// <summary>
        /// Show last report
        /// </summary>
        /// <param name="file">Report file path</param>
        void ShowReport(String file = "");

        /// <summary>
        /// Hide the memory view.
        /// </summary>
        void CloseView();
    }
}
