namespace JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog
{
    /// <summary>
    /// The input filter an analog channel type allows: whether it has one, its range and its default value.
    /// </summary>
    public class InputFiltering
    {
        /// <summary>
        /// Gets or sets whether the channel type has an input filter.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the smallest filter value.
        /// </summary>
        public int Minimum { get; set; }

        /// <summary>
        /// Gets or sets the largest filter value.
        /// </summary>
        public int Maximum { get; set; }

        /// <summary>
        /// Gets or sets the filter value given by default.
        /// </summary>
        public int DefaultValue { get; set; }
    }
}
