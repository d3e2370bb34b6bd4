using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.Events;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.IoProvider
{
    /// <summary>
    /// Provides management of all the IoProvider
    /// </summary>
    public class IoProviderManager : IIoProviderManager
    {
        private static IoProviderManager _instance;
        private static readonly object Locker = new object();

        private readonly List<IIoProvider> _ioProviderList;
        private readonly ISoMachineBasicContext _projectContext;

        #region constructor
        /// <summary>
        /// Private; the only instance comes from Instance. Providers are bound to the controller of
        /// the project current at creation time.
        /// </summary>
        private IoProviderManager()
        {
            _projectContext = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>();
            _ioProviderList = new List<IIoProvider>
                                  {
                                      new PulseTrainOutputIoProvider(_projectContext.CurrentProject.HardwareConfiguration.Plc)
                                  };

            // Reload events share the load handlers, so a reload clears and rebuilds usages
            // exactly like a fresh load.
            _projectContext.CurrentProject.NewProjectLoading += HandlerNewProjectLoading;
            _projectContext.CurrentProject.NewProjectLoaded += HandlerProjectLoaded;
            _projectContext.CurrentProject.NewProjectReLoading += HandlerNewProjectLoading;
            _projectContext.CurrentProject.NewProjectReLoaded += HandlerProjectLoaded;
        }

        #region IIoProviderService implementation

        private void HandlerNewProjectLoading(object sender, ProjectLoadedEventArgs e)
        {
            //Necessary to clear because usages will not be updated automatically in a loaded project
            //So we need to use something else than event to know who is used and who is not
            ManageOldMapping();
        }

        private void HandlerProjectLoaded(object sender, ProjectLoadedEventArgs e)
        {
            ManageNewMapping();
        }

        private void ManageOldMapping()
        {
            // Usages are cleared before unsubscribing, so every provider starts the next project
            // with no usage left from the previous one.
            ClearExixstingUsages();
            UnSubscribeAssignableIo();
        }

        private void ClearExixstingUsages()
        {
            foreach (var ioProvider in _ioProviderList)
            {
                ioProvider.ClearExixstingUsages();
            }
        }

        private void UnSubscribeAssignableIo()
        {
            foreach (var ioProvider in _ioProviderList)
            {
                ioProvider.UnSubscribeAssignableIo();
            }
        }

        private void ManageNewMapping()
        {
            // Mapping must be updated before consistency is checked, and usage is computed last
            // from the checked mapping.
            UpdateIoMappings();
            CheckConsistency();
            UpdateIoUsage();
        }

        private void UpdateIoMappings()
        {
            foreach (var ioProvider in _ioProviderList)
            {
                ioProvider.UpdateIoMapping();
            }
        }

        private void CheckConsistency()
        {
            foreach (var ioProvider in _ioProviderList)
            {
                ioProvider.CheckConsistency();
            }
        }

        public void UpdateIoUsage()
        {
            foreach (var ioProvider in _ioProviderList)
            {
                ioProvider.UpdateIoUsage();
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Gets the singleton instance of the IoProviderManager.
        /// </summary>
        public static IIoProviderManager Instance
        {
            get
            {
                // Double-checked lock: the unlocked check avoids locking once the instance exists,
                // and the locked check stops two threads from each creating one.
                if (_instance != null)
                {
                    return _instance;
                }
                lock (Locker)
                {
                    if (_instance == null)
                    {
                        _instance = new IoProviderManager();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Retrieves the IO provider list
        /// </summary>
        public IIoProvider[] AllIoProviders()
        {
            return _ioProviderList.ToArray();
        }

        /// <summary>
        /// Retrieves the IO provider given a specific type
        /// </summary>
        /// <param name="type">Type of the IO provider</param>
        /// <returns>The matching IO provider</returns>
        public IIoProvider GetIoProvider(Type type)
        {
            // Returns null when no provider has the given type.
            return _ioProviderList.FirstOrDefault(ioProvider => ioProvider.GetProviderType == type);
        }
           
        /// <summary>
        /// return all discret IO concerned by given address
        /// In SoMachineBasic the address of Discret IO IO are : %Ix.y ou %Qx.y
        /// </summary>
        /// <param name="ioAddress">%Ix.y or %Qx.y address</param>
        public IEnumerable<AssignedIo> GetDiscretIoUsingAddress(string ioAddress)
        {
            var ioUsing = new List<AssignedIo>();
            foreach (IIoProvider ioProvider in AllIoProviders())
            {
                // Exact, case-sensitive comparison, so addresses must be written the same way to
                // match.
                ioUsing.AddRange(ioProvider.AllAssignedIos.Where(assigned => assigned.Address.Equals(ioAddress)));
            }
            return ioUsing;
        }
    }
}
