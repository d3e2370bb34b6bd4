namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The settings service registered for <see cref="ISettingsService"/>, so that resolving it succeeds.
    /// </summary>
    public class SettingsService : ISettingsService
    {
    }
}
