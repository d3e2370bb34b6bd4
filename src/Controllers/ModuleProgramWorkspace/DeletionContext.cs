/*
 * Gives the reason for a deletion; None is last, so the default value is RemoveRow.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public enum DeletionContext
    {
        RemoveRow,
        RemoveColumn,
        Paste,
        None
    }
}
