using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Entities.ProjectProperties;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService.Objects
{
    /// <summary>
    /// One reading of the connected controller's status: state, devices, and system bits and words.
    /// </summary>
    public class PlcStatusInfo
    {
        private readonly Dictionary<string, string> _systemWords = new Dictionary<string, string>();
        private readonly Dictionary<string, bool> _systemBits = new Dictionary<string, bool>();
        private readonly List<DeviceInfo> _modules = new List<DeviceInfo>();

        /// <summary>
        /// Gets or sets whether a controller is connected.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Gets or sets the controller state.
        /// </summary>
        public PlcStates State { get; set; }

        /// <summary>
        /// Gets or sets whether the application in the controller is the one last generated.
        /// </summary>
        public bool IsApplicationSynchronized { get; set; }

        /// <summary>
        /// Gets or sets whether the modules the controller sees match its configuration.
        /// </summary>
        public bool IsHardwareConsistent { get; set; }

        /// <summary>
        /// Gets or sets the commercial reference of the connected controller.
        /// </summary>
        public string CpuReference { get; set; }

        /// <summary>
        /// Gets or sets the identity of the connected controller.
        /// </summary>
        public DeviceInfo Cpu { get; set; }

        /// <summary>
        /// Gets or sets the firmware version of the connected controller.
        /// </summary>
        public CpuFirmwareVersion FirmwareVersion { get; set; }

        /// <summary>
        /// Gets the expansion modules the controller sees, in their order.
        /// </summary>
        public List<DeviceInfo> Modules
        {
            get { return _modules; }
        }

        /// <summary>
        /// Gets the system words (%SWn) by address.
        /// </summary>
        public Dictionary<string, string> SystemWords
        {
            get { return _systemWords; }
        }

        /// <summary>
        /// Gets the system bits (%Sn) by address.
        /// </summary>
        public Dictionary<string, bool> SystemBits
        {
            get { return _systemBits; }
        }
    }
}
