using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Configuration of a pulse output axis: output mode, backlash, software limits, velocities, accelerations and reference, zero-phase and probe inputs.
    /// </summary>
    [Serializable]
    public class PtoObject : BaseEntity
    {
        #region Fields

        private PtoOutputMode _outputMode;
        private string _outputModeFirstOutput;
        private string _outputModeSecondOutput;
        private ushort _backlashCompensation;
        private bool _softwareLimitsEnable;
        private int _softwareLowLimit = int.MinValue;
        private int _softwareHighLimit = int.MaxValue;
        private uint _maximumVelocity = 100000;
        private uint _startVelocity;
        private uint _stopVelocity;
        private uint _maximumAcceleration = 100000;
        private uint _maximumDeceleration = 100000;
        private uint _fastStopDeceleration = 5000;
        private PtoRefInputType _refInputType;
        private bool _refInputEnable;
        private string _refInput = "NotUsed";
        private PtoRefInputType _zPhaseInputType;
        private bool _zPhaseInputEnable;
        private string _zPhaseInput = "NotUsed";
        private bool _probeInputEnable;
        private string _probeInput = "NotUsed";

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the output mode.
        /// </summary>
        public PtoOutputMode OutputMode
        {
            get { return _outputMode; }
            set
            {
                if (!Equals(_outputMode, value))
                {
                    _outputMode = value;
                    RaisePropertyChanged("OutputMode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the output mode first output.
        /// </summary>
        public string OutputModeFirstOutput
        {
            get { return _outputModeFirstOutput; }
            set
            {
                if (!Equals(_outputModeFirstOutput, value))
                {
                    _outputModeFirstOutput = value;
                    RaisePropertyChanged("OutputModeFirstOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the output mode second output.
        /// </summary>
        public string OutputModeSecondOutput
        {
            get { return _outputModeSecondOutput; }
            set
            {
                if (!Equals(_outputModeSecondOutput, value))
                {
                    _outputModeSecondOutput = value;
                    RaisePropertyChanged("OutputModeSecondOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the backlash compensation.
        /// </summary>
        public ushort BacklashCompensation
        {
            get { return _backlashCompensation; }
            set
            {
                if (!Equals(_backlashCompensation, value))
                {
                    _backlashCompensation = value;
                    RaisePropertyChanged("BacklashCompensation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the software limits enable.
        /// </summary>
        public bool SoftwareLimitsEnable
        {
            get { return _softwareLimitsEnable; }
            set
            {
                if (!Equals(_softwareLimitsEnable, value))
                {
                    _softwareLimitsEnable = value;
                    RaisePropertyChanged("SoftwareLimitsEnable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the software low limit.
        /// </summary>
        public int SoftwareLowLimit
        {
            get { return _softwareLowLimit; }
            set
            {
                if (!Equals(_softwareLowLimit, value))
                {
                    _softwareLowLimit = value;
                    RaisePropertyChanged("SoftwareLowLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the software high limit.
        /// </summary>
        public int SoftwareHighLimit
        {
            get { return _softwareHighLimit; }
            set
            {
                if (!Equals(_softwareHighLimit, value))
                {
                    _softwareHighLimit = value;
                    RaisePropertyChanged("SoftwareHighLimit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum velocity.
        /// </summary>
        public uint MaximumVelocity
        {
            get { return _maximumVelocity; }
            set
            {
                if (!Equals(_maximumVelocity, value))
                {
                    _maximumVelocity = value;
                    RaisePropertyChanged("MaximumVelocity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start velocity.
        /// </summary>
        public uint StartVelocity
        {
            get { return _startVelocity; }
            set
            {
                if (!Equals(_startVelocity, value))
                {
                    _startVelocity = value;
                    RaisePropertyChanged("StartVelocity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the stop velocity.
        /// </summary>
        public uint StopVelocity
        {
            get { return _stopVelocity; }
            set
            {
                if (!Equals(_stopVelocity, value))
                {
                    _stopVelocity = value;
                    RaisePropertyChanged("StopVelocity");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum acceleration.
        /// </summary>
        public uint MaximumAcceleration
        {
            get { return _maximumAcceleration; }
            set
            {
                if (!Equals(_maximumAcceleration, value))
                {
                    _maximumAcceleration = value;
                    RaisePropertyChanged("MaximumAcceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum deceleration.
        /// </summary>
        public uint MaximumDeceleration
        {
            get { return _maximumDeceleration; }
            set
            {
                if (!Equals(_maximumDeceleration, value))
                {
                    _maximumDeceleration = value;
                    RaisePropertyChanged("MaximumDeceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the fast stop deceleration.
        /// </summary>
        public uint FastStopDeceleration
        {
            get { return _fastStopDeceleration; }
            set
            {
                if (!Equals(_fastStopDeceleration, value))
                {
                    _fastStopDeceleration = value;
                    RaisePropertyChanged("FastStopDeceleration");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ref input type.
        /// </summary>
        public PtoRefInputType RefInputType
        {
            get { return _refInputType; }
            set
            {
                if (!Equals(_refInputType, value))
                {
                    _refInputType = value;
                    RaisePropertyChanged("RefInputType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ref input enable.
        /// </summary>
        public bool RefInputEnable
        {
            get { return _refInputEnable; }
            set
            {
                if (!Equals(_refInputEnable, value))
                {
                    _refInputEnable = value;
                    RaisePropertyChanged("RefInputEnable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the ref input.
        /// </summary>
        public string RefInput
        {
            get { return _refInput; }
            set
            {
                if (!Equals(_refInput, value))
                {
                    _refInput = value;
                    RaisePropertyChanged("RefInput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the z phase input type.
        /// </summary>
        public PtoRefInputType ZPhaseInputType
        {
            get { return _zPhaseInputType; }
            set
            {
                if (!Equals(_zPhaseInputType, value))
                {
                    _zPhaseInputType = value;
                    RaisePropertyChanged("ZPhaseInputType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the z phase input enable.
        /// </summary>
        public bool ZPhaseInputEnable
        {
            get { return _zPhaseInputEnable; }
            set
            {
                if (!Equals(_zPhaseInputEnable, value))
                {
                    _zPhaseInputEnable = value;
                    RaisePropertyChanged("ZPhaseInputEnable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the z phase input.
        /// </summary>
        public string ZPhaseInput
        {
            get { return _zPhaseInput; }
            set
            {
                if (!Equals(_zPhaseInput, value))
                {
                    _zPhaseInput = value;
                    RaisePropertyChanged("ZPhaseInput");
                }
            }
        }

        /// <summary>
        /// Gets or sets the probe input enable.
        /// </summary>
        public bool ProbeInputEnable
        {
            get { return _probeInputEnable; }
            set
            {
                if (!Equals(_probeInputEnable, value))
                {
                    _probeInputEnable = value;
                    RaisePropertyChanged("ProbeInputEnable");
                }
            }
        }

        /// <summary>
        /// Gets or sets the probe input.
        /// </summary>
        public string ProbeInput
        {
            get { return _probeInput; }
            set
            {
                if (!Equals(_probeInput, value))
                {
                    _probeInput = value;
                    RaisePropertyChanged("ProbeInput");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Values an axis configuration starts with, by property name.
        /// </summary>
        private static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>
        {
            { "OutputMode", default(PtoOutputMode) },
            { "BacklashCompensation", (ushort)0 },
            { "SoftwareLimitsEnable", false },
            { "SoftwareLowLimit", int.MinValue },
            { "SoftwareHighLimit", int.MaxValue },
            { "MaximumVelocity", (uint)100000 },
            { "StartVelocity", (uint)0 },
            { "StopVelocity", (uint)0 },
            { "MaximumAcceleration", (uint)100000 },
            { "MaximumDeceleration", (uint)100000 },
            { "FastStopDeceleration", (uint)5000 },
            { "RefInputType", default(PtoRefInputType) },
            { "RefInputEnable", false },
            { "RefInput", "NotUsed" },
            { "ZPhaseInputType", default(PtoRefInputType) },
            { "ZPhaseInputEnable", false },
            { "ZPhaseInput", "NotUsed" },
            { "ProbeInputEnable", false },
            { "ProbeInput", "NotUsed" }
        };

        /// <summary>
        /// Gets the value the property <paramref name="propertyName"/> of a new axis configuration (the same for every axis)
        /// has, boxed in the property's type.
        /// </summary>
        public object GetDefaultValue(string propertyName)
        {
            object value;
            if (!Defaults.TryGetValue(propertyName, out value))
            {
                throw new ArgumentException("No default value for " + propertyName, "propertyName");
            }

            return value;
        }

        /// <summary>
        /// Copies the configuration, without its subscribers.
        /// </summary>
        public PtoObject Clone()
        {
            var clone = new PtoObject();
            foreach (var property in typeof(PtoObject).GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.DeclaringType == typeof(PtoObject))
                {
                    property.SetValue(clone, property.GetValue(this, null), null);
                }
            }

            return clone;
        }

        #endregion
    }
}
