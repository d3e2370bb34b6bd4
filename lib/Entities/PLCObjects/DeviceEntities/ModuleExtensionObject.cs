using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.Collections;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// An extension module of the controller.
    /// </summary>
    [Serializable]
    public class ModuleExtensionObject : DeviceObject, ICloneable
    {
        private bool _isOptionnal;
        private bool _supportDioFunctionalMode;
        private DIOFunctionalMode _dIOFunctionalMode = DIOFunctionalMode.NPNOrPNPSource;
        private int _holdupTime;
        private int _inputNb;

        /// <summary>
        /// Gets or sets whether the module is optional (the application runs without it).
        /// </summary>
        public bool IsOptionnal
        {
            get { return _isOptionnal; }
            set
            {
                if (_isOptionnal != value)
                {
                    _isOptionnal = value;
                    RaisePropertyChanged("IsOptionnal");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the module's digital I/O have a functional mode.
        /// </summary>
        public bool SupportDioFunctionalMode
        {
            get { return _supportDioFunctionalMode; }
            set
            {
                if (_supportDioFunctionalMode != value)
                {
                    _supportDioFunctionalMode = value;
                    RaisePropertyChanged("SupportDioFunctionalMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the functional mode of the digital I/O.
        /// </summary>
        public DIOFunctionalMode DIOFunctionalMode
        {
            get { return _dIOFunctionalMode; }
            set
            {
                if (_dIOFunctionalMode != value)
                {
                    _dIOFunctionalMode = value;
                    RaisePropertyChanged("DIOFunctionalMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the time the outputs hold their state when the bus fails (ms).
        /// </summary>
        public int HoldupTime
        {
            get { return _holdupTime; }
            set
            {
                if (_holdupTime != value)
                {
                    _holdupTime = value;
                    RaisePropertyChanged("HoldupTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of inputs.
        /// </summary>
        public int InputNb
        {
            get { return _inputNb; }
            set
            {
                if (_inputNb != value)
                {
                    _inputNb = value;
                    RaisePropertyChanged("InputNb");
                }
            }
        }

        /// <summary>
        /// Copies the module (its I/O copied too).
        /// </summary>
        public object Clone()
        {
            var clone = new ModuleExtensionObject();
            clone.Load(this);
            return clone;
        }

        /// <summary>
        /// Takes the configuration of another module: settings and copies of its I/O.
        /// </summary>
        public void Load(ModuleExtensionObject source)
        {
            if (source == null)
            {
                return;
            }

            CopySerializedProperties(source);
            DigitalInputs = Copy(source.DigitalInputs);
            DigitalOutputs = Copy(source.DigitalOutputs);
            AnalogInputs = Copy(source.AnalogInputs);
            AnalogOutputs = Copy(source.AnalogOutputs);
            AnalogInputsStatus = Copy(source.AnalogInputsStatus);
            AnalogOutputsStatus = Copy(source.AnalogOutputsStatus);
            HighSpeedCounters = Copy(source.HighSpeedCounters);
            PulseTrainOutputs = new ObservableCollectionExtended<IOObjects.PulseTrainOutput>(Copy(source.PulseTrainOutputs));
        }

        /// <summary>
        /// Disposes the objects of this module that the replacing module does not carry on
        /// (compared by address).
        /// </summary>
        public void DisposeExpansion(ModuleExtensionObject replacing)
        {
            CartridgeObject.DisposeReplaced(this, replacing);
        }

        private static ObservableCollection<T> Copy<T>(ObservableCollection<T> source) where T : BasePlcObject
        {
            return new ObservableCollection<T>(source.Select(o => (T)o.Clone()));
        }

    }
}
