using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Catalog.EntitiesCatalog;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor
{
    /// <summary>
    /// Device loading helpers: the slots drawn on the device picture (position and size of each
    /// connector area, read from the catalogue details of the same name; 0 where the catalogue gives
    /// none) and the serial lines a device offers.
    /// </summary>
    public static partial class PlcHelper
    {
        /// <summary>
        /// Loads the I/O and first serial line slots of a device from its catalogue item.
        /// </summary>
        public static void LoadCommonSlots(DeviceObject device)
        {
            var item = device == null || device.Reference == null ? null : CatalogueService.GetCatalogueItem(device.Reference);
            if (item == null)
            {
                return;
            }

            device.AnaInTranslationX = GetDetail(item, "AnaInTranslationX");
            device.AnaInTranslationY = GetDetail(item, "AnaInTranslationY");
            device.AnaInSizeX = GetDetail(item, "AnaInSizeX");
            device.AnaInSizeY = GetDetail(item, "AnaInSizeY");
            device.AnaOutTranslationX = GetDetail(item, "AnaOutTranslationX");
            device.AnaOutTranslationY = GetDetail(item, "AnaOutTranslationY");
            device.AnaOutSizeX = GetDetail(item, "AnaOutSizeX");
            device.AnaOutSizeY = GetDetail(item, "AnaOutSizeY");
            device.DigitalInTranslationX = GetDetail(item, "DigitalInTranslationX");
            device.DigitalInTranslationY = GetDetail(item, "DigitalInTranslationY");
            device.DigitalInSizeX = GetDetail(item, "DigitalInSizeX");
            device.DigitalInSizeY = GetDetail(item, "DigitalInSizeY");
            device.DigitalOutTranslationX = GetDetail(item, "DigitalOutTranslationX");
            device.DigitalOutTranslationY = GetDetail(item, "DigitalOutTranslationY");
            device.DigitalOutSizeX = GetDetail(item, "DigitalOutSizeX");
            device.DigitalOutSizeY = GetDetail(item, "DigitalOutSizeY");
            device.Sl1TranslationX = GetDetail(item, "Sl1TranslationX");
            device.Sl1TranslationY = GetDetail(item, "Sl1TranslationY");
            device.Sl1SizeX = GetDetail(item, "Sl1SizeX");
            device.Sl1SizeY = GetDetail(item, "Sl1SizeY");
        }

        /// <summary>
        /// Loads the cartridge slots of a controller, with how many cartridges it takes.
        /// </summary>
        private static void LoadCartridgeSlots(CpuDeviceObject cpu, Device item)
        {
            cpu.MaxCartridge = GetDetail(item, "MaxCartridge");
            cpu.C1TranslationX = GetDetail(item, "C1TranslationX");
            cpu.C1TranslationY = GetDetail(item, "C1TranslationY");
            cpu.C1SizeX = GetDetail(item, "C1SizeX");
            cpu.C1SizeY = GetDetail(item, "C1SizeY");
            cpu.C2TranslationX = GetDetail(item, "C2TranslationX");
            cpu.C2TranslationY = GetDetail(item, "C2TranslationY");
            cpu.C2SizeX = GetDetail(item, "C2SizeX");
            cpu.C2SizeY = GetDetail(item, "C2SizeY");
        }

        /// <summary>
        /// Loads the second serial line slot of a controller.
        /// </summary>
        private static void LoadSerialLineSlot(CpuDeviceObject cpu, Device item)
        {
            cpu.Sl2TranslationX = GetDetail(item, "Sl2TranslationX");
            cpu.Sl2TranslationY = GetDetail(item, "Sl2TranslationY");
            cpu.Sl2SizeX = GetDetail(item, "Sl2SizeX");
            cpu.Sl2SizeY = GetDetail(item, "Sl2SizeY");
        }

        /// <summary>
        /// Loads the Ethernet slot of a controller.
        /// </summary>
        private static void LoadEthernetSlot(CpuDeviceObject cpu, Device item)
        {
            cpu.EthernetTranslationX = GetDetail(item, "EthernetTranslationX");
            cpu.EthernetTranslationY = GetDetail(item, "EthernetTranslationY");
            cpu.EthernetSizeX = GetDetail(item, "EthernetSizeX");
            cpu.EthernetSizeY = GetDetail(item, "EthernetSizeY");
        }

        /// <summary>
        /// Gives the configuration of serial line <paramref name="lineNumber"/> when the device
        /// offers it: the existing one, else a new one; null when the device has fewer lines.
        /// </summary>
        private static SerialLineEntity LoadSerialLineConfiguration(ProjectDescriptor currentProject, Device device, int lineNumber, SerialLineEntity serialLine)
        {
            if (device == null || device.GetSerialLineNumber() < lineNumber)
            {
                return null;
            }

            var line = serialLine ?? new SerialLineEntity();
            // A line without polarization takes the first one the controller supports.
            if (line.Polarization == null)
            {
                line.Polarization = device.SupportedPolarizations.FirstOrDefault();
            }
            return line;
        }

        /// <summary>
        /// Brings the EtherNet/IP assembly instances and sizes into the ranges of the controller
        /// (out of range gives the default) and sizes the assembly objects to match.
        /// </summary>
        private static void CheckEthernetIpValues(CpuDeviceObject cpu)
        {
            var technical = cpu.TechnicalConfiguration;
            var ethernetIp = cpu.EthernetConfiguration.EthernetIpEntity;
            ethernetIp.InputAssemblyInstance = InRange(ethernetIp.InputAssemblyInstance, technical.MinInputAssemblyInstance, technical.MaxInputAssemblyInstance, technical.DefaultInputAssemblyInstance);
            ethernetIp.OutputAssemblyInstance = InRange(ethernetIp.OutputAssemblyInstance, technical.MinOutputAssemblyInstance, technical.MaxOutputAssemblyInstance, technical.DefaultOutputAssemblyInstance);
            ethernetIp.InputAssemblySize = InRange(ethernetIp.InputAssemblySize, technical.MinInputAssemblySize, technical.MaxInputAssemblySize, technical.DefaultInputAssemblySize);
            ethernetIp.OutputAssemblySize = InRange(ethernetIp.OutputAssemblySize, technical.MinOutputAssemblySize, technical.MaxOutputAssemblySize, technical.DefaultOutputAssemblySize);

            PlcObjects.UpdateCollection(ethernetIp.InputAssemblySize, cpu.InputAssemblys, i => new NetworkObject { Address = "%IWE" + i, Index = i });
            PlcObjects.UpdateCollection(ethernetIp.OutputAssemblySize, cpu.OutputAssemblys, i => new NetworkObject { Address = "%QWE" + i, Index = i });
        }

        /// <summary>
        /// Brings the Modbus TCP register counts into the ranges of the controller (out of range
        /// gives the default) and sizes the register objects to match.
        /// </summary>
        private static void CheckModbusValues(CpuDeviceObject cpu)
        {
            var technical = cpu.TechnicalConfiguration;
            var modbus = cpu.EthernetConfiguration.ModbusTcpSlave;
            modbus.HoldingRegister = InRange(modbus.HoldingRegister, technical.MinHoldingRegister, technical.MaxHoldingRegister, technical.DefaultHoldingRegister);
            modbus.InputRegister = InRange(modbus.InputRegister, technical.MinInputRegister, technical.MaxInputRegister, technical.DefaultInputRegister);

            PlcObjects.UpdateCollection(modbus.HoldingRegister, cpu.HoldingRegisters, i => new NetworkObject { Address = "%IWM" + i, Index = i });
            PlcObjects.UpdateCollection(modbus.InputRegister, cpu.InputRegisters, i => new NetworkObject { Address = "%QWM" + i, Index = i });
        }

        private static int InRange(int value, int minimum, int maximum, int defaultValue)
        {
            return value < minimum || value > maximum ? defaultValue : value;
        }
    }
}
