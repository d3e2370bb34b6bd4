using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Schedule block: sets an output bit on chosen days between two dates.
    /// </summary>
    [Serializable]
    public class ScheduleBlock : BasePlcObject, ICopyableFunctionBlock
    {
        #region Fields

        private bool _configured;
        private string _outputBit;
        private DateTime _startDate = new DateTime(2000, 1, 1);
        private DateTime _endDate = new DateTime(2000, 12, 31);
        private bool _monday;
        private bool _tuesday;
        private bool _wednesday;
        private bool _thursday;
        private bool _friday;
        private bool _saturday;
        private bool _sunday;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the configured.
        /// </summary>
        public bool Configured
        {
            get { return _configured; }
            set
            {
                if (!Equals(_configured, value))
                {
                    _configured = value;
                    RaisePropertyChanged("Configured");
                }
            }
        }

        /// <summary>
        /// Gets or sets the output bit.
        /// </summary>
        public string OutputBit
        {
            get { return _outputBit; }
            set
            {
                if (!Equals(_outputBit, value))
                {
                    _outputBit = value;
                    RaisePropertyChanged("OutputBit");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (!Equals(_startDate, value))
                {
                    _startDate = value;
                    RaisePropertyChanged("StartDate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the end date.
        /// </summary>
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                if (!Equals(_endDate, value))
                {
                    _endDate = value;
                    RaisePropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// Gets or sets the monday.
        /// </summary>
        public bool Monday
        {
            get { return _monday; }
            set
            {
                if (!Equals(_monday, value))
                {
                    _monday = value;
                    RaisePropertyChanged("Monday");
                }
            }
        }

        /// <summary>
        /// Gets or sets the tuesday.
        /// </summary>
        public bool Tuesday
        {
            get { return _tuesday; }
            set
            {
                if (!Equals(_tuesday, value))
                {
                    _tuesday = value;
                    RaisePropertyChanged("Tuesday");
                }
            }
        }

        /// <summary>
        /// Gets or sets the wednesday.
        /// </summary>
        public bool Wednesday
        {
            get { return _wednesday; }
            set
            {
                if (!Equals(_wednesday, value))
                {
                    _wednesday = value;
                    RaisePropertyChanged("Wednesday");
                }
            }
        }

        /// <summary>
        /// Gets or sets the thursday.
        /// </summary>
        public bool Thursday
        {
            get { return _thursday; }
            set
            {
                if (!Equals(_thursday, value))
                {
                    _thursday = value;
                    RaisePropertyChanged("Thursday");
                }
            }
        }

        /// <summary>
        /// Gets or sets the friday.
        /// </summary>
        public bool Friday
        {
            get { return _friday; }
            set
            {
                if (!Equals(_friday, value))
                {
                    _friday = value;
                    RaisePropertyChanged("Friday");
                }
            }
        }

        /// <summary>
        /// Gets or sets the saturday.
        /// </summary>
        public bool Saturday
        {
            get { return _saturday; }
            set
            {
                if (!Equals(_saturday, value))
                {
                    _saturday = value;
                    RaisePropertyChanged("Saturday");
                }
            }
        }

        /// <summary>
        /// Gets or sets the sunday.
        /// </summary>
        public bool Sunday
        {
            get { return _sunday; }
            set
            {
                if (!Equals(_sunday, value))
                {
                    _sunday = value;
                    RaisePropertyChanged("Sunday");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the configuration of another block of the same type (address, index, symbol and
        /// comment stay).
        /// </summary>
        public void LoadConfiguration(object source)
        {
            FunctionBlockConfiguration.Copy(this, source);
        }

        /// <summary>
        /// Gets whether the configuration is that of a new block of the same type.
        /// </summary>
        public override bool IsConfigurationByDefault()
        {
            return FunctionBlockConfiguration.IsDefault(this);
        }

        #endregion
    }
}
