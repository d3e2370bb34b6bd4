using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects
{
    /// <summary>
    /// A threshold of a high speed counter, with the event it triggers.
    /// </summary>
    [Serializable]
    public class Threshold : BaseEntity
    {
        private uint _index;
        private uint _thresholdValue;
        private TriggerEventTypeEnum _thresholdType;
        private string _subroutineNumber;
        private int _priority;

        /// <summary>
        /// Gets or sets the position of the threshold.
        /// </summary>
        public uint Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public uint ThresholdValue
        {
            get { return _thresholdValue; }
            set
            {
                if (_thresholdValue != value)
                {
                    _thresholdValue = value;
                    RaisePropertyChanged("ThresholdValue");
                }
            }
        }

        /// <summary>
        /// Gets or sets the crossing that triggers the event.
        /// </summary>
        public TriggerEventTypeEnum ThresholdType
        {
            get { return _thresholdType; }
            set
            {
                if (_thresholdType != value)
                {
                    _thresholdType = value;
                    RaisePropertyChanged("ThresholdType");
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
    }
}
