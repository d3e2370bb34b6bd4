namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    using Services.Program;
    using System;
    using System.Linq;
    using System.Windows.Input;
    using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
    using PlcBehavior = JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects;
    using ViewModels;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls;
    using JaldeMex.CustomerSoftware.Pace.ShellToolkit.Controls.Input;
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    /// Device helper class
    /// </summary>
    public static partial class PlcHelper
    {
        /// <summary>
        /// Address template
        /// </summary>
        private const string AddressTemplate = "{0}{1}{2}.{3}";

        /// <summary>
        /// Deleted mark
        /// </summary>
        private const string DeletedMark = "@";

        /// <summary>
        /// Sets the cpu.
        /// </summary>
        /// <param name="cpuReference">The cpu reference.</param>
        /// <param name="currentProject">The current project.</param>
        /// <param name="configureInCompiler">if set to <c>true</c> [configure in compiler].</param>
        /// <param name="updateProgramValidation">if set to <c>true</c> [update program validation].</param>
        /// <param name="isReplaceCpu">if set to <c>true</c> [is replace cpu].</param>
        /// <param name="getPrenaming">if set to <c>true</c> [get prenaming].</param>
        /// <param name="newProject">if set to <c>true</c> [new project].</param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">
        /// The project cannot be null
        /// </exception>
        public static string SetCpu(
            string cpuReference,
            ProjectDescriptor currentProject,
            bool configureInCompiler = false,
            bool updateProgramValidation = true,
            bool isReplaceCpu = false,
            bool getPrenaming = false,
            bool newProject = false)
        {
            if (currentProject == null)
            {
                throw new InvalidOperationException("The project cannot be null");
            }

            // get device
            var device = CatalogueService.GetCatalogueItem(cpuReference);
            if (null == device)
            {
                // An unknown reference returns a localized message instead of throwing and leaves
                // the project unchanged; callers treat any non-empty string as failure and an
                // empty string as success.
                return Resources.LocalizationResources.CpuNotFound;
            }

            // The wait cursor is reset only at the end of this method, so an exception thrown
            // between here and there leaves it showing; the two early exits above return before it
            // is set.
            SECursor.OverrideCursor = Cursors.Wait;

            // clean memory objects usage
            CleanMemoryObjectsUsage(currentProject);

            // get plc
            var plc = currentProject.HardwareConfiguration.Plc;

            // Send an event CpuChanging to update kernel
            plc.RaisePropertyChanged("CpuChanging", true, true);

            // set cpu image
            plc.Cpu.ImagePath = GetImagePath(device, false);

            // get current cpu reference
            var currentReference = plc.Cpu.Reference;

            // update cpu reference
            plc.Cpu.Reference = cpuReference;

            // update technical configuration
            SetTechnicalConfiguration(plc.Cpu);

            // set consumption
            SetConsumption(plc.Cpu);

            // update behaviour
            UpdateCpuBehaviour(currentProject);

            // set cpu id
            ushort cpuId = 0;
            // cpuId stays 0 when the catalogue has no PlcType property for this reference, so
            // HardwareId becomes 0 instead of keeping the previous cpu's value.
            CliCatalogService.GetUshortProperty(cpuReference, "PlcType", ref cpuId);
            plc.Cpu.HardwareId = cpuId;

            // load serial line configuration
            LoadSerialLineConfiguration(currentProject, device, 1, plc.SerialLineConfiguration);

            // update the serial line to get all serial object
            UpdateSerialLine(currentProject, plc, device);

            // update ethernet ip and modbus server configuration objects
            UpdateEthernetConfiguration(plc.Cpu);

            // update network objects
            UpdateNetworkObjects(plc.Cpu);

            // load cartridge slots
            LoadCartridgeSlots(plc.Cpu, device);

            // get all slots for configured cartridges
            UpdateCartridges(plc, device);

            // load serial line slot
            LoadSerialLineSlot(plc.Cpu, device);

            // load common slots
            LoadCommonSlots(plc.Cpu);

            // load ethernet slot
            LoadEthernetSlot(plc.Cpu, device);

            // if Reflex usage on the hsc, remove it
            RemoveHscReflexOutputUsage(plc);

            // add io if necessary
            AddIoIfNecessary(plc.Cpu, 0, 0, 0, true, getPrenaming, currentReference);

            // update hsc address
            UpdateHscAddress(plc);

            // if HSC Reflex update output usage but only to unused outputs
            UpdateHscReflexOutputUsage(plc);

            // update PTO
            UpdatePtoAddress(plc);

            // update function blocks
            UpdateFunctionBlocksNumber(currentProject, plc.Cpu);

            // update simple objects
            UpdateSimpleObjectsNumber(currentProject, plc.Cpu);

            // get system objects prenaming
            if (getPrenaming)
            {
                // The object set is disposed right after prenaming is read, so nothing built from
                // it may be kept beyond this block.
                using (var objects = new PlcObjects(currentProject, null))
                {
                    // get system objects prenaming
                    GetSystemObjectPrenaming(objects, currentProject, plc.Cpu);
                }
            }

            // update program validation
            if (updateProgramValidation)
            {
                // Resolved through the service locator at call time, so a registered
                // IProgramValidationService is required whenever updateProgramValidation is true.
                var programValidationService = ServiceLocator.Current.GetInstance<IProgramValidationService>();
                programValidationService.UpdateProgramValidation();
            }

            // update memory objects usage
            UpdateMemoryObjectsUsage(currentProject);

            // Info to update kernel
            plc.RaisePropertyChanged("Cpu", true, true);
            // CpuChanged is raised only after the memory usage has been rebuilt, so listeners see
            // the final state; the earlier CpuChanging event brackets the whole update.
            plc.RaisePropertyChanged("CpuChanged", true, true);

            // special case when change cpu with HighSpeedCounter Reflex function enabled
            if (isReplaceCpu)
            {
                // Runs after CpuChanged has been raised, so listeners of that event see the high
                // speed counter state before this consistency step.
                FixHighSpeedCounterConsistency(plc, device);
            }   

            SECursor.OverrideCursor = null;

            // return success
            return string.Empty;
        }

        /// <summary>
        /// Checks the cpu.
        /// </summary>
        /// <param name="cpuReference">The cpu reference.</param>
        /// <param name="currentProject">The current project.</param>
        public static void CheckCpu(string cpuReference, ProjectDescriptor currentProject)
        {
            // clean memory objects usage
            CleanMemoryObjectsUsage(currentProject);

            // get plc
            var plc = currentProject.HardwareConfiguration.Plc;

            // get cpu
            var device = CatalogueService.GetCatalogueItem(cpuReference);

            // update technical configuration
            SetTechnicalConfiguration(plc.Cpu);

            // set consumption
            SetConsumption(plc.Cpu);

            // set cpu id
            ushort cpuId = 0;
            // cpuId stays 0 when the catalogue has no PlcType property, so HardwareId becomes 0
            // instead of keeping the previous value.
            CliCatalogService.GetUshortProperty(cpuReference, "PlcType", ref cpuId);
            plc.Cpu.HardwareId = cpuId;

            // load serial line configuration
            LoadSerialLineConfiguration(currentProject, device, 1, plc.SerialLineConfiguration);

            // update the serial line to get all serial object
            UpdateSerialLine(currentProject, plc, device);

            // update network objects
            UpdateNetworkObjects(plc.Cpu);

            // load cartridge slots
            LoadCartridgeSlots(plc.Cpu, device);

            // get all slots for configured cartridges
            UpdateCartridges(plc, device);

            // load serial line slot
            LoadSerialLineSlot(plc.Cpu, device);

            // load common slots
            LoadCommonSlots(plc.Cpu);

            // load ethernet slot
            LoadEthernetSlot(plc.Cpu, device);

            // if Reflex usage on the hsc, remove it
            RemoveHscReflexOutputUsage(plc);

            // add io if necessary
            AddIoIfNecessary(plc.Cpu, 0, 0, 0, true, false, null);

            // update hsc address
            UpdateHscAddress(plc);

            // if HSC Reflex update output usage but only to unused outputs
            UpdateHscReflexOutputUsage(plc);

            // update PTO
            UpdatePtoAddress(plc);

            // Update the PTO backlash compensation according to the reachable management level and CPU performances.
            UpdatePtoBacklashCompensation(currentProject.ManagementLevel, plc);

            // update function blocks
            UpdateFunctionBlocksNumber(currentProject, plc.Cpu);

            // update simple objects
            UpdateSimpleObjectsNumber(currentProject, plc.Cpu);

            // update analog status objects after all inputs and outputs have been reconfigured
            UpdateAnalogStatusObjects(plc);

            // update memory objects usage
            UpdateMemoryObjectsUsage(currentProject);
        }

        /// <summary>
        /// Updates the cpu behaviour.
        /// </summary>
        /// <param name="currentProject">The current project.</param>
        private static void UpdateCpuBehaviour(ProjectDescriptor currentProject)
        {
            // get allow Start with AutoRun Forced value from technical configuration
            var allowAutoRunForced = currentProject.HardwareConfiguration.Plc.Cpu.TechnicalConfiguration.AllowStartWithAutoRunForced;

            // get Cpu Behaviour configuration
            var cpuBehaviorConfiguration = currentProject.SoftwareConfiguration.CpuBehavior;

            // if cpu not allow AutoRun Forced and Cpu behavior configuration start with AutoRun Forced
            // set start with AutoRun Active
            if (!allowAutoRunForced && cpuBehaviorConfiguration.StartingMode == PlcBehavior.StartingModes.Forced)
            {
                // A forced start is downgraded to an active start when the new cpu does not allow
                // it; other starting modes are kept as they are.
                cpuBehaviorConfiguration.StartingMode = PlcBehavior.StartingModes.Active;
            }
        }

        /// <summary>
        /// Updates the network objects.
        /// </summary>
        /// <param name="cpu">The CPU.</param>
        public static void UpdateNetworkObjects(CpuDeviceObject cpu)
        {
            // Ethernet/IP runs before Modbus mapping; each either resets its own settings to
            // defaults or checks them against the cpu's capabilities.
            UpdateEthernetIpObjects(cpu);
            UpdateModbusMappingObjects(cpu);
        }

        /// <summary>
        /// Updates the ethernet ip objects.
        /// </summary>
        /// <param name="cpu">The cpu.</param>
        public static void UpdateEthernetIpObjects(CpuDeviceObject cpu)
        {
            // if device doesn't ethernet ip feature, set default values
            if (cpu.TechnicalConfiguration.SupportEthIp == false)
            {
                // Models without Ethernet/IP get every Ethernet/IP setting reset here, so stale
                // assembly objects from a previous cpu do not survive a cpu change.
                SetDefaultEthernetIpValues(cpu);
                // and return
                return;
            }

            // check if ethernet ip assembly objects are available
            CheckEthernetIpValues(cpu);
        }

        /// <summary>
        /// Updates the modbus mapping objects.
        /// </summary>
        /// <param name="cpu">The CPU.</param>
        public static void UpdateModbusMappingObjects(CpuDeviceObject cpu)
        {
            // if cpu not support ethernet, set default values
            if (cpu.TechnicalConfiguration.SupportEthModbusMapping == false)
            {
                // Models without Modbus mapping get the server disabled and their register objects
                // cleared, so settings from a previous cpu are dropped.
                SetDefaultModbusValues(cpu);
                // and return
                return;
            }

            // check if modbus mapping objects are available
            CheckModbusValues(cpu);
        }

        /// <summary>
        /// Sets the default ethernet ip values.
        /// </summary>
        /// <param name="cpu">The cpu.</param>
        public static void SetDefaultEthernetIpValues(CpuDeviceObject cpu)
        {
            // ethernet ip is set to false by default
            cpu.EthernetConfiguration.EthernetIpEntity.EthernetIpEnabled = false;

            // cpu has no ethernet ip assembly objects
            cpu.EthernetConfiguration.EthernetIpEntity.InputAssemblyInstance = 0;
            // Instance 0 marks that the cpu has no assembly objects.
            cpu.EthernetConfiguration.EthernetIpEntity.OutputAssemblyInstance = 0;

            // assembly input and output size are all null
            cpu.EthernetConfiguration.EthernetIpEntity.InputAssemblySize = 0;
            // Sizes of 0 match the empty collections built below.
            cpu.EthernetConfiguration.EthernetIpEntity.OutputAssemblySize = 0;

            // ethernet ip assembly objects are all null
            PlcObjects.UpdateCollection(0, cpu.InputAssemblys, i =>
                                                       {
                                                           // With a count of 0 this factory is never expected
                                                           // to be used; it keeps the %IWE address form with
                                                           // the index appended, for example index 3 gives
                                                           // %IWE3.
                                                           var networkObject = new NetworkObject();
                                                           networkObject.Address = "%IWE" + i;
                                                           networkObject.Index = i;
                                                           return networkObject;
                                                       });

            // Output assemblies use the %QWE prefix, for example index 2 gives %QWE2.
            PlcObjects.UpdateCollection(0, cpu.OutputAssemblys, i =>
                                                        {
                                                            var networkObject = new NetworkObject();
                                                            networkObject.Address = "%QWE" + i;
                                                            networkObject.Index = i;
                                                            return networkObject;
                                                        });
        }

        /// <summary>
        /// Sets the default modbus values.
        /// </summary>
        /// <param name="cpu">The cpu.</param>
        public static void SetDefaultModbusValues(CpuDeviceObject cpu)
        {
            // modbus server is set to false by default
            cpu.EthernetConfiguration.ModbusTcpSlave.ModbusServerEnabled = false;

            // set modbus unit id to null
            cpu.EthernetConfiguration.ModbusTcpSlave.UnitId = null;

            // cpu has no modbus mapping
            cpu.EthernetConfiguration.ModbusTcpSlave.HoldingRegister = 0;
            // Register counts of 0 match the empty register collections built below.
            cpu.EthernetConfiguration.ModbusTcpSlave.InputRegister = 0;

            // Holding registers take the %IWM prefix, for example index 5 gives %IWM5; the count
            // of 0 empties the collection.
            PlcObjects.UpdateCollection(0, cpu.HoldingRegisters, i =>
                                                         {
                                                             var networkObject = new NetworkObject();
                                                             networkObject.Address = "%IWM" + i;
                                                             networkObject.Index = i;
                                                             return networkObject;
                                                         });

            // Input registers take the %QWM prefix, for example index 1 gives %QWM1; the count of
            // 0 empties the collection.
            PlcObjects.UpdateCollection(0, cpu.InputRegisters, i =>
                                                       {
                                                           var networkObject = new NetworkObject();
                                                           networkObject.Address = "%QWM" + i;
                                                           networkObject.Index = i;
                                                           return networkObject;
                                                       });
        }
    }
}
