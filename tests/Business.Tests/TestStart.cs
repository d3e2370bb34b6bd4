using JaldeMex.Automation.SoMachineBasic.Business.Bootstrapper;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Tests
{
    /// <summary>
    /// Starts the program's services once for the tests, as the start does.
    /// </summary>
    internal static class TestStart
    {
        private static readonly object Lock = new object();
        private static ServiceRegistry _container;

        /// <summary>
        /// The container the bootstrapper built.
        /// </summary>
        public static ServiceRegistry Container
        {
            get
            {
                lock (Lock)
                {
                    if (_container == null)
                    {
                        _container = Start.Program.StartServices();
                    }
                    ServiceRegistry container = _container;
                    ServiceLocator.SetLocatorProvider(() => container);
                    return container;
                }
            }
        }
    }
}
