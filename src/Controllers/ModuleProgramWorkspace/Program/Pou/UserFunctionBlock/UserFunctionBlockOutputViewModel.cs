using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using System;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// Output pin model. It mirrors the input model, with the roles of inputs and outputs swapped
    /// in the uniqueness checks.
    /// </summary>
    public class UserFunctionBlockOutputViewModel : UserFunctionBlockIoViewModel
    {
        #region properties
        public UserDefineFunctionBlockOutput UserFunctionBlockIo
        {
            get { return (UserDefineFunctionBlockOutput)_userFunctionBlockIo; }
        }

        #endregion

        public UserFunctionBlockOutputViewModel(UserFunctionBlockPouController userFunctionBlockController, UserDefineFunctionBlockOutput userFunctionBlockOutput)
            : base(userFunctionBlockController, userFunctionBlockOutput)
        {
        }

        #region IDataErrorInfo
        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>
        /// An error message indicating what is wrong with this object. The default is an empty string ("").
        /// </returns>
        public override string this[string columnName]
        {
            get
            {
                if (columnName == "Name")
                {
                    // Validate the variable is not already used
                    string errorMessage = base["Name"];

                    // The base checks come first, so the comparisons below only see names that are
                    // well formed and at most 12 characters.
                    if (!string.IsNullOrEmpty(errorMessage))
                        return errorMessage;

                    // validate the name is not already used by one of the outputs
                    var outputNames = _userFunctionBlockController.UserFunctionOutputs.Where(o => o.Index != Index).Select(o => o.Name);

                    if (outputNames.Contains(Name))
                        return string.Format(LocalizationResources.UdfbOutputAlreadyUsed, Name);

                    // validate the name is not already used by one of the inputs
                    var inputNames = _userFunctionBlockController.UserFunctionInputs.Select(o => o.Name);
                    // Any input with the same name clashes, since an input can never be this
                    // output.
                    if (inputNames.Contains(Name))
                        return string.Format(LocalizationResources.UdfbInputAlreadyUsed, Name);

                    // get the outputs name of the UDFB which is used
                    var functionBlockInput = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().GetFunctionBlockOutput(_userFunctionBlockController.Pou);

                    // The variable names here are swapped relative to their contents, which hold
                    // outputs first and then inputs. Either match accepts the name and skips the
                    // remaining checks.
                    if (functionBlockInput.Contains(Name))
                        return string.Empty;

                    // get the input name of the UDFB which is used
                    var functionBlockOutput = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().GetFunctionBlockInput(_userFunctionBlockController.Pou);

                    if (functionBlockOutput.Contains(Name))
                        return string.Empty;

                    // get forbidden keyWord
                    var forbiddenKeyword =
                        ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().Keywords
                            .Except(_userFunctionBlockController.Pou.Inputs.Select(o => o.Name))
                            .Except(_userFunctionBlockController.Pou.Outputs.Select(o => o.Name));

                    if (forbiddenKeyword.Contains(Name))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError,
                            Name);
                    }

                    // a user function block name cannot be the name of another user function block.
                    var userFunctionBlockNames = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.SoftwareConfiguration.UserFunctionBlockPous.Select(userFunctionBlockPou => userFunctionBlockPou.Name);
                    // This comparison ignores case, unlike the exact comparisons with other pins
                    // above.
                    if (userFunctionBlockNames.Any(udfbName => string.Equals(udfbName, Name, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return string.Format(CultureInfo.CurrentCulture, LocalizationResources.SymbolKeyWordError,
                            Name);
                    }
                }

                return string.Empty;
            }
        }
        #endregion
    }
}
