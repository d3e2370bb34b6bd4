using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection.ViewModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    /// <summary>
    /// Keeps the modem entries of the project's ModemConfigurations in step with the modem view
    /// models in the connection device list. Entries are matched by entity Id, and edits are pushed
    /// to the project through the entity Updated event.
    /// </summary>
    public class ModemDevicesController : BaseController<IModuleCommissioningView>
    {
        #region Fields

        /// <summary>
        /// local reference of ConnectionDevicesController
        /// </summary>
        ConnectionDevicesController _connectionDevicesController;
        /// <summary>
        /// The Modem view model
        /// </summary>
        ModemCpuViewModel _modemViewModel;
        /// <summary>
        /// Used to mark we are in an update in order to avoid recursive entry in some functions
        /// </summary>
        bool _localUpdate;
        #endregion


        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionDevicesController">the device controller</param>
        public ModemDevicesController(ConnectionDevicesController connectionDevicesController)
        {
            // Memorize the Connection Devices Controller
            _connectionDevicesController = connectionDevicesController;

            // While true, Update ignores IsInProject changes made by this controller itself, which
            // would otherwise add or remove project entries during synchronisation.
            _localUpdate = false;

            // Runs against whatever project is current at construction. CurrentProject and the
            // connection controller's view model must already exist, or this throws.
            UpdateModemConfigurations();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Called when current project is loaded, to update modem list.
        /// </summary>
        /// <param name="sender">object who sent the event</param>
        /// <param name="args">parameter of the event</param>
        protected override void OnCurrentProjectLoaded(object sender, JaldeMex.Automation.SoMachineBasic.Entities.Events.ProjectLoadedEventArgs args)
        {
            //Call base class
            base.OnCurrentProjectLoaded(sender, args);

            // The loaded project brings its own modem list, so the device list is resynchronised.
            // Devices no longer present are marked out of the project, not removed.
            UpdateModemConfigurations();
        }
        /// <summary>
        /// Test if the "Add new modem" is enabled
        /// </summary>
        /// <returns>State of the "Add New Modem" button</returns>
        public bool AddModemCommandCanExecute()
        {
            // CurrentProject, its hardware configuration, PLC and CPU must be non-null here;
            // adding modems is disabled for CPUs that CatalogHelper.IsXintuCpu reports true for.
            return (!ApplicationContext.OperationInProgress) && (!ApplicationContext.IsConnected) && (!CatalogHelper.IsXintuCpu(CurrentProject.HardwareConfiguration.Plc.Cpu.Reference));
        }
        
        /// <summary>
        /// Add a new Modem (CPU serial port device)
        /// </summary>
        public void AddModemCommandExecute()
        {
            // Local variable for devices view model
            System.Collections.ObjectModel.ObservableCollection<LocalCpuViewModel> localDevicesViewModel = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.LocalDevices;

            //Create a new Modem with com port isInProject=true.
            _modemViewModel = new ModemCpuViewModel(localDevicesViewModel.Where(d => d.IsComPort)) { IsInProject = true };
            // The new modem joins the device list and the project only when this entity first
            // raises Updated. If the dialog is closed without an update, nothing is stored.
            _modemViewModel.Entity.Updated += ModemEntityUpdated;

            // Display Serial Line configuration view
            _connectionDevicesController.AttachedView.DisplaySerialLineConfiguration(_modemViewModel);
        }

        /// <summary>
        /// Test if the "Modify Modem" is enabled
        /// </summary>
        /// <returns>State of the "Modify Modem" button</returns>
        public bool ModifyModemCommandCanExecute()
        {
            // Is Modem selected
            return (!ApplicationContext.OperationInProgress) && 
                (!ApplicationContext.IsConnected) &&
                (_connectionDevicesController.SelectedDevice is ModemCpuViewModel);
        }

        /// <summary>
        /// Modify an existing Modem
        /// </summary>
        public void ModifyModemCommandExecute()
        {
            // Replaces the previously edited view model. ModemEntityUpdated ignores updates from
            // any other entity, so an earlier new modem that was never confirmed is no longer
            // added.
            _modemViewModel = _connectionDevicesController.SelectedDevice as ModemCpuViewModel;

            // Null check
            if (_modemViewModel != null)
            {
                // Display Serial Line configuration view
                _connectionDevicesController.AttachedView.DisplaySerialLineConfiguration(_modemViewModel);
            }
        }

        /// <summary>
        /// Called when the edited modem entity has been updated.
        /// </summary>
        /// <param name="sender">the object who send the event.</param>
        /// <param name="e">The event arguments.</param>
        void ModemEntityUpdated(object sender, EventArgs e)
        {
            // Local variable for devices view model
            System.Collections.ObjectModel.ObservableCollection<LocalCpuViewModel> localDevicesViewModel = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.LocalDevices;

            // Get the modem which has been modified
            SerialLineConfigurationEntity modemEntity = sender as SerialLineConfigurationEntity;

            // Is the vuew model still the one modified
            if ((_modemViewModel != null) && (_modemViewModel.Entity == modemEntity))
            {
                // Search the modem view corresponding to the Modem matching the Entity
                ModemCpuViewModel localDevice = _connectionDevicesController.GetModemDevice(modemEntity);

                // Is the modem not yet in the device list
                if (localDevice == null)
                {
                    //Add it to deviceView
                    _connectionDevicesController.AddLocalDevice(_modemViewModel);

                    // Is the Modem configurations collection defined)
                    if (CurrentProject.GlobalProperties.ModemConfigurations != null)
                    {
                        // Create new Modem Configuration to be stored in the project
                        SerialLineConfigurationEntity newModem = new SerialLineConfigurationEntity();
                        // A copy is stored, not the edited entity itself. Later edits reach the
                        // project only through the Id lookup below.
                        newModem.Load(modemEntity);
                        
                        // Store the Modem configuration in the project
                        CurrentProject.GlobalProperties.ModemConfigurations.ModemConfigurationEntities.Insert(0, newModem);

                        // Select newly created modem
                        _connectionDevicesController.SelectedDevice = _modemViewModel;
                    }
                }
                else
                {
                    // Did we add or remove the Modem to/from the communication configuration
                    if (_modemViewModel.IsInProject)
                    {
                        // Search if the modem view model entity already exists in the modem configurations.
                        SerialLineConfigurationEntity previousEntity = (CurrentProject.GlobalProperties.ModemConfigurations == null) ? null :
                            CurrentProject.GlobalProperties.ModemConfigurations.ModemConfigurationEntities.FirstOrDefault(d => d.Id == modemEntity.Id);

                        // Is the Modem configurations already find in the modem configuration data
                        if (previousEntity != null)
                        {
                            // The configuration already exists so update it
                            previousEntity.Load(modemEntity);
                        }
                    }
                    else
                    {
                        // Remove the update callback 
                        modemEntity.Updated -= ModemEntityUpdated;
                    }
                }
            }
		}

        /// <summary>
        /// Update the project modem configuration based on the isInProject flag of the view model
        /// </summary>
        /// <param name="device">the concerned device</param>
        internal void Update(ModemCpuViewModel device)
        {
            // Is the device available)
            if ((device != null) && (!_localUpdate) && (CurrentProject.GlobalProperties.ModemConfigurations != null))
            {
                // Entries are matched by entity Id, not by reference, because the project holds
                // its own copies.
                System.Collections.ObjectModel.ObservableCollection<SerialLineConfigurationEntity> projectModemCollection = CurrentProject.GlobalProperties.ModemConfigurations.ModemConfigurationEntities;

                // Search the Modem device
                SerialLineConfigurationEntity projectModem = projectModemCollection.FirstOrDefault(e => e.Id == device.Entity.Id);

                //Is device IsInProject=true ?
                if ((device.IsInProject) && (projectModem == null))
                {
                    // Subscribe before copying, so edits made later in the serial line view are
                    // written back to the project entry. The project stores a separate entity
                    // loaded from the device's, and it only changes through ModemEntityUpdated.
                    device.Entity.Updated += ModemEntityUpdated;

                    SerialLineConfigurationEntity newModem = new SerialLineConfigurationEntity();
                    newModem.Load(device.Entity);

                    // Add the Modem to the Modem configurations
                    projectModemCollection.Add(newModem);
                }
                else
                  //Is device IsInProject=false ?
                    if ((!device.IsInProject) && (projectModem != null))
                    {
                        // Unsubscribe before removal so further edits to this device's entity no
                        // longer reach the project collection.
                        device.Entity.Updated -= ModemEntityUpdated;

                        // The device view model stays in the local device list; only its stored
                        // configuration leaves the project.
                        projectModemCollection.Remove(projectModem);
                    }
            }
        }

		/// <summary>
        /// Update the modem configuration from CurrentProject and add it to Devices LocalDevices list
        /// </summary>
        void UpdateModemConfigurations()
        {
            // Local variable for devices view model
            System.Collections.ObjectModel.ObservableCollection<LocalCpuViewModel> localDevicesViewModel = _connectionDevicesController.ConnectionViewModel.DevicesViewModel.LocalDevices;

            // Copy project local devices
            List<LocalCpuViewModel> projectLocalDevices = localDevicesViewModel.Where(e => e.IsInProject).ToList();

            // Is Modem configurations collection area avaliable)
            if (CurrentProject.GlobalProperties.ModemConfigurations != null)
            {
                // Update all Modems
                foreach (SerialLineConfigurationEntity modem in CurrentProject.GlobalProperties.ModemConfigurations.ModemConfigurationEntities)
                {
                    // Search the modem view
                    ModemCpuViewModel device = _connectionDevicesController.GetModemDevice(modem);

                    // Is the ModemCpuViewModel available
                    if (device == null)
                    {
                        // A view model built from a project entity starts with IsInProject true
                        // and is subscribed here. The next project load then finds it through
                        // GetModemDevice and refreshes it instead of creating a duplicate.
                        device = new ModemCpuViewModel(localDevicesViewModel.Where(d => d.IsComPort), modem) { IsInProject = true };
                        device.Entity.Updated += ModemEntityUpdated;

                        // Add the device
                        _connectionDevicesController.AddLocalDevice(device);
                    }
                    else
                    {
                        // Is the device send by PLC but already updated
                        if (device.IsInProject)
                        {
                          // Remove it from the list so only remaining not anymore used device.
                          projectLocalDevices.Remove(device);
 
                          // Update the entity
                          device.Entity.Load(modem);
                          
                          // Reset the view model to reflect the changes
                          device.CleanViewModel();
                        }
                        else
                        {
                            // Avoid recursive update
                            _localUpdate = true;

                            // Device was sent by the PLC
                            device.IsInProject = true;

                            // Reset right after the flag change so the Entity.Load and
                            // CleanViewModel calls below run with Update enabled again. The device
                            // came from the PLC without a project entry, and Update must not add a
                            // second copy while the project already holds this modem.
                            _localUpdate = false;

                            // Update the entity
                            device.Entity.Load(modem);
                            
                            // Update the view model
                            device.CleanViewModel();
                        }
                    }
                }
            }

            // Remove all remaining local devices
            _localUpdate = true;

            // This list now holds only project devices with no matching entry in the project modem
            // configurations, so they are detached rather than deleted. Non-modem local devices
            // that were in the project are also marked out of the project here.
            foreach (LocalCpuViewModel localDevice in projectLocalDevices)
            {
                // Search if a Modem exist
                ModemCpuViewModel modemDevice = localDevice as ModemCpuViewModel;

                // Is the ModemCpuViewModel fond
                if (modemDevice != null)
                {
                    // Release event
                    modemDevice.Entity.Updated -= ModemEntityUpdated;
                }
                
                // Mark the device as no longer in the project
                localDevice.IsInProject = false;
            }

            // Cleared only after the whole removal loop, so every IsInProject change above it is
            // ignored by Update; if a device in the loop throws, the flag stays set and later
            // Update calls do nothing.
            _localUpdate = false;
        }
        #endregion
		
    }
}
