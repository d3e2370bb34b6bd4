// Stand-in for the maker's registration library (JaldeMex.CustomerSoftware.IdqsFoundations.CS.Registration and
// its service JaldeMex.Automation.SoMachineBasic.Registration.SeRegistrationService). There is no licence server
// here: the stand-in always refuses; its state is "not activated", and nothing (key, setting, date) changes that.
using System;

namespace JaldeMex.CustomerSoftware.IdqsFoundations.CS.Registration
{
    /// <summary>State of the product's activation.</summary>
    public interface IActivationState
    {
        /// <summary>Whether the product is activated.</summary>
        bool IsActivated { get; }
    }

    /// <summary>Service that activates the product.</summary>
    public interface IActivationService
    {
        /// <summary>Current activation state.</summary>
        IActivationState State { get; }
    }
}

namespace JaldeMex.Automation.SoMachineBasic.Registration.SeRegistrationService
{
    using JaldeMex.CustomerSoftware.IdqsFoundations.CS.Registration;

    /// <summary>Part numbers of the product's offers.</summary>
    public interface IPartNumberFacade
    {
    }

    /// <summary>
    /// Registration service of one application. Stand-in: no licence server is reachable, so the state is
    /// always "not activated".
    /// </summary>
    public class SeRegistrationActivationService : IActivationService, IPartNumberFacade, IDisposable
    {
        private readonly NotActivatedState _state = new NotActivatedState();

        /// <summary>Creates the service of the application <paramref name="applicationId"/>.</summary>
        public SeRegistrationActivationService(string applicationId)
        {
            ApplicationId = applicationId;
        }

        /// <summary>Identifier of the application registered.</summary>
        public string ApplicationId { get; private set; }

        /// <summary>Always "not activated".</summary>
        public IActivationState State
        {
            get { return _state; }
        }

        /// <summary>Releases nothing: the stand-in holds no connection.</summary>
        public void Dispose()
        {
        }

        private sealed class NotActivatedState : IActivationState
        {
            public bool IsActivated
            {
                get { return false; }
            }
        }
    }
}
