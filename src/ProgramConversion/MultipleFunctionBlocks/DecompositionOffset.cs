/*
 * Holds two settable integer counts: how many columns and rows were added.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion.MultipleFunctionBlocks
{
    public class DecompositionOffset
    {
        public int ColumnAdded { get; set; }
        public int RowAdded { get; set; }
    }
}
