/*
 * Builds the hardware section of the compiled configuration from the project descriptor, in this
 * order: the CPU's I/O and communication settings, the PLC's local extension modules, the devices
 * found on the cartridge, Modbus TCP and serial I/O scanners together with their modules, and
 * finally the two optional cartridges. Each unit gets a fresh DeviceObjectsConfiguration. That
 * object is filled by the overloaded BuildHardwareTextConfiguration helpers and by
 * BuildModuleTextConfiguration or BuildBusCouplerTextConfiguration, then handed to the
 * HardwareObjectsConfiguration through the matching Add method. Modules that the catalogue reports
 * as expanders get no entry of their own, and they lower the number given to the modules after
 * them. Scanned devices are keyed by CompareProjectsType values counted upward from a start value
 * fixed for each source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCompareProjects;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Catalog.BusinessCatalog;
using JaldeMex.Automation.SoMachineBasic.Catalog.ServicesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;
using JaldeMex.Automation.SoMachineBasic.Business.Services.ProjectComparison;

namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.Configuration
{
    /// <summary>
    /// Provides methods to extract a project configuration from a descriptor
    /// </summary>
    internal partial class ConfigurationExtractor : IConfigurationExtractor
    {
        #region Methods

        /// <summary>
        /// Builds the hardware configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="subroutineNumbersByName">The subroutine numbers by name.</param>
        /// <param name="projectDescriptor">The project descriptor.</param>
        private static void BuildHardwareConfiguration(HardwareObjectsConfiguration configuration, Dictionary<string, int> subroutineNumbersByName, ProjectDescriptor projectDescriptor)
        {
            // All CPU sections go into this one container. The variable is later reassigned to a
            // new instance for every further unit, so a container already passed to configuration
            // is never written to again here.
            DeviceObjectsConfiguration deviceObjectsConfiguration = new DeviceObjectsConfiguration();

            // The four CPU I/O lists use the overload that takes a device type and the subroutine
            // map. The calls after them use other overloads, each given one part of the CPU or PLC
            // settings instead.
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cpu, ConfigurationViewType.DiscretCpuInputs, projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalInputs, subroutineNumbersByName, projectDescriptor);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cpu, ConfigurationViewType.DiscretCpuOutputs, projectDescriptor.HardwareConfiguration.Plc.Cpu.DigitalOutputs, subroutineNumbersByName, projectDescriptor);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cpu, ConfigurationViewType.AnalogInputs, projectDescriptor.HardwareConfiguration.Plc.Cpu.AnalogInputs, subroutineNumbersByName, projectDescriptor);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cpu, ConfigurationViewType.AnalogOutputs, projectDescriptor.HardwareConfiguration.Plc.Cpu.AnalogOutputs, subroutineNumbersByName, projectDescriptor);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.HighSpeedCounter, projectDescriptor.HardwareConfiguration.Plc.Cpu.HighSpeedCounters, subroutineNumbersByName);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.PulseGenerator, projectDescriptor.HardwareConfiguration.Plc.Cpu.PulseTrainOutputs, projectDescriptor.HardwareConfiguration.Plc);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.EthernetBase, projectDescriptor.HardwareConfiguration.Plc.Cpu);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.Modbus, projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.EthernetIp, projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.EthernetIpEntity);
            BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.SerialLine, projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration, 1);
            // The CPU's additional serial line is optional, and this check keeps a null
            // configuration from reaching the builder.
            if (projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null)
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.SerialLineCpu2, projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration, 2);

            // The CPU is registered only after all of its sections have been filled, and before
            // any extension.
            configuration.AddCpuConfiguration(deviceObjectsConfiguration);

            // Once an expander has been seen, this flag is never reset inside the loop, so every
            // later module is numbered one lower. For extensions [A, expander, B], A gets 0 + 1 =
            // 1 and B gets 2 + 1 - 1 = 2.
            bool hasExpanderInBetween = false;

            foreach (ModuleExtensionObject extension in projectDescriptor.HardwareConfiguration.Plc.Extensions)
            {
                // The catalogue service is resolved again for each extension. The expander test
                // reads the catalogue item found by the module's reference, and an expander gets
                // no container and no number.
                if (CatalogHelper.IsExpander(ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(extension.Reference)))
                {
                    hasExpanderInBetween = true;
                    continue;
                }
                // Each non-expander extension gets its own container, holding its module
                // description and then its four I/O lists.
                deviceObjectsConfiguration = new DeviceObjectsConfiguration();
                BuildModuleTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.Module, extension);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.DiscretInputs, extension.DigitalInputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.DiscretOutputs, extension.DigitalOutputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.AnalogInputs, extension.AnalogInputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.AnalogOutputs, extension.AnalogOutputs, subroutineNumbersByName, projectDescriptor);

                // IOs are numerated from left to right
                int extensionNumber = projectDescriptor.HardwareConfiguration.Plc.Extensions.IndexOf(extension) + 1;
                // The decrement is applied once, no matter how many expanders come before the
                // module.
                if (hasExpanderInBetween)
                    extensionNumber--;

                configuration.AddExtensionConfiguration(extensionNumber, deviceObjectsConfiguration);
            }

            // Dictionary.Add throws ArgumentException on a repeated key. Every source below must
            // therefore produce keys that differ from those of every other source, including after
            // its counter has been incremented past its start value.
            Dictionary<CompareProjectsType, SerialLineIoScannerDeviceEntity> devices = new Dictionary<CompareProjectsType, SerialLineIoScannerDeviceEntity>();
            if (projectDescriptor.HardwareConfiguration.Plc.Cartridge1 != null && projectDescriptor.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration != null)
            {
                // For cartridge 1's additional serial line, every scanned device is taken with no
                // bus coupler filter, unlike the sources further down. The key rises by one per
                // device, so three devices get the start value and the next two enum values.
                CompareProjectsType currentLine = CompareProjectsType.BusCouplerCartridge1ModBusSerial1;
                foreach (SerialLineIoScannerDeviceEntity device in projectDescriptor.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration.IoScannerEntity.Devices)
                {
                    devices.Add(currentLine, device);
                    currentLine++;
                }
            }
            // Cartridge 2 follows the same rule as cartridge 1, starting from its own key value.
            if (projectDescriptor.HardwareConfiguration.Plc.Cartridge2 != null && projectDescriptor.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration != null)
            {
                CompareProjectsType currentLine = CompareProjectsType.BusCouplerCartridge2ModBusSerial1;
                foreach (SerialLineIoScannerDeviceEntity device in projectDescriptor.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration.IoScannerEntity.Devices)
                {
                    devices.Add(currentLine, device);
                    currentLine++;
                }
            }
            // Only devices whose general type is BusCoupler are taken from the Modbus TCP slave
            // list. The key advances only on a match, so for devices [coupler, other, coupler] the
            // two couplers get BusCouplerModBusTcp1 and the value after it.
            CompareProjectsType t = CompareProjectsType.BusCouplerModBusTcp1;
            foreach (SerialLineIoScannerDeviceEntity device in projectDescriptor.HardwareConfiguration.Plc.Cpu.EthernetConfiguration.ModbusTcpSlave.Devices)
            {
                if (device.DeviceGeneralType == IoScannerDeviceType.BusCoupler)
                {
                    devices.Add(t, device);
                    t++;
                }
            }
            // The main serial line is filtered the same way. Its keys start from
            // BusCouplerModBusSerial1 and increase only when a bus coupler is found.
            CompareProjectsType u = CompareProjectsType.BusCouplerModBusSerial1;
            foreach (SerialLineIoScannerDeviceEntity device in projectDescriptor.HardwareConfiguration.Plc.SerialLineConfiguration.IoScannerEntity.Devices)
            {
                if (device.DeviceGeneralType == IoScannerDeviceType.BusCoupler)
                {
                    devices.Add(u, device);
                    u++;
                }
            }
            // The CPU's additional serial line is optional. When it is present, its bus couplers
            // are keyed from BusCouplerModBusAdditionalSerial1.
            if (projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration != null)
            {
                CompareProjectsType addU = CompareProjectsType.BusCouplerModBusAdditionalSerial1;
                foreach (SerialLineIoScannerDeviceEntity device in projectDescriptor.HardwareConfiguration.Plc.Cpu.AdditionalSerialLineConfiguration.IoScannerEntity.Devices)
                {
                    if (device.DeviceGeneralType == IoScannerDeviceType.BusCoupler)
                    {
                        devices.Add(addU, device);
                        addU++;
                    }
                }
            }

            // Each collected device yields one map, keyed by CompareProjectsType, that holds the
            // device's own description and then one entry per non-expander module attached to it.
            foreach (var device_Pair in devices)
            {
                CompareProjectsType number = device_Pair.Key;
                SerialLineIoScannerDeviceEntity device = device_Pair.Value;

                // A new map and a new container are created for each device, so nothing carries
                // over between devices.
                Dictionary<CompareProjectsType, DeviceObjectsConfiguration> buscoupler = new Dictionary<CompareProjectsType, DeviceObjectsConfiguration>();
                deviceObjectsConfiguration = new DeviceObjectsConfiguration();

                BuildBusCouplerTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.Module, device);
                // The device's own description always sits under the BusCoupler key. Module keys
                // are built from positions plus an offset further down.
                buscoupler.Add(CompareProjectsType.BusCoupler, deviceObjectsConfiguration);

                // The flag is reset for each device, so an expander on one device does not shift
                // the module numbers of the next device.
                hasExpanderInBetween = false;
                foreach (ModuleExtensionObject module in device.ModulesExtensionObject)
                {
                    // The expander test is the same catalogue check used for the local extensions.
                    if (CatalogHelper.IsExpander(ServiceLocator.Current.GetInstance<ICatalogueService>().GetCatalogueItem(module.Reference)))
                    {
                        hasExpanderInBetween = true;
                        continue;
                    }
                    deviceObjectsConfiguration = new DeviceObjectsConfiguration();

                    BuildModuleTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.Module, module);
                    BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.DiscretInputs, module.DigitalInputs, subroutineNumbersByName, projectDescriptor);
                    BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.DiscretOutputs, module.DigitalOutputs, subroutineNumbersByName, projectDescriptor);
                    BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.AnalogInputs, module.AnalogInputs, subroutineNumbersByName, projectDescriptor);
                    BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Module, ConfigurationViewType.AnalogOutputs, module.AnalogOutputs, subroutineNumbersByName, projectDescriptor);

                    // The module key is its index in the device's module list, lowered by one
                    // after an expander, plus 11, then cast to CompareProjectsType. For modules
                    // [M0, expander, M2], M0 becomes 0 + 11 = 11 and M2 becomes 2 - 1 + 11 = 12.
                    int busCouplePlcScannedModule = device.ModulesExtensionObject.IndexOf(module);
                    if (hasExpanderInBetween)
                        busCouplePlcScannedModule--;

                    busCouplePlcScannedModule = busCouplePlcScannedModule + 11;  //the module will be shifted for datums
                    // If two modules produce the same number, Add throws here.
                    buscoupler.Add((CompareProjectsType)busCouplePlcScannedModule, deviceObjectsConfiguration);
                }

                // The device's whole map is registered under the key assigned to it earlier.
                configuration.AddBusCouplerConfiguration(number, buscoupler);
            }

            // Cartridges are optional and are registered last. Each one gets its four I/O lists
            // built with DeviceType.Cartridge.
            if (projectDescriptor.HardwareConfiguration.Plc.Cartridge1 != null)
            {
                deviceObjectsConfiguration = new DeviceObjectsConfiguration();
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.DiscretInputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge1.DigitalInputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.DiscretOutputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge1.DigitalOutputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.AnalogInputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge1.AnalogInputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.AnalogOutputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge1.AnalogOutputs, subroutineNumbersByName, projectDescriptor);
                // A cartridge's additional serial line reuses the SerialLineCpu2 view type, with
                // line number 1 for cartridge 1.
                if (projectDescriptor.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration != null)
                    BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.SerialLineCpu2, projectDescriptor.HardwareConfiguration.Plc.Cartridge1.AdditionalSerialLineConfiguration, 1);

                configuration.AddCartridge1Configuration(deviceObjectsConfiguration);
            }
            // Cartridge 2 is built the same way as cartridge 1 and goes into its own container.
            if (projectDescriptor.HardwareConfiguration.Plc.Cartridge2 != null)
            {
                deviceObjectsConfiguration = new DeviceObjectsConfiguration();
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.DiscretInputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge2.DigitalInputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.DiscretOutputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge2.DigitalOutputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.AnalogInputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge2.AnalogInputs, subroutineNumbersByName, projectDescriptor);
                BuildHardwareTextConfiguration(deviceObjectsConfiguration, DeviceType.Cartridge, ConfigurationViewType.AnalogOutputs, projectDescriptor.HardwareConfiguration.Plc.Cartridge2.AnalogOutputs, subroutineNumbersByName, projectDescriptor);
                // Here the same view type is used with line number 2, so the two cartridges'
                // serial lines get different line numbers.
                if (projectDescriptor.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration != null)
                    BuildHardwareTextConfiguration(deviceObjectsConfiguration, ConfigurationViewType.SerialLineCpu2, projectDescriptor.HardwareConfiguration.Plc.Cartridge2.AdditionalSerialLineConfiguration, 2);

                configuration.AddCartridge2Configuration(deviceObjectsConfiguration);
            }
        }
        #endregion

    }
}
