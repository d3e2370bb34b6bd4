namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A grafcet element placed in a cell of the chart (step or transition).
    /// </summary>
    public interface IGrafcetStaticElement : IGrafcetElement
    {
        /// <summary>Row of the element.</summary>
        int Row { get; set; }

        /// <summary>Column of the element.</summary>
        int Column { get; set; }
    }
}
