using System;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// The controller of the configuration: its own I/O, serial lines, Ethernet port and Ethernet objects.
    /// </summary>
    [Serializable]
    public class CpuDeviceObject : ControllerBaseObject
    {
        private int _maxCartridge;
        private int _maxSerialLine;
        private bool _hasEthernet;
        private int _c1TranslationX;
        private int _c1TranslationY;
        private int _c1SizeX;
        private int _c1SizeY;
        private int _c2TranslationX;
        private int _c2TranslationY;
        private int _c2SizeX;
        private int _c2SizeY;
        private int _sl2TranslationX;
        private int _sl2TranslationY;
        private int _sl2SizeX;
        private int _sl2SizeY;
        private int _ethernetTranslationX;
        private int _ethernetTranslationY;
        private int _ethernetSizeX;
        private int _ethernetSizeY;

        /// <summary>
        /// Gets or sets the number of cartridge slots.
        /// </summary>
        public int MaxCartridge
        {
            get { return _maxCartridge; }
            set
            {
                if (_maxCartridge != value)
                {
                    _maxCartridge = value;
                    RaisePropertyChanged("MaxCartridge");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of serial lines.
        /// </summary>
        public int MaxSerialLine
        {
            get { return _maxSerialLine; }
            set
            {
                if (_maxSerialLine != value)
                {
                    _maxSerialLine = value;
                    RaisePropertyChanged("MaxSerialLine");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the controller has an Ethernet port.
        /// </summary>
        public bool HasEthernet
        {
            get { return _hasEthernet; }
            set
            {
                if (_hasEthernet != value)
                {
                    _hasEthernet = value;
                    RaisePropertyChanged("HasEthernet");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the C1 area on the controller picture.
        /// </summary>
        public int C1TranslationX
        {
            get { return _c1TranslationX; }
            set
            {
                if (_c1TranslationX != value)
                {
                    _c1TranslationX = value;
                    RaisePropertyChanged("C1TranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the C1 area on the controller picture.
        /// </summary>
        public int C1TranslationY
        {
            get { return _c1TranslationY; }
            set
            {
                if (_c1TranslationY != value)
                {
                    _c1TranslationY = value;
                    RaisePropertyChanged("C1TranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the C1 area on the controller picture.
        /// </summary>
        public int C1SizeX
        {
            get { return _c1SizeX; }
            set
            {
                if (_c1SizeX != value)
                {
                    _c1SizeX = value;
                    RaisePropertyChanged("C1SizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the C1 area on the controller picture.
        /// </summary>
        public int C1SizeY
        {
            get { return _c1SizeY; }
            set
            {
                if (_c1SizeY != value)
                {
                    _c1SizeY = value;
                    RaisePropertyChanged("C1SizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the C2 area on the controller picture.
        /// </summary>
        public int C2TranslationX
        {
            get { return _c2TranslationX; }
            set
            {
                if (_c2TranslationX != value)
                {
                    _c2TranslationX = value;
                    RaisePropertyChanged("C2TranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the C2 area on the controller picture.
        /// </summary>
        public int C2TranslationY
        {
            get { return _c2TranslationY; }
            set
            {
                if (_c2TranslationY != value)
                {
                    _c2TranslationY = value;
                    RaisePropertyChanged("C2TranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the C2 area on the controller picture.
        /// </summary>
        public int C2SizeX
        {
            get { return _c2SizeX; }
            set
            {
                if (_c2SizeX != value)
                {
                    _c2SizeX = value;
                    RaisePropertyChanged("C2SizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the C2 area on the controller picture.
        /// </summary>
        public int C2SizeY
        {
            get { return _c2SizeY; }
            set
            {
                if (_c2SizeY != value)
                {
                    _c2SizeY = value;
                    RaisePropertyChanged("C2SizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the Sl2 area on the controller picture.
        /// </summary>
        public int Sl2TranslationX
        {
            get { return _sl2TranslationX; }
            set
            {
                if (_sl2TranslationX != value)
                {
                    _sl2TranslationX = value;
                    RaisePropertyChanged("Sl2TranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the Sl2 area on the controller picture.
        /// </summary>
        public int Sl2TranslationY
        {
            get { return _sl2TranslationY; }
            set
            {
                if (_sl2TranslationY != value)
                {
                    _sl2TranslationY = value;
                    RaisePropertyChanged("Sl2TranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the Sl2 area on the controller picture.
        /// </summary>
        public int Sl2SizeX
        {
            get { return _sl2SizeX; }
            set
            {
                if (_sl2SizeX != value)
                {
                    _sl2SizeX = value;
                    RaisePropertyChanged("Sl2SizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the Sl2 area on the controller picture.
        /// </summary>
        public int Sl2SizeY
        {
            get { return _sl2SizeY; }
            set
            {
                if (_sl2SizeY != value)
                {
                    _sl2SizeY = value;
                    RaisePropertyChanged("Sl2SizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation X of the Ethernet area on the controller picture.
        /// </summary>
        public int EthernetTranslationX
        {
            get { return _ethernetTranslationX; }
            set
            {
                if (_ethernetTranslationX != value)
                {
                    _ethernetTranslationX = value;
                    RaisePropertyChanged("EthernetTranslationX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the translation Y of the Ethernet area on the controller picture.
        /// </summary>
        public int EthernetTranslationY
        {
            get { return _ethernetTranslationY; }
            set
            {
                if (_ethernetTranslationY != value)
                {
                    _ethernetTranslationY = value;
                    RaisePropertyChanged("EthernetTranslationY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size X of the Ethernet area on the controller picture.
        /// </summary>
        public int EthernetSizeX
        {
            get { return _ethernetSizeX; }
            set
            {
                if (_ethernetSizeX != value)
                {
                    _ethernetSizeX = value;
                    RaisePropertyChanged("EthernetSizeX");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size Y of the Ethernet area on the controller picture.
        /// </summary>
        public int EthernetSizeY
        {
            get { return _ethernetSizeY; }
            set
            {
                if (_ethernetSizeY != value)
                {
                    _ethernetSizeY = value;
                    RaisePropertyChanged("EthernetSizeY");
                }
            }
        }

        /// <summary>
        /// Gets or sets the EtherNet/IP input assembly words.
        /// </summary>
        public ObservableCollection<NetworkObject> InputAssemblys { get; set; } = new ObservableCollection<NetworkObject>();
        /// <summary>
        /// Gets or sets the EtherNet/IP output assembly words.
        /// </summary>
        public ObservableCollection<NetworkObject> OutputAssemblys { get; set; } = new ObservableCollection<NetworkObject>();
        /// <summary>
        /// Gets or sets the Modbus TCP holding registers.
        /// </summary>
        public ObservableCollection<NetworkObject> HoldingRegisters { get; set; } = new ObservableCollection<NetworkObject>();
        /// <summary>
        /// Gets or sets the Modbus TCP input registers.
        /// </summary>
        public ObservableCollection<NetworkObject> InputRegisters { get; set; } = new ObservableCollection<NetworkObject>();

    }
}
