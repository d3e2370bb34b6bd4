using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common
{
    /// <summary>
    /// Contract for view models that can hold user entries not yet written back to the model.
    /// DeepDirty reports such entries, SaveCurrentViewModel writes them and CleanCurrentViewModel
    /// discards them.
    /// </summary>
    public interface IDirtyViewModel
    {
        /// <summary>
        ///  Property indicating if there is information entered but not applied by the user / 
        ///  Indicate if there is some end user entry set but not applied
        /// </summary>
        bool DeepDirty { get; }

        /// <summary>
        /// Save the current changes to Model part
        /// </summary>
        void SaveCurrentViewModel();

        /// <summary>
        /// Clean the current ViewModel entries that are not applied and not reported as valid
        /// </summary>
        void CleanCurrentViewModel();

        /// <summary>
        /// Indicate if the current viewModel is valid
        /// </summary>
        bool IsValid { get; }
    }
}
