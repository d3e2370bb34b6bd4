using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace
{
    /// <summary>
    /// Checks the parameters of a function block configuration view model against the limits each
    /// parameter of the block gives.
    /// </summary>
    public class FbConfigurationViewModelValidatorBase : IFbConfigurationViewModelValidator
    {
        /// <summary>
        /// Creates the validator of the given view model.
        /// </summary>
        public FbConfigurationViewModelValidatorBase(IFbConfigurationViewModel fbConfigurationViewModel)
        {
            FbConfigurationViewModel = fbConfigurationViewModel;
        }

        /// <summary>
        /// Gets the view model checked.
        /// </summary>
        public IFbConfigurationViewModel FbConfigurationViewModel { get; private set; }

        /// <summary>
        /// Checks the value of one parameter (named by its value property) of the given block.
        /// </summary>
        public virtual bool IsParameterValid(IFunctionBlock functionBlockToValidate, string parameterName, out List<FbConfigurationValidationError> errors)
        {
            errors = new List<FbConfigurationValidationError>();
            IFunctionBlockParameterElement parameter = functionBlockToValidate == null ? null : functionBlockToValidate.GetParameterByValuePropertyName(parameterName);
            if (parameter != null)
            {
                AddErrors(functionBlockToValidate, parameter, errors);
            }
            return errors.Count == 0;
        }

        /// <summary>
        /// Checks every parameter of the block as the view model would write it.
        /// </summary>
        public virtual bool IsConfigurationValid(out List<FbConfigurationValidationError> errors)
        {
            errors = new List<FbConfigurationValidationError>();
            IFunctionBlock functionBlock = FbConfigurationViewModel.VirtualizeCurrentFunctionBlock();
            if (functionBlock != null)
            {
                foreach (IFunctionBlockParameterElement parameter in functionBlock.Parameters.OfType<IFunctionBlockParameterElement>())
                {
                    AddErrors(functionBlock, parameter, errors);
                }
            }
            return errors.Count == 0;
        }

        private static void AddErrors(IFunctionBlock functionBlock, IFunctionBlockParameterElement parameter, List<FbConfigurationValidationError> errors)
        {
            List<string> messages;
            if (!parameter.IsValueValid(functionBlock, parameter.Value, out messages, false))
            {
                if (messages == null || messages.Count == 0)
                {
                    messages = new List<string> { string.Empty };
                }
                errors.AddRange(messages.Select(m => new FbConfigurationValidationError(functionBlock, parameter, m)));
            }
        }
    }
}
