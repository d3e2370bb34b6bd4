using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.CustomerSoftware.IdqsFoundations.Internationalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// System object prenaming: the symbols and comments the catalogue gives the system bits and
    /// words of a controller.
    /// </summary>
    public static partial class PlcHelper
    {
        /// <summary>
        /// Gives the catalogue's symbol and comment to each system bit and word of the project that
        /// has no symbol; symbols the user gave are kept.
        /// </summary>
        public static void GetSystemObjectPrenaming(PlcObjects plcObjects, ProjectDescriptor project, CpuDeviceObject cpu)
        {
            if (project == null || cpu == null)
            {
                return;
            }

            GetSystemObjectPrenaming(plcObjects, project, cpu.Reference, project.SoftwareConfiguration.SystemBits, project.SoftwareConfiguration.SystemWords);
        }

        /// <summary>
        /// Gives the catalogue's symbol and comment of the controller <paramref name="cpuReference"/>
        /// to each of the given system bits and words that has no symbol.
        /// </summary>
        public static void GetSystemObjectPrenaming(PlcObjects plcObjects, ProjectDescriptor project, string cpuReference, IEnumerable<BasePlcObject> systemBits, IEnumerable<BasePlcObject> systemWords)
        {
            Device device = cpuReference == null ? null : CatalogueService.GetCatalogueItem(cpuReference);
            if (plcObjects == null || device == null)
            {
                return;
            }

            ApplyPrenaming(plcObjects, device.SystemBitPrenaming, systemBits);
            ApplyPrenaming(plcObjects, device.SystemWordPrenaming, systemWords);
        }

        private static void ApplyPrenaming(PlcObjects plcObjects, IDictionary<string, IoPrenaming> prenaming, IEnumerable<BasePlcObject> objects)
        {
            if (objects == null)
            {
                return;
            }

            foreach (var plcObject in objects)
            {
                IoPrenaming name;
                if (string.IsNullOrEmpty(plcObject.Symbol) && prenaming.TryGetValue(plcObject.Address, out name))
                {
                    plcObjects.Associate(plcObject.Address, Localized(name.Symbol), Localized(name.Comment));
                }
            }
        }

        /// <summary>
        /// Gives the text of the user interface language, else the default one.
        /// </summary>
        private static string Localized(GlobalObject<string> text)
        {
            if (text == null)
            {
                return null;
            }

            return text.AvailableCultures.Contains(CultureInfo.CurrentUICulture) ? text[CultureInfo.CurrentUICulture] : text.Default;
        }

        /// <summary>
        /// Sizes the function blocks that the controller decides: timers, counters, registers, drums,
        /// shift bit registers, step counters and fast counters as many as its catalogue item
        /// states (none when it states none), schedule blocks only with a real-time clock, and the
        /// message blocks after its serial lines.
        /// </summary>
        public static void UpdateFunctionBlocksNumber(ProjectDescriptor currentProject, DeviceObject cpu)
        {
            if (currentProject == null || cpu == null)
            {
                return;
            }

            var software = currentProject.SoftwareConfiguration;
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "TimersMax"), software.Timers, i => new TimerTM { Index = i });
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "CountersMax"), software.Counters, i => new Counter { Index = i });
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "RegistersMax"), software.Registers, i => new Register { Index = i });
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "DrumsMax"), software.Drums, i => new Drum { Index = i });
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "ShiftBitRegistersMax"), software.ShiftBitRegisters, i => new ShiftBitRegister { Index = i });
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "StepCountersMax"), software.StepCounters, i => new StepCounter { Index = i });
            PlcObjects.UpdateCollection(FunctionBlocksMax(cpu, "FastCountersMax"), software.FastCounters, i => new FastCounter { Index = i });
            PlcObjects.UpdateCollection(cpu.TechnicalConfiguration.InternalRtc ? FunctionBlocksMax(cpu, "ScheduleBlocksMax") : 0, software.ScheduleBlocks,
                i => new ScheduleBlock { Index = i, Address = "%SCH" + i.ToString(CultureInfo.InvariantCulture) });
            UpdateMessageBlocks(currentProject);
        }

        /// <summary>
        /// Gives the number of blocks of one kind that the controller's catalogue item states (0 when it states none).
        /// </summary>
        private static int FunctionBlocksMax(DeviceObject cpu, string detailName)
        {
            int count = 0;
            CliCatalogService.GetIntProperty(cpu.Reference, detailName, ref count);
            return count;
        }

        /// <summary>
        /// Gives the project one message block per serial line of its controller (%MSG1 for the
        /// first line, %MSG2 for the second one, on the controller or on a cartridge).
        /// </summary>
        public static void UpdateMessageBlocks(ProjectDescriptor currentProject)
        {
            if (currentProject == null || currentProject.HardwareConfiguration == null || currentProject.HardwareConfiguration.Plc == null)
            {
                return;
            }

            var plc = currentProject.HardwareConfiguration.Plc;
            var count = plc.SerialLineConfiguration != null ? 1 : 0;
            if ((plc.Cpu != null && plc.Cpu.AdditionalSerialLineConfiguration != null)
                || (plc.Cartridge1 != null && plc.Cartridge1.AdditionalSerialLineConfiguration != null)
                || (plc.Cartridge2 != null && plc.Cartridge2.AdditionalSerialLineConfiguration != null))
            {
                count++;
            }

            PlcObjects.UpdateCollection(count, currentProject.SoftwareConfiguration.MessageBlocks, i => new MessageBlock { Index = i + 1 });
        }

        /// <summary>
        /// Gives the device the technical characteristics (memory sizes, object counts, network
        /// ranges) that its catalogue item states, each detail under the name of the property, and
        /// the I/O mappings of its pulse generators.
        /// </summary>
        public static void SetCustomTechnicalConfiguration(DeviceObject device, Device catalogItem)
        {
            if (device == null || catalogItem == null)
            {
                return;
            }

            var technicalConfiguration = new TechnicalConfiguration();
            technicalConfiguration.Load(device.TechnicalConfiguration);
            foreach (PropertyInfo property in typeof(TechnicalConfiguration).GetProperties())
            {
                string text;
                if (property.CanWrite && catalogItem.Details.TryGetValue(property.Name, out text))
                {
                    property.SetValue(technicalConfiguration, Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture), null);
                }
            }

            if (catalogItem.PtoMappings.Count > 0)
            {
                technicalConfiguration.PtoIoMappingCollection = new PtoIoMappingCollection { PtoMappings = catalogItem.PtoMappings.ToList() };
            }

            device.TechnicalConfiguration = technicalConfiguration;
        }
    }
}
