/*
 * Lists the remote server device kinds: generic, drive or predefined.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    public enum RemoteServerDeviceType
    {
        GenericDevice,
        DriveDevice,
        PredefinedDevice
    }
}
