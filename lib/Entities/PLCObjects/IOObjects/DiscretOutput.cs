using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Monitoring;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.Tools;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// A digital output (%Q).
    /// </summary>
    [Serializable]
    public class DiscretOutput : BasePlcObject, IMonitorableSingleObject, IForcableValue, IForcableObject
    {
        private bool? _value;
        private bool _status;
        private bool _fallbackValue;

        /// <summary>
        /// Gets or sets the monitored value.
        /// </summary>
        public bool? Value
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
        /// Gets or sets whether the output keeps its value when the controller stops (no fallback).
        /// </summary>
        public bool Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value the output takes when the controller stops.
        /// </summary>
        public bool FallbackValue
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
        /// Replaces the usages of the output with the given ones.
        /// </summary>
        public void ReplaceUsages(IEnumerable<string> usages)
        {
            var list = new List<string>(usages ?? new string[0]);
            ClearUsages();
            foreach (string usage in list)
            {
                AddUsage(usage);
            }
        }

        /// <summary>
        /// An output with a fallback set is a configured output.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return !Status && !FallbackValue;
        }

        /// <summary>
        /// Takes symbol, comment and configuration (status, fallback value) of another output.
        /// </summary>
        public void Load(DiscretOutput source)
        {
            if (source == null)
            {
                return;
            }

            LoadSymbolAndComment(source);
            Status = source.Status;
            FallbackValue = source.FallbackValue;
        }
    }
}
