using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SerialLine;

namespace JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleEditor.ViewModels
{
    /// <summary>
    /// A remote server scanned by the Modbus TCP I/O scanner: a scanned device whose slave address is
    /// an IP address, with the unit ids of its init requests and channels.
    /// </summary>
    public class RemoteServerViewModel : IoScannerDeviceViewModel
    {
        /// <summary>
        /// The Modbus TCP scanner numbers its devices as line 5.
        /// </summary>
        private const int ModbusTcpLineNumber = 5;

        private string _initRequestUnitId;
        private string _channelUnitId;
        private bool _needSoMove;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteServerViewModel"/> class. The slave
        /// address is an IP address, so the serial slave address range is not checked.
        /// </summary>
        public RemoteServerViewModel(SerialLineIoScannerDeviceEntity device, int deviceId, TechnicalConfiguration technicalConfiguration)
            : base(device, deviceId, ModbusTcpLineNumber, technicalConfiguration, false)
        {
        }

        /// <summary>
        /// Gets or sets the unit id of the init requests.
        /// </summary>
        public string InitRequestUnitId
        {
            get { return _initRequestUnitId; }
            set
            {
                if (_initRequestUnitId != value)
                {
                    _initRequestUnitId = value;
                    OnPropertyChanged("InitRequestUnitId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the unit id of the channels.
        /// </summary>
        public string ChannelUnitId
        {
            get { return _channelUnitId; }
            set
            {
                if (_channelUnitId != value)
                {
                    _channelUnitId = value;
                    OnPropertyChanged("ChannelUnitId");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the catalogue device needs the motion tool (read from the catalogue).
        /// </summary>
        public bool NeedSoMove
        {
            get { return _needSoMove; }
            set
            {
                _needSoMove = value;
                OnCleanPropertyChanged("NeedSoMove");
            }
        }
    }
}
