using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties
{
    /// <summary>
    /// Interface for modpe properties view
    /// </summary>
    public interface IModulePropertiesView
    {
        /// <summary>
        /// Ask to user if changes need to be apllied
        /// </summary>
        void AskApplyChanges();

        /// <summary>
        /// Alert user the confirmation password is wrong
        /// </summary>
        void AlertBadPasswordConfirmation();

        /// <summary>
        /// Displays password size expression
        /// </summary>
        /// <param name="minLenght">minimum paswword size</param>
        /// <param name="maxLenght">max password size</param>
        void AlertBadPasswordExpression(int minLenght, int maxLenght);

        /// <summary>
        /// Ask the password
        /// </summary>
        /// <returns>boolean, true if password is valid</returns>
        bool AskPassword(PasswordType type, Func<string, bool> passwordVerifier);
    }
}
