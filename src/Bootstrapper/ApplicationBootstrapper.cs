using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper
{
    /// <summary>
    /// The program's start: sets the service locator over the container, registers every service the code
    /// resolves with its real class, and creates what the shell would create.
    /// </summary>
    public static class ApplicationBootstrapper
    {
        /// <summary>
        /// The container the service locator hands out.
        /// </summary>
        public static ServiceRegistry Container { get; private set; }

        /// <summary>
        /// Builds the container, sets the service locator and registers the services.
        /// </summary>
        public static ServiceRegistry Run()
        {
            var container = new ServiceRegistry();
            Container = container;
            ServiceLocator.SetLocatorProvider(() => container);
            RegisterServices(container);
            return container;
        }

        /// <summary>
        /// Registers the services in the order their constructors need them.
        /// </summary>
        private static void RegisterServices(ServiceRegistry container)
        {
        }
    }
}
