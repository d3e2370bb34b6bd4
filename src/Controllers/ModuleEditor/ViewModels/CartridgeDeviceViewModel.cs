/*
 * Wraps a cartridge for the module editor, either around a real cartridge object or, with no
 * arguments, as a ShadowCartridge placeholder with no underlying object.
 */
#region Using Directives

using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

#endregion

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public class CartridgeDeviceViewModel : HardwareDeviceViewModel<DeviceObject>
    {
        public CartridgeDeviceViewModel(CartridgeObject cartridge)
            : base(DeviceType.Cartridge, cartridge)
        {
        }

        public CartridgeDeviceViewModel()
            : base(DeviceType.ShadowCartridge)
        {
        }
    }
}
