namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// A head of an I/O bus (a bus coupler seen by a scanner) that powers the modules behind it.
    /// </summary>
    public interface IIoBusManager
    {
        /// <summary>
        /// Gets the 5 V current the head can supply to its bus (mA).
        /// </summary>
        int Capacity5V { get; }

        /// <summary>
        /// Gets the 24 V current the head can supply to its bus (mA).
        /// </summary>
        int Capacity24V { get; }
    }
}
