using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Motion task table: the steps a motion block plays on pulse output axes.
    /// </summary>
    [Serializable]
    public class MotionTaskTable : BasePlcObject, IMotionTaskTable, IConfigurableObject, ICopyableFunctionBlock
    {
        #region Fields

        private bool _isConfigured;
        private bool _probeEventWindowOnly;
        private string _firstPosition = "-2147483648";
        private string _lastPosition = "2147483647";
        private ObservableCollection<MotionStep> _motionSteps = new ObservableCollection<MotionStep>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the table of index 0.
        /// </summary>
        public MotionTaskTable()
        {
            Address = "%MTT0";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the is configured.
        /// </summary>
        public bool IsConfigured
        {
            get { return _isConfigured; }
            set
            {
                if (!Equals(_isConfigured, value))
                {
                    _isConfigured = value;
                    RaisePropertyChanged("IsConfigured");
                }
            }
        }

        /// <summary>
        /// Gets or sets the probe event window only.
        /// </summary>
        public bool ProbeEventWindowOnly
        {
            get { return _probeEventWindowOnly; }
            set
            {
                if (!Equals(_probeEventWindowOnly, value))
                {
                    _probeEventWindowOnly = value;
                    RaisePropertyChanged("ProbeEventWindowOnly");
                }
            }
        }

        /// <summary>
        /// Gets or sets the first position of the probe event window, as entered (a 32-bit integer).
        /// </summary>
        public string FirstPosition
        {
            get { return _firstPosition; }
            set
            {
                if (!Equals(_firstPosition, value))
                {
                    _firstPosition = value;
                    RaisePropertyChanged("FirstPosition");
                }
            }
        }

        /// <summary>
        /// Gets or sets the last position of the probe event window, as entered (a 32-bit integer).
        /// </summary>
        public string LastPosition
        {
            get { return _lastPosition; }
            set
            {
                if (!Equals(_lastPosition, value))
                {
                    _lastPosition = value;
                    RaisePropertyChanged("LastPosition");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the index; the address follows it.
        /// </summary>
        public override int Index
        {
            get { return base.Index; }
            set
            {
                base.Index = value;
                Address = "%MTT" + value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the index of the table.
        /// </summary>
        [XmlIgnore]
        public int MotionTaskTableIndex
        {
            get { return Index; }
        }

        /// <summary>
        /// Gets or sets the steps.
        /// </summary>
        public ObservableCollection<MotionStep> MotionSteps
        {
            get { return _motionSteps; }
            set { _motionSteps = value ?? new ObservableCollection<MotionStep>(); }
        }

        /// <summary>
        /// Copies the table with copies of its steps.
        /// </summary>
        public override object Clone()
        {
            var clone = (MotionTaskTable)base.Clone();
            clone._motionSteps = new ObservableCollection<MotionStep>(_motionSteps.Select(s => new MotionStep { Step = s.Step, Type = s.Type, Pto = s.Pto, Pos = s.Pos, Distance = s.Distance, Vel = s.Vel, Acc = s.Acc, Dec = s.Dec, JerkRatio = s.JerkRatio, Next = s.Next, Delay = s.Delay, Event = s.Event }));
            return clone;
        }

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
