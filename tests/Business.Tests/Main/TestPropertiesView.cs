/*
 * Properties view for tests. The alert and apply-changes prompts do nothing. Each password request
 * is counted in Asked and answered by running the verifier on the preset Password, which is passed
 * even when it is null.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProperties;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Main
{
    /// <summary>
    /// The properties page, giving the password a user would type.
    /// </summary>
    internal class TestPropertiesView : IModulePropertiesView
    {
        public string Password { get; set; }

        public int Asked { get; private set; }

        public void AskApplyChanges()
        {
        }

        public void AlertBadPasswordConfirmation()
        {
        }

        public void AlertBadPasswordExpression(int minLenght, int maxLenght)
        {
        }

        public bool AskPassword(PasswordType type, Func<string, bool> passwordVerifier)
        {
            Asked++;
            return passwordVerifier(Password);
        }
    }
}
