/*
 * Declares a disposable service with one validation call for global properties.
 */
using System;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    public interface IGlobalPropertiesErrorManagementService : IDisposable
    {
        void DoValidation();
    }
}
