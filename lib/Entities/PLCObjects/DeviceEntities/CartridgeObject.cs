using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// A cartridge plugged in the controller (I/O or serial line).
    /// </summary>
    [Serializable]
    public class CartridgeObject : DeviceObject
    {
        private SerialLineEntity _additionalSerialLineConfiguration;

        /// <summary>
        /// Gets or sets the configuration of the cartridge's serial line, if any.
        /// </summary>
        public SerialLineEntity AdditionalSerialLineConfiguration
        {
            get { return _additionalSerialLineConfiguration; }
            set
            {
                if (!Equals(_additionalSerialLineConfiguration, value))
                {
                    _additionalSerialLineConfiguration = value;
                    RaisePropertyChanged("AdditionalSerialLineConfiguration");
                }
            }
        }

        /// <summary>
        /// Disposes the objects of this cartridge that the replacing cartridge does not carry on
        /// (compared by address).
        /// </summary>
        public void DisposeCartridge(CartridgeObject replacing)
        {
            DisposeReplaced(this, replacing);
        }

        internal static void DisposeReplaced(DeviceObject previous, DeviceObject replacing)
        {
            var kept = replacing == null
                ? new System.Collections.Generic.HashSet<string>()
                : new System.Collections.Generic.HashSet<string>(AllObjects(replacing).Select(o => o.Address).Where(a => a != null));
            foreach (BasePlcObject plcObject in AllObjects(previous).Where(o => o.Address == null || !kept.Contains(o.Address)).ToList())
            {
                plcObject.Dispose();
            }
        }

        private static System.Collections.Generic.IEnumerable<BasePlcObject> AllObjects(DeviceObject device)
        {
            return device.DigitalInputs.Cast<BasePlcObject>().Concat(device.DigitalOutputs).Concat(device.AnalogInputs).Concat(device.AnalogOutputs)
                         .Concat(device.AnalogInputsStatus).Concat(device.AnalogOutputsStatus).Concat(device.HighSpeedCounters).Concat(device.PulseTrainOutputs);
        }

    }
}
