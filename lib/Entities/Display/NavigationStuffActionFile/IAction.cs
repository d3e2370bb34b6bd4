namespace JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile
{
    /// <summary>
    /// What an event does: open a page (KP_Navigation) or call a function (KP_Function); the
    /// view models save it as their data object.
    /// </summary>
    public interface IAction : IDataObject
    {
    }
}
