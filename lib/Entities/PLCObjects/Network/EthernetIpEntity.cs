using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Network
{
    /// <summary>
    /// EtherNet/IP adapter settings: the assemblies exchanged with the scanner.
    /// </summary>
    [Serializable]
    public class EthernetIpEntity : BaseEntity
    {
        private bool _ethernetIpEnabled;
        private int _inputAssemblyInstance;
        private int _inputAssemblySize;
        private int _outputAssemblyInstance;
        private int _outputAssemblySize;

        /// <summary>
        /// Gets or sets whether the EtherNet/IP adapter runs.
        /// </summary>
        public bool EthernetIpEnabled
        {
            get { return _ethernetIpEnabled; }
            set
            {
                if (_ethernetIpEnabled != value)
                {
                    _ethernetIpEnabled = value;
                    RaisePropertyChanged("EthernetIpEnabled");
                }
            }
        }

        /// <summary>
        /// Gets or sets the instance of the input assembly.
        /// </summary>
        public int InputAssemblyInstance
        {
            get { return _inputAssemblyInstance; }
            set
            {
                if (_inputAssemblyInstance != value)
                {
                    _inputAssemblyInstance = value;
                    RaisePropertyChanged("InputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the input assembly (words).
        /// </summary>
        public int InputAssemblySize
        {
            get { return _inputAssemblySize; }
            set
            {
                if (_inputAssemblySize != value)
                {
                    _inputAssemblySize = value;
                    RaisePropertyChanged("InputAssemblySize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the instance of the output assembly.
        /// </summary>
        public int OutputAssemblyInstance
        {
            get { return _outputAssemblyInstance; }
            set
            {
                if (_outputAssemblyInstance != value)
                {
                    _outputAssemblyInstance = value;
                    RaisePropertyChanged("OutputAssemblyInstance");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the output assembly (words).
        /// </summary>
        public int OutputAssemblySize
        {
            get { return _outputAssemblySize; }
            set
            {
                if (_outputAssemblySize != value)
                {
                    _outputAssemblySize = value;
                    RaisePropertyChanged("OutputAssemblySize");
                }
            }
        }
    }
}
