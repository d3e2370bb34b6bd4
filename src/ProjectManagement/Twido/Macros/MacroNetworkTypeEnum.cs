/*
 * Lists the four networks a macro can target, numbered 0 to 3.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros
{
    public enum MacroNetworkTypeEnum
    {
        ModbusPort1 = 0,
        ModbusPort2 = 1,
        Ethernet = 2,
        CanOpen = 3
    }
}
