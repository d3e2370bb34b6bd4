namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramConversion
{
    /// <summary>
    /// Tracks the space a rung layout uses while converting: branch columns, instruction rows, and
    /// whether the previous row is connected.
    /// </summary>
    public class StackHelper
    {
        /// <summary>
        /// Number of columns used for branch of rung
        /// </summary>
        public int StackColumn { get; set; }

        /// <summary>
        /// Number of rows used to add ilmultiops ( LD, \n, AND %I*.0 , )
        /// </summary>
        public int StackRow { get; set; }

        /// <summary>
        /// True if the rung connects the row of previous element
        /// </summary>
        public bool MppReached { get; set; }
    }
}
