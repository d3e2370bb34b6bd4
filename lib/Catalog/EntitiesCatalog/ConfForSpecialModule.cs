namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The particular configuration of a special module of the catalogue.
    /// </summary>
    public class ConfForSpecialModule
    {
        /// <summary>Gets or sets the operating-mode setting.</summary>
        public OperationModeSetting OperationModeSetting { get; set; }
    }
}
