namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A grafcet element linked to one element above.
    /// </summary>
    public interface IGrafcetSingleInputElement : IGrafcetElement
    {
        /// <summary>Element linked above.</summary>
        new IGrafcetElement From { get; set; }
    }
}
