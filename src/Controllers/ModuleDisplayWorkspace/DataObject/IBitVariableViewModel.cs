using JaldeMex.Automation.SoMachineBasic.Entities.Display.NavigationStuffActionFile;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleDisplayWorkspace.DataObject
{
    /// <summary>
    /// Moves one bit variable between view model and model, loaded from a KP_DataObject and saved
    /// back.
    /// </summary>
    public interface IBitVariableViewModel
    {
        /// <summary>
        /// Save current viewModel data to model object
        /// !! return top base class to allow inherited class to return derived datatype
        /// </summary>
        /// <returns></returns>
        IDataObject SaveToModel();

        /// <summary>
        /// Load data from the model object to the current viewModel
        /// </summary>
        void LoadFromModel(KP_DataObject kpDataObject);
    }
}
