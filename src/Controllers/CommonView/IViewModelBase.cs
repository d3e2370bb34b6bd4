using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.CommonView
{
    /// <summary>
    /// Common surface of view models built around one PLC object. T must derive from BasePlcObject,
    /// so BaseObject is always of that family.
    /// </summary>
    public interface IViewModelBase<T> where T : BasePlcObject
    {
        /// <summary>
        /// Return the baseObject (Module, BusCoupler variable, ...)for the current viewModel
        /// </summary>
        T BaseObject
        {
            get;
        }

        /// <summary>
        /// Retrieve the symbol of the model object 
        /// </summary>
        string Symbol
        {
            get;
            set;
        }

        /// <summary>
        /// Status for unicity of symbol;
        /// </summary>
        bool HasSymbolUnicityError
        {
            // Set from outside because symbol uniqueness can only be judged against the other
            // objects, not within one view model.
            get;
            set;
        }
    }
}
