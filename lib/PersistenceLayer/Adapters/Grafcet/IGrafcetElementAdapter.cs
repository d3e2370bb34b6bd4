namespace JaldeMex.Automation.SoMachineBasic.PersistenceLayer.Adapters.Grafcet
{
    /// <summary>
    /// Adapter of a Grafcet element, whose links to the other elements are rebuilt once every element
    /// pasted or loaded together has been read.
    /// </summary>
    public interface IGrafcetElementAdapter : ITypeSerializerAdapter
    {
        /// <summary>
        /// Gets or sets the link manager shared by the elements read together.
        /// </summary>
        GrafcetPersistenceLinkManager LinkManager { get; set; }

        /// <summary>
        /// Rebuilds the links of the element read.
        /// </summary>
        void BuildLinks();
    }
}
