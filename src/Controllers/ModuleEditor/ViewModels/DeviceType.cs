/*
 * Lists the device kinds, including shadow cartridges and modules and a bus coupler.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public enum DeviceType
    {
        Cpu,
        Cartridge,
        Module,
        ShadowCartridge,
        ShadowModule,
        BusCoupler
    }
}
