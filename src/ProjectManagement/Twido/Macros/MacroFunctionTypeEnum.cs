/*
 * Numbers the macro function kinds from 1 to 12, keeping 0 as NotAMacro so the enum's default
 * value is not a macro.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProjectManagement.Twido.Macros
{
    public enum MacroFunctionTypeEnum
    {
        NotAMacro = 0,
        CRd1B = 1,
        CRd1W = 2,
        CWr1B = 3,
        CWr1W = 4,
        CRdnW = 5,
        CWrnW = 6,
        DManager = 7,
        DRunFwd = 8,
        DRunRev = 9,
        DStop = 10,
        DSelectSpeed = 11,
        DClearErr = 12
    }
}
