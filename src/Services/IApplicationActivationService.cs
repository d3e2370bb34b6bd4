/*
 * Declares the disposable activation service the application exposes: the underlying registration
 * activation service, a part-number facade, two feed address strings and the license agreement.
 */
using System;
using JaldeMex.Automation.SoMachineBasic.Registration.SeRegistrationService;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services
{
    public interface IApplicationActivationService : IDisposable
    {
        CustomerSoftware.IdqsFoundations.CS.Registration.IActivationService BaseService { get; }

        IPartNumberFacade PartNumberFacade { get; }

        string RssWebAdress { get; }

        string SyndicationUri { get; }

        CustomerSoftware.IdqsFoundations.GUIToolKit.Eula ApplicationEula { get; }
    }
}
