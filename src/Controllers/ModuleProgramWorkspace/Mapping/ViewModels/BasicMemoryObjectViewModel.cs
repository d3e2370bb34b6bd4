using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Row of an object whose only editable fields are its symbol and comment (shift bit
    /// registers, step counters, fast counters, system bits and words, status words, drives).
    /// </summary>
    public class BasicMemoryObjectViewModel : DataConfigurationViewModelBase
    {
        /// <summary>
        /// Creates the row of the given object.
        /// </summary>
        public BasicMemoryObjectViewModel(BasePlcObject basePlcObject)
            : base(basePlcObject, true)
        {
        }
    }
}
