namespace JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog
{
    /// <summary>
    /// The settings service the hardware helpers resolve. The business layer calls no member of it.
    /// </summary>
    public interface ISettingsService
    {
    }
}
