/*
 * Presents a Controller's identity and network parameters as strings for the device view models.
 * Each property reads the controller again on every access, so the values follow its current
 * state.
 */
using System;
using Elau.Netmanage.Core.Controller;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleCommissioning.Connection
{
    public class NetManageDevice
    {
        private Controller _device;

        /// <summary>
        /// These control characters are trimmed from both ends of NetworkName, and from no other
        /// property.
        /// </summary>
        private readonly char[] invalidChar = new[]
                                                  {
                                                      '\u0001', '\n',
                                                      '\r'
                                                  };

        /// <summary>
        /// The device is not checked for null, and every property dereferences it.
        /// </summary>
        public NetManageDevice(Controller device)
        {
            _device = device;
        }

        public string ID
        {
            get
            {
                return _device.ID;
            }
        }

        public string MacAddress
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.MAC_Address);
            }
        }

        public string IpAddress
        {
            get
            {
                return _device.ConnectionIpAddress;
            }
        }

        public string SubnetMask
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.SubnetMask);
            }
        }

        public string GatewayAddress
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.GatewayAddress);
            }
        }

        public string IpMode
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.IPMode);
            }
        }

        public string NetworkName
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.NetWorkName).Trim(invalidChar);
            }
        }

        public string NetbiosName
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.NetBiosName);
            }
        }

        public string SignalState
        {
            get
            {
                // Read with a string key instead of a ControllerParameter, and returned
                // unformatted; GetFlashabilisation parses it as an integer.
                return _device["SignalState"];
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.FirmwareVersion);
            }
        }

        public string ProjectName
        {
            get
            {
                return _device.GetFormattedValue(ControllerParameter.ProjectName);
            }
        }

        public string Reference
        {
            get
            {
                uint bootProjectVersion;
                // When the boot project version parses as an unsigned integer, 200000 is
                // subtracted and the result is cast to ushort as a hardware id for the catalog
                // lookup; for example, 200042 gives 42. If parsing fails or the catalog returns
                // nothing, the formatted boot project version itself is returned.
                if (uint.TryParse(_device.GetValue(ControllerParameter.BootProjectVersion), out bootProjectVersion))
                {
                    var hardwareId = (ushort)(bootProjectVersion - 200000);
                    var cpuRef = Catalog.BusinessCatalog.CatalogHelper.GetCpuReferenceByHarwareId(hardwareId);
                    if (!string.IsNullOrEmpty(cpuRef))
                    {
                        return cpuRef;
                    }
                }

                return _device.GetFormattedValue(ControllerParameter.BootProjectVersion);
            }
        }
    }
}
