using System;
using System.Collections.ObjectModel;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects
{
    /// <summary>
    /// The controller with what is plugged on it: cartridges, serial line and extension modules.
    /// </summary>
    [Serializable]
    public class PlcEntity : BaseEntity, ICloneable
    {
        private CpuDeviceObject _cpu = new CpuDeviceObject();
        private CartridgeObject _cartridge1;
        private CartridgeObject _cartridge2;
        private SerialLineEntity _serialLineConfiguration = new SerialLineEntity();

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        public CpuDeviceObject Cpu
        {
            get { return _cpu; }
            set
            {
                if (!Equals(_cpu, value))
                {
                    _cpu = value;
                    RaisePropertyChanged("Cpu");
                }
            }
        }

        /// <summary>
        /// Gets or sets the first cartridge, if any.
        /// </summary>
        public CartridgeObject Cartridge1
        {
            get { return _cartridge1; }
            set
            {
                if (!Equals(_cartridge1, value))
                {
                    _cartridge1 = value;
                    RaisePropertyChanged("Cartridge1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the second cartridge, if any.
        /// </summary>
        public CartridgeObject Cartridge2
        {
            get { return _cartridge2; }
            set
            {
                if (!Equals(_cartridge2, value))
                {
                    _cartridge2 = value;
                    RaisePropertyChanged("Cartridge2");
                }
            }
        }

        /// <summary>
        /// Gets or sets the first serial line.
        /// </summary>
        public SerialLineEntity SerialLineConfiguration
        {
            get { return _serialLineConfiguration; }
            set
            {
                if (!Equals(_serialLineConfiguration, value))
                {
                    _serialLineConfiguration = value;
                    RaisePropertyChanged("SerialLineConfiguration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the extension modules.
        /// </summary>
        public ObservableCollection<ModuleExtensionObject> Extensions { get; set; } = new ObservableCollection<ModuleExtensionObject>();

        /// <summary>
        /// Gets the second serial line: the controller's own, else that of a serial cartridge.
        /// </summary>
        public SerialLineEntity GetSL2Entity()
        {
            if (Cpu != null && Cpu.AdditionalSerialLineConfiguration != null)
            {
                return Cpu.AdditionalSerialLineConfiguration;
            }

            if (Cartridge1 != null && Cartridge1.AdditionalSerialLineConfiguration != null)
            {
                return Cartridge1.AdditionalSerialLineConfiguration;
            }

            return Cartridge2 != null ? Cartridge2.AdditionalSerialLineConfiguration : null;
        }

        /// <summary>
        /// Tells the subscribers that the Modbus TCP I/O scanner changed.
        /// </summary>
        public void RaiseTcpIoScanner()
        {
            RaisePropertyChanged("TcpIoScanner", false, true);
        }

        /// <summary>
        /// Takes the extension modules of another controller configuration (copies of them).
        /// </summary>
        public void Load(PlcEntity source)
        {
            if (source == null)
            {
                return;
            }

            Extensions.Clear();
            foreach (ModuleExtensionObject extension in source.Extensions)
            {
                Extensions.Add((ModuleExtensionObject)extension.Clone());
            }
        }

        /// <summary>
        /// Copies the configuration (controller, cartridges and line shared, extension modules copied).
        /// </summary>
        public object Clone()
        {
            var clone = new PlcEntity
            {
                Cpu = Cpu,
                Cartridge1 = Cartridge1,
                Cartridge2 = Cartridge2,
                SerialLineConfiguration = SerialLineConfiguration
            };
            clone.Load(this);
            return clone;
        }

    }
}
