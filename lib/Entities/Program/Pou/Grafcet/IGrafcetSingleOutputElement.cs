namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A grafcet element linked to one element below.
    /// </summary>
    public interface IGrafcetSingleOutputElement : IGrafcetElement
    {
        /// <summary>Element linked below.</summary>
        new IGrafcetElement To { get; set; }
    }
}
