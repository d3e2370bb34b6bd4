using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.FirmwareUpdate
{
    /// <summary>
    /// Firmware update view. It only adds a file choice to the common message calls.
    /// </summary>
    public interface IFirmwareUpdateView : ICommonView
    {
        /// <summary>
        /// Gets a file path chosen by a user
        /// </summary>
        /// <returns>String with file path.</returns>
        String GetPathFileToOpen();
    }
}
