using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Drive;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Helpers
{
    /// <summary>
    /// Finds the I/O scanner of a project (serial line 1, serial line 2 or Modbus TCP) and builds the addresses
    /// of its devices. Device addresses are numbered from the scanner's bus index times 100 plus the device id
    /// (%IWNS103 = device 3 of serial line 1).
    /// </summary>
    public static class IoScannerHelper
    {
        /// <summary>
        /// Bus index of the I/O scanner on the first serial line.
        /// </summary>
        public const int SerialLine1BusIndex = 1;

        /// <summary>
        /// Bus index of the I/O scanner on the second serial line.
        /// </summary>
        public const int SerialLine2BusIndex = 2;

        /// <summary>
        /// Bus index of the Modbus TCP I/O scanner.
        /// </summary>
        public const int ModbusTcpBusIndex = 3;

        private static readonly Regex ScannerAddressRegex = new Regex(@"^%(?<kind>IWNS|IN|QN|IWN|QWN)(?<device>\d+)(\.(?<channel>\d+))?", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Gets the project's I/O scanner and its bus index (1 and 2 = serial lines, 3 = Modbus TCP); null and 0 when there is none.
        /// </summary>
        public static IoScannerEntityBase GetIoScannerEntity(ProjectDescriptor project, out int busIndex)
        {
            return GetIoScannerEntity(project, out busIndex, false);
        }

        /// <summary>
        /// Gets the project's I/O scanner and its bus index (1 and 2 = serial lines, 3 = Modbus TCP); null and 0 when there is none.
        /// With <paramref name="withDevicesOnly"/>, a scanner that scans no device counts as none.
        /// </summary>
        public static IoScannerEntityBase GetIoScannerEntity(ProjectDescriptor project, out int busIndex, bool withDevicesOnly)
        {
            busIndex = 0;
            PlcEntity plc = project != null && project.HardwareConfiguration != null ? project.HardwareConfiguration.Plc : null;
            if (plc == null)
            {
                return null;
            }

            IoScannerEntityBase found = null;
            if (IsIoScannerLine(plc.SerialLineConfiguration))
            {
                found = plc.SerialLineConfiguration.IoScannerEntity;
                busIndex = SerialLine1BusIndex;
            }
            else if (IsIoScannerLine(plc.GetSL2Entity()))
            {
                found = plc.GetSL2Entity().IoScannerEntity;
                busIndex = SerialLine2BusIndex;
            }
            else if (plc.Cpu != null && plc.Cpu.EthernetConfiguration != null && plc.Cpu.EthernetConfiguration.ModbusTcpSlave != null
                     && plc.Cpu.EthernetConfiguration.ModbusTcpSlave.IsIoScanner)
            {
                found = plc.Cpu.EthernetConfiguration.ModbusTcpSlave;
                busIndex = ModbusTcpBusIndex;
            }

            if (found == null || (withDevicesOnly && found.Devices.Count == 0))
            {
                busIndex = 0;
                return null;
            }

            return found;
        }

        /// <summary>
        /// Gets the number the project's I/O scanner devices are addressed from (bus index times 100), 0 without scanner.
        /// </summary>
        public static int GetIoScannerDeviceIndex(ProjectDescriptor project)
        {
            int busIndex;
            return GetIoScannerEntity(project, out busIndex) != null ? busIndex * 100 : 0;
        }

        /// <summary>
        /// Tells whether an I/O scanner output (%QN, %QWN, with or without bit extraction) of the current project
        /// may not be written by the program: the outputs of drive devices belong to their drive function block,
        /// and those a bus coupler exchanges carry the outputs of its modules.
        /// </summary>
        public static bool IsAddressReadOnly(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            Match match = ScannerAddressRegex.Match(address.Trim());
            if (!match.Success)
            {
                return false;
            }

            ProjectDescriptor project = SoMachineBasicContext.Instance.CurrentProject;
            int busIndex;
            IoScannerEntityBase ioScanner = GetIoScannerEntity(project, out busIndex);
            if (ioScanner == null)
            {
                return false;
            }

            int deviceNumber = int.Parse(match.Groups["device"].Value, CultureInfo.InvariantCulture);
            SerialLineIoScannerDeviceEntity device = ioScanner.Devices.FirstOrDefault(d => busIndex * 100 + d.DeviceId == deviceNumber);
            if (device == null)
            {
                return false;
            }

            string trimmed = address.Trim();
            return IsDriveDevice(device.DeviceGeneralType)
                   || !string.Equals(PlcObjects.ConvertBackInstructionFromBusCoupler(project, trimmed), trimmed, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds in the scanner (without registering them in a project) the addresses of all its devices and
        /// channels, the devices numbered from the project's device index.
        /// </summary>
        public static void CreateAllDeviceAddresses(ProjectDescriptor project, IoScannerEntityBase ioScannerEntity)
        {
            CreateAllDeviceAddresses(GetIoScannerDeviceIndex(project), ioScannerEntity);
        }

        /// <summary>
        /// Builds in the scanner (without registering them in a project) the addresses of all its devices and
        /// channels: device status %IWNSd, channel status %IWNSd.c, the data objects the channel's access type
        /// exchanges (%INd.c.i, %QNd.c.i, %IWNd.c.i, %QWNd.c.i) and the drives; d = deviceIndex + device id.
        /// </summary>
        public static void CreateAllDeviceAddresses(int deviceIndex, IoScannerEntityBase ioScannerEntity)
        {
            if (ioScannerEntity == null)
            {
                return;
            }

            foreach (SerialLineIoScannerDeviceEntity device in ioScannerEntity.Devices)
            {
                int number = deviceIndex + device.DeviceId;
                AddOnce(ioScannerEntity.RegisterDeviceStatusIoScanner, string.Format(CultureInfo.InvariantCulture, "%IWNS{0}", number));
                if (!string.IsNullOrEmpty(device.Address) && ioScannerEntity.Drives.All(d => d.Address != device.Address))
                {
                    ioScannerEntity.Drives.Add(new Drive { Address = device.Address });
                }

                foreach (SerialLineIoScannerChannelEntity channel in device.Channels)
                {
                    AddOnce(ioScannerEntity.RegisterInputsStatusIoScanner, string.Format(CultureInfo.InvariantCulture, "%IWNS{0}.{1}", number, channel.ChannelId));
                    bool digitalIn, digitalOut, registerIn, registerOut;
                    GetExchangedObjects(channel.AccessType, out digitalIn, out digitalOut, out registerIn, out registerOut);
                    for (int i = 0; digitalIn && i < channel.ReadLength; i++)
                    {
                        AddOnce(ioScannerEntity.DigitalInputsIoScanner, ChannelAddress("%IN", number, channel, i), channel.Name);
                    }

                    for (int i = 0; digitalOut && i < channel.WriteLength; i++)
                    {
                        AddOnce(ioScannerEntity.DigitalOutputsIoScanner, ChannelAddress("%QN", number, channel, i), channel.Name);
                    }

                    for (int i = 0; registerIn && i < channel.ReadLength; i++)
                    {
                        AddOnce(ioScannerEntity.RegisterInputsIoScanner, ChannelAddress("%IWN", number, channel, i), channel.Name);
                    }

                    for (int i = 0; registerOut && i < channel.WriteLength; i++)
                    {
                        AddOnce(ioScannerEntity.RegisterOutputsIoScanner, ChannelAddress("%QWN", number, channel, i), channel.Name);
                    }
                }
            }

            Renumber(ioScannerEntity.RegisterDeviceStatusIoScanner);
            Renumber(ioScannerEntity.RegisterInputsStatusIoScanner);
            Renumber(ioScannerEntity.DigitalInputsIoScanner);
            Renumber(ioScannerEntity.DigitalOutputsIoScanner);
            Renumber(ioScannerEntity.RegisterInputsIoScanner);
            Renumber(ioScannerEntity.RegisterOutputsIoScanner);
            Renumber(ioScannerEntity.Drives);
        }

        private static bool IsIoScannerLine(SerialLineEntity line)
        {
            return line != null && line.Protocol == Protocol.IoScanner && line.IoScannerEntity != null;
        }

        private static bool IsDriveDevice(IoScannerDeviceType type)
        {
            return type == IoScannerDeviceType.Drive || type == IoScannerDeviceType.DriveInterface || type == IoScannerDeviceType.EtherNetIPDrive;
        }

        private static void GetExchangedObjects(IoScannerChannelAccessType accessType, out bool digitalIn, out bool digitalOut, out bool registerIn, out bool registerOut)
        {
            digitalIn = accessType == IoScannerChannelAccessType.Default || accessType == IoScannerChannelAccessType.SendReceiveRegister
                        || accessType == IoScannerChannelAccessType.Digital_Read || accessType == IoScannerChannelAccessType.Coils_FC_01;
            digitalOut = accessType == IoScannerChannelAccessType.SendReceiveBit || accessType == IoScannerChannelAccessType.StaticBit
                         || accessType == IoScannerChannelAccessType.Digital_Write || accessType == IoScannerChannelAccessType.Coils_FC_15;
            registerIn = accessType == IoScannerChannelAccessType.SendReceiveRegisterPerCommand || accessType == IoScannerChannelAccessType.SendReceiveRegisterToggle
                         || accessType == IoScannerChannelAccessType.AutomaticDetection || accessType == IoScannerChannelAccessType.Analog_Read
                         || accessType == IoScannerChannelAccessType.Registers_FC_04 || accessType == IoScannerChannelAccessType.Analog_Read_Write;
            registerOut = accessType == IoScannerChannelAccessType.StaticRegisterPerCommand || accessType == IoScannerChannelAccessType.StaticRegisterToggle
                          || accessType == IoScannerChannelAccessType.AutomaticDetection || accessType == IoScannerChannelAccessType.Analog_Write
                          || accessType == IoScannerChannelAccessType.Registers_FC_16 || accessType == IoScannerChannelAccessType.Analog_Read_Write;
        }

        private static string ChannelAddress(string prefix, int deviceNumber, SerialLineIoScannerChannelEntity channel, int index)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}.{2}.{3}", prefix, deviceNumber, channel.ChannelId, index);
        }

        private static void AddOnce(IList<RegisterIoScannerStatus> list, string address)
        {
            if (list.All(o => o.Address != address))
            {
                list.Add(new RegisterIoScannerStatus { Address = address });
            }
        }

        private static void AddOnce(IList<DigitalIoScanner> list, string address, string channel)
        {
            if (list.All(o => o.Address != address))
            {
                list.Add(new DigitalIoScanner { Address = address, Channel = channel });
            }
        }

        private static void AddOnce(IList<RegisterIoScanner> list, string address, string channel)
        {
            if (list.All(o => o.Address != address))
            {
                list.Add(new RegisterIoScanner { Address = address, Channel = channel });
            }
        }

        private static void Renumber<T>(IList<T> list) where T : BasePlcObject
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].Index = i;
            }
        }
    }
}
