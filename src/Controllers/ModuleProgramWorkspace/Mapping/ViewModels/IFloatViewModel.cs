using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Mapping.ViewModels
{
    /// <summary>
    /// Interface for FloatViewModel
    /// </summary>
    public interface IFloatViewModel : IDataConfigurationViewModel
    {
        /// <summary>
        /// Sets the float value
        /// </summary>
        /// <param name="floatValue">Value in float</param>
        void SetFloatValue(float floatValue);

        /// <summary>
        /// Gets Non null value of float value
        /// </summary>
        float NonNullableValue { get; }
    }
}
