/*
 * Lists the node kinds in the hardware tree. They cover configuration messages, the CPU,
 * cartridges and extensions with their shadow variants, I/O channels, the serial line and its
 * protocols, Modbus, Ethernet, the IO bus, bus couplers and I/O scanner devices.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleHardwareTree
{
    public enum ModuleHardwareTreeItemType
    {
        /// <summary>
        /// No values are set explicitly, so ConfMessage is zero, and inserting a member anywhere
        /// shifts every later value.
        /// </summary>
        ConfMessage, 
        Extension,
        ShadowExtension,
        Cpu,
        Cartridge1,
        Cartridge2,
        ShadowCartridge1,
        ShadowCartridge2,
        DigitalInput,
        DigitalOutput,
        AnalogInput,
        AnalogOutput,
        SerialLine,
        SerialLineProtocolModbus,
        SerialLineProtocolAscii,
        SerialLineProtocolDisplay,
        SerialLineProtocolIoScanner,
        SerialLineProtocolIoScannerOtherDevice,
        SerialLineProtocolIoScannerTM3BCDevice,
        CpuBehavior,
        HighSpeedCounter,
        PulseTrainOutput,
        Modbus,
        ModbusIoScannerOtherDevice,
        ModbusIoScannerTM3BCDevice,
        Ethernet,
        IoBus,
        IoBusBusCouplerSerial,
        IoBusBusCouplerEthernet,
        EthernetIp,
        CartridgeAnalogInput,
        TM2ARI8HTAnalogInput,
        TM3TI8TAnalogInput,
        BusCoupler,
        PlcIoBus,
        ModuleIoBus,
        SerialLineIoScannerDevice,
        SerialLineIoScannerIOModule,
        ModbusSerialLineIoScannerDevice,
        ModbusSerialLineIoScannerIOModule,
        ModbusSerialLineIoScannerIoBus,
    }
}
