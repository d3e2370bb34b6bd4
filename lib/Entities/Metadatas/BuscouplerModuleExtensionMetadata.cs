using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Metadatas
{
    /// <summary>
    /// Symbol and comment of one I/O of a module behind a bus coupler, as kept in the
    /// controller's metadata: bus address, device, module and field index, and the kind of I/O.
    /// </summary>
    [Serializable]
    public class BuscouplerModuleExtensionMetadata
    {
        /// <summary>Kind of I/O.</summary>
        public enum EntryType
        {
            /// <summary>Digital input.</summary>
            DigitalInput,
            /// <summary>Digital output.</summary>
            DigitalOutput,
            /// <summary>Analog input.</summary>
            AnalogInput,
            /// <summary>Analog output.</summary>
            AnalogOutput,
            /// <summary>Status of an analog input.</summary>
            AnalogInputStatus,
            /// <summary>Status of an analog output.</summary>
            AnalogOutputStatus,
            /// <summary>Extended analog input.</summary>
            ExtendedAnalogInput,
            /// <summary>Extended analog output.</summary>
            ExtendedAnalogOutput
        }

        /// <summary>Bus address of the coupler.</summary>
        public short AddressBC { get; set; }

        /// <summary>Index of the device on the bus.</summary>
        public short AddressDevice { get; set; }

        /// <summary>Index of the module on the device.</summary>
        public short AddressModuleExtension { get; set; }

        /// <summary>Index of the I/O in its list on the module.</summary>
        public short AddressField { get; set; }

        /// <summary>Kind of the I/O.</summary>
        public EntryType Entry { get; set; }

        /// <summary>Symbol of the I/O.</summary>
        public string Symbol { get; set; }

        /// <summary>Comment of the I/O.</summary>
        public string Comment { get; set; }
    }
}
