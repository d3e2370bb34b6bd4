using System;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests.Workspace
{
    /// <summary>
    /// Keeps whole-program validation suspended during a test, as the user option does, and gives the
    /// option back its value afterwards.
    /// </summary>
    public abstract class SuspendedValidation : IDisposable
    {
        private readonly bool _suspended;

        protected SuspendedValidation()
        {
            var validation = TestStart.Container.GetInstance<IProgramValidationService>();
            _suspended = validation.UserSuspendValidation;
            validation.UserSuspendValidation = true;
        }

        public void Dispose()
        {
            TestStart.Container.GetInstance<IProgramValidationService>().UserSuspendValidation = _suspended;
        }
    }
}
