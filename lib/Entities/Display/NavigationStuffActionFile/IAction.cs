namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// What an event does: open a page (KP_Navigation) or call a function (KP_Function).
    /// </summary>
    public interface IAction
    {
    }
}
