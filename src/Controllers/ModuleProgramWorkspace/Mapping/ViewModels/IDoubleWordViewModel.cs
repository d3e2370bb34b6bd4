using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Interface for DoubleWordViewModel
    /// </summary>
    public interface IDoubleWordViewModel : IDataConfigurationViewModel
    {
        /// <summary>
        /// Sets the double value
        /// </summary>
        /// <param name="doubleValue">Value in integer</param>
        void SetDoubleValue(int doubleValue);

        /// <summary>
        /// Gets Non null value of double value
        /// </summary>
        int NonNullableValue { get; }
    }
}
