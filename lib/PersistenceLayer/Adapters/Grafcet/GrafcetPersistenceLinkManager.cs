namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Adapters.Grafcet
{
    /// <summary>
    /// Shared by the Grafcet element adapters of one read, so their links can be rebuilt together.
    /// </summary>
    public class GrafcetPersistenceLinkManager
    {
    }
}
