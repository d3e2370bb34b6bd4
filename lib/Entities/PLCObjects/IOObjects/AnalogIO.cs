using System;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// An analog input (%IW) or output (%QW) with its range and sensor settings; its value is known while monitoring.
    /// </summary>
    [Serializable]
    public class AnalogIO : BasePlcObject, IMonitorableSingleObject
    {
        private bool _isInput;
        private short? _value;
        private int _minimum;
        private int _maximum;
        private short _fallbackValue;
        private int _inputFilter;
        private bool _chartCalculation;
        private int _t;
        private double _t1;
        private double _t2;
        private int _r;
        private double _r1;
        private double _r2;
        private int _b;
        private int _activation;
        private int _reactivation;
        private DynamiqueEnumType _type;
        private DynamiqueEnumType _scope;
        private DynamiqueEnumType _sampling;

        /// <summary>
        /// Gets or sets the type of the channel (voltage, current, temperature …), a value of the catalogue.
        /// </summary>
        public DynamiqueEnumType Type
        {
            get { return _type; }
            set
            {
                if (!Equals(_type, value))
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Gets or sets the range of the channel, a value of the catalogue.
        /// </summary>
        public DynamiqueEnumType Scope
        {
            get { return _scope; }
            set
            {
                if (!Equals(_scope, value))
                {
                    _scope = value;
                    RaisePropertyChanged("Scope");
                }
            }
        }

        /// <summary>
        /// Gets or sets the sampling of the channel, a value of the catalogue.
        /// </summary>
        public DynamiqueEnumType Sampling
        {
            get { return _sampling; }
            set
            {
                if (!Equals(_sampling, value))
                {
                    _sampling = value;
                    RaisePropertyChanged("Sampling");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the channel is an input.
        /// </summary>
        public bool IsInput
        {
            get { return _isInput; }
            set
            {
                if (_isInput != value)
                {
                    _isInput = value;
                    RaisePropertyChanged("IsInput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the monitored value.
        /// </summary>
        public short? Value
        {
            get { return _value; }
            set
            {
                if (!Equals(_value, value))
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum of the range.
        /// </summary>
        public int Minimum
        {
            get { return _minimum; }
            set
            {
                if (_minimum != value)
                {
                    _minimum = value;
                    RaisePropertyChanged("Minimum");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum of the range.
        /// </summary>
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                if (_maximum != value)
                {
                    _maximum = value;
                    RaisePropertyChanged("Maximum");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value an output takes when the controller stops.
        /// </summary>
        public short FallbackValue
        {
            get { return _fallbackValue; }
            set
            {
                if (_fallbackValue != value)
                {
                    _fallbackValue = value;
                    RaisePropertyChanged("FallbackValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter of an input.
        /// </summary>
        public int InputFilter
        {
            get { return _inputFilter; }
            set
            {
                if (_inputFilter != value)
                {
                    _inputFilter = value;
                    RaisePropertyChanged("InputFilter");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the thermistor values come from the chart.
        /// </summary>
        public bool ChartCalculation
        {
            get { return _chartCalculation; }
            set
            {
                if (_chartCalculation != value)
                {
                    _chartCalculation = value;
                    RaisePropertyChanged("ChartCalculation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature parameter T of a thermistor.
        /// </summary>
        public int T
        {
            get { return _t; }
            set
            {
                if (_t != value)
                {
                    _t = value;
                    RaisePropertyChanged("T");
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature T1 of a thermistor.
        /// </summary>
        public double T1
        {
            get { return _t1; }
            set
            {
                if (_t1 != value)
                {
                    _t1 = value;
                    RaisePropertyChanged("T1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature T2 of a thermistor.
        /// </summary>
        public double T2
        {
            get { return _t2; }
            set
            {
                if (_t2 != value)
                {
                    _t2 = value;
                    RaisePropertyChanged("T2");
                }
            }
        }

        /// <summary>
        /// Gets or sets the resistance parameter R of a thermistor.
        /// </summary>
        public int R
        {
            get { return _r; }
            set
            {
                if (_r != value)
                {
                    _r = value;
                    RaisePropertyChanged("R");
                }
            }
        }

        /// <summary>
        /// Gets or sets the resistance R1 of a thermistor.
        /// </summary>
        public double R1
        {
            get { return _r1; }
            set
            {
                if (_r1 != value)
                {
                    _r1 = value;
                    RaisePropertyChanged("R1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the resistance R2 of a thermistor.
        /// </summary>
        public double R2
        {
            get { return _r2; }
            set
            {
                if (_r2 != value)
                {
                    _r2 = value;
                    RaisePropertyChanged("R2");
                }
            }
        }

        /// <summary>
        /// Gets or sets the B constant of a thermistor.
        /// </summary>
        public int B
        {
            get { return _b; }
            set
            {
                if (_b != value)
                {
                    _b = value;
                    RaisePropertyChanged("B");
                }
            }
        }

        /// <summary>
        /// Gets or sets the activation threshold.
        /// </summary>
        public int Activation
        {
            get { return _activation; }
            set
            {
                if (_activation != value)
                {
                    _activation = value;
                    RaisePropertyChanged("Activation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the reactivation threshold.
        /// </summary>
        public int Reactivation
        {
            get { return _reactivation; }
            set
            {
                if (_reactivation != value)
                {
                    _reactivation = value;
                    RaisePropertyChanged("Reactivation");
                }
            }
        }

        /// <summary>
        /// Takes symbol, comment and configuration of another channel.
        /// </summary>
        public void Load(AnalogIO source)
        {
            LoadSymbolAndComment(source);
            LoadConfiguration(source);
        }

        /// <summary>
        /// Takes the configuration (range, sensor, fallback) of another channel.
        /// </summary>
        public void LoadConfiguration(AnalogIO source)
        {
            if (source == null)
            {
                return;
            }

            Type = source.Type;
            Scope = source.Scope;
            Sampling = source.Sampling;
            Minimum = source.Minimum;
            Maximum = source.Maximum;
            FallbackValue = source.FallbackValue;
            InputFilter = source.InputFilter;
            ChartCalculation = source.ChartCalculation;
            T = source.T;
            T1 = source.T1;
            T2 = source.T2;
            R = source.R;
            R1 = source.R1;
            R2 = source.R2;
            B = source.B;
            Activation = source.Activation;
            Reactivation = source.Reactivation;
        }

        /// <summary>
        /// Marks the channel unchanged.
        /// </summary>
        public void SetClean()
        {
            SetDeepClean();
        }

        /// <summary>
        /// A channel with a range, filter or fallback set is a configured channel.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return Minimum == 0 && Maximum == 0 && FallbackValue == 0 && InputFilter == 0;
        }

    }
}
