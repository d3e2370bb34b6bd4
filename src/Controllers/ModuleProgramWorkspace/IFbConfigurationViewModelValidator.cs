using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
 
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    public interface IFbConfigurationViewModelValidator
    {
        /// <summary>
        /// Gets the FbConfigurationViewModel for this validator
        /// </summary>
        IFbConfigurationViewModel FbConfigurationViewModel { get; }

        /// <summary>
        /// Indicates whether the module can be kept or not if parameters are set from the module editor
        /// Some conditions can be verified
        /// </summary>
        /// <param name="functionBlockToValidate"></param>
        /// <param name="parameterName"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        bool IsParameterValid(IFunctionBlock functionBlockToValidate, string parameterName, out List<FbConfigurationValidationError> errors);

        /// <summary>
        /// Checks the whole configuration; the errors are returned through the out list.
        /// </summary>
        bool IsConfigurationValid(out List<FbConfigurationValidationError> errors);
    }
}
