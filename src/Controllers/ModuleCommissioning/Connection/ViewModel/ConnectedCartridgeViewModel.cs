/*
 * A connected device of the cartridge type, whose Name is built from the cartridge name format and
 * the given index.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel
{
    public class ConnectedCartridgeViewModel : ConnectedDeviceViewModel
    {
        #region Ctor

        public ConnectedCartridgeViewModel(int index)
            : base(DeviceType.Cartridge, index)
        {
        }

        #endregion
    }
}
