namespace JaldeMex.Automation.SoMachineBasic.Services.ProductVersionProviderService
{
    /// <summary>
    /// The controller families a product installation may deploy.
    /// </summary>
    public enum FamilyType
    {
        /// <summary>No family.</summary>
        None = 0,

        /// <summary>The micro controller family.</summary>
        MicroSeries = 1,

        /// <summary>The family deployed with the default controller of the settings.</summary>
        Magelis = 2,

        /// <summary>The family of the other default controller of the settings.</summary>
        Xintu = 3
    }
}
