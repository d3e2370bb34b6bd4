using System;
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Name, module flags and I/O symbols and comments of a device, as kept in the controller's metadata.
    /// </summary>
    [Serializable]
    public class DeviceMetadata
    {
        /// <summary>Creates empty device metadata.</summary>
        public DeviceMetadata()
        {
            AnalogInput = new List<AnalogIO>();
            AnalogInputStatus = new List<AnalogIoStatus>();
            AnalogOutput = new List<AnalogIO>();
            AnalogOutputStatus = new List<AnalogIoStatus>();
            DigitalInputs = new List<DiscretInput>();
            DigitalOutputs = new List<DiscretOutput>();
            HighSpeedCounters = new List<HighSpeedCounter>();
            PulseTrainOutputs = new List<PulseTrainOutput>();
            InputAssemblys = new List<NetworkObject>();
            OutputAssemblys = new List<NetworkObject>();
            InputRegisters = new List<NetworkObject>();
            HoldingRegisters = new List<NetworkObject>();
        }

        /// <summary>Name of the device.</summary>
        public string Name { get; set; }

        /// <summary>Operating mode of the analog inputs of the device.</summary>
        public DynamiqueEnumType InputModule { get; set; }

        /// <summary>Operating mode of the analog outputs of the device.</summary>
        public DynamiqueEnumType OutputModule { get; set; }

        /// <summary>Analog inputs.</summary>
        public List<AnalogIO> AnalogInput { get; set; }

        /// <summary>Status of the analog inputs.</summary>
        public List<AnalogIoStatus> AnalogInputStatus { get; set; }

        /// <summary>Analog outputs.</summary>
        public List<AnalogIO> AnalogOutput { get; set; }

        /// <summary>Status of the analog outputs.</summary>
        public List<AnalogIoStatus> AnalogOutputStatus { get; set; }

        /// <summary>Digital inputs.</summary>
        public List<DiscretInput> DigitalInputs { get; set; }

        /// <summary>Digital outputs.</summary>
        public List<DiscretOutput> DigitalOutputs { get; set; }

        /// <summary>High speed counters.</summary>
        public List<HighSpeedCounter> HighSpeedCounters { get; set; }

        /// <summary>Pulse train outputs.</summary>
        public List<PulseTrainOutput> PulseTrainOutputs { get; set; }

        /// <summary>Input assemblies (CPU only).</summary>
        public List<NetworkObject> InputAssemblys { get; set; }

        /// <summary>Output assemblies (CPU only).</summary>
        public List<NetworkObject> OutputAssemblys { get; set; }

        /// <summary>Input registers (CPU only).</summary>
        public List<NetworkObject> InputRegisters { get; set; }

        /// <summary>Holding registers (CPU only).</summary>
        public List<NetworkObject> HoldingRegisters { get; set; }
    }
}
