namespace JaldeMex.Automation.SoMachineBasic.Common.CommonCore
{
    /// <summary>
    /// A view model whose changes are saved or dropped as a whole.
    /// </summary>
    public interface IDirtyViewModel
    {
        /// <summary>
        /// Saves the changes of the view model when it is valid.
        /// </summary>
        void SaveCurrentViewModel();

        /// <summary>
        /// Drops the unsaved state of the view model.
        /// </summary>
        void CleanCurrentViewModel();
    }
}
