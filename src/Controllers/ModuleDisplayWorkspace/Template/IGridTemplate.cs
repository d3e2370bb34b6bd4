namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.Template
{
    /// <summary>
    /// The IGridTemplate interface
    /// Implement by all Grid controllers in order to make refresh
    /// </summary>
    public interface IGridTemplate
    {
        /// <summary>
        /// Called to make a grid controller redraw its content.
        /// </summary>
        void RefreshGrid();
    }
}
