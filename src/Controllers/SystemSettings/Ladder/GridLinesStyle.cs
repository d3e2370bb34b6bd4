/*
 * Enumerates three grid line drawing styles: dots, dashed lines and lines.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.SystemSettings.Ladder
{
    public enum GridLinesStyle
    {
        Dots,
        DashedLines,
        Lines
    }
}
