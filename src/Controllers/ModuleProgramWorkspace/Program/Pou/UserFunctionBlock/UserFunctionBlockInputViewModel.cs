using System.Linq;

using Microsoft.Practices.ServiceLocation;

using JaldeMex.Automation.SoMachineBasic.Business.Controllers.Common;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunction;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Program.Pou.UserFunctionBlock
{
    /// <summary>
    /// Input pin model. It adds checks against the block's other pins, keywords and other user
    /// function block names.
    /// </summary>
    public class UserFunctionBlockInputViewModel : UserFunctionBlockIoViewModel
    {
        #region properties
        public UserDefineFunctionBlockInput UserFunctionBlockIo
        {
            get { return (UserDefineFunctionBlockInput)_userFunctionBlockIo; }
        }

        #endregion

        public UserFunctionBlockInputViewModel(UserFunctionBlockPouController userFunctionBlockController, UserDefineFunctionBlockInput userFunctionBlockInput)
            : base(userFunctionBlockController, userFunctionBlockInput)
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
                    // The base checks come first, so the uniqueness checks below can assume the
                    // name is non-empty, well formed and at most 12 characters.
                    if(!string.IsNullOrEmpty(errorMessage))
                        return errorMessage;


                    // validate the name is not already used by one of the outputs
                    var outputNames = _userFunctionBlockController.UserFunctionOutputs.Select(o => o.Name);
                    // Any output with the same name clashes, since an output can never be this
                    // input.
                    if(outputNames.Contains(Name))
                        return string.Format(LocalizationResources.UdfbOutputAlreadyUsed, Name);

                    // validate the name is not already used by one of the inputs
                    var inputNames = _userFunctionBlockController.UserFunctionInputs.Where(i => i.Index != Index).Select(o => o.Name);
                    if (inputNames.Contains(Name))
                        return string.Format(LocalizationResources.UdfbInputAlreadyUsed, Name);

                    // get the input name of the UDFB which is used
                    var functionBlockInput = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().GetFunctionBlockInput(_userFunctionBlockController.Pou);
                    // A name that already appears among the block's inputs or outputs is accepted
                    // right away, skipping the keyword and block-name checks below.
                    if (functionBlockInput.Contains(Name))
                        return string.Empty;

                    // get the outputs name of the UDFB which is used
                    var functionBlockOutput = ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().GetFunctionBlockOutput(_userFunctionBlockController.Pou);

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
                    // This check ignores case. Other checks compare the upper-case name exactly,
                    // with ordinal equality.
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
