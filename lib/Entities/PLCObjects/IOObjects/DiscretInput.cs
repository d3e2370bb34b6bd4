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
    /// A digital input (%I).
    /// </summary>
    [Serializable]
    public class DiscretInput : BasePlcObject, IMonitorableSingleObject, IForcableValue, IForcableObject
    {
        private bool? _value;
        private Filterings _filtering = Filterings.Filter_3_ms;
        private DIFilterings _dIFiltering;
        private DILatch _dILatch;
        private bool _latched;
        private bool _runStop;
        private TriggerEventTypeEnum _deactivation;
        private int _priority;
        private string _subroutineNumber;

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
        /// Gets or sets the filter.
        /// </summary>
        public Filterings Filtering
        {
            get { return _filtering; }
            set
            {
                if (_filtering != value)
                {
                    _filtering = value;
                    RaisePropertyChanged("Filtering");
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter of a fast input.
        /// </summary>
        public DIFilterings DIFiltering
        {
            get { return _dIFiltering; }
            set
            {
                if (_dIFiltering != value)
                {
                    _dIFiltering = value;
                    RaisePropertyChanged("DIFiltering");
                }
            }
        }

        /// <summary>
        /// Gets or sets the latching.
        /// </summary>
        public DILatch DILatch
        {
            get { return _dILatch; }
            set
            {
                if (_dILatch != value)
                {
                    _dILatch = value;
                    RaisePropertyChanged("DILatch");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the input is latched.
        /// </summary>
        public bool Latched
        {
            get { return _latched; }
            set
            {
                if (_latched != value)
                {
                    _latched = value;
                    RaisePropertyChanged("Latched");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the input is the Run/Stop input.
        /// </summary>
        public bool RunStop
        {
            get { return _runStop; }
            set
            {
                if (_runStop != value)
                {
                    _runStop = value;
                    RaisePropertyChanged("RunStop");
                }
            }
        }

        /// <summary>
        /// Gets or sets the edge that triggers the event task.
        /// </summary>
        public TriggerEventTypeEnum Deactivation
        {
            get { return _deactivation; }
            set
            {
                if (_deactivation != value)
                {
                    _deactivation = value;
                    RaisePropertyChanged("Deactivation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the priority of the event.
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    RaisePropertyChanged("Priority");
                }
            }
        }

        /// <summary>
        /// Gets or sets the subroutine the event calls.
        /// </summary>
        public string SubroutineNumber
        {
            get { return _subroutineNumber; }
            set
            {
                if (!Equals(_subroutineNumber, value))
                {
                    _subroutineNumber = value;
                    RaisePropertyChanged("SubroutineNumber");
                }
            }
        }

        /// <summary>
        /// Replaces the usages of the input with the given ones.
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
        /// An input with filter, latch, Run/Stop or event set is a configured input.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return Filtering == Filterings.Filter_3_ms && !Latched && !RunStop && Deactivation == TriggerEventTypeEnum.NotUsed
                   && string.IsNullOrEmpty(SubroutineNumber);
        }

        /// <summary>
        /// Takes symbol, comment and configuration (filter, latch, Run/Stop, event) of another input.
        /// </summary>
        public void Load(DiscretInput source)
        {
            if (source == null)
            {
                return;
            }

            LoadSymbolAndComment(source);
            Filtering = source.Filtering;
            DIFiltering = source.DIFiltering;
            DILatch = source.DILatch;
            Latched = source.Latched;
            RunStop = source.RunStop;
            Deactivation = source.Deactivation;
            Priority = source.Priority;
            SubroutineNumber = source.SubroutineNumber;
        }
    }
}
