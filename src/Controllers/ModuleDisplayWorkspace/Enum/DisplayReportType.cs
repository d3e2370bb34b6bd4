/*
 * Lists the display report kinds, with GeneralProperties fixed at zero.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Enum
{
    public enum DisplayReportType
    {
        GeneralProperties = 0,
        Alarms,
        Pages,
        Labels
    }
}
