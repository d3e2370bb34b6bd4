using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging
{
    /// <summary>
    /// Data logging block: writes the values of its records to a file of the controller.
    /// </summary>
    [Serializable]
    public class DataLoggingBlock : FunctionBlockBase, IConfigurableObject
    {
        #region Fields

        private bool _addDateTime;
        private DataLoggingType _dataLoggingType;
        private int _maxFileSize = 1;
        private ObservableCollection<DataLoggingRecord> _records = new ObservableCollection<DataLoggingRecord>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the block with its pins.
        /// </summary>
        public DataLoggingBlock()
        {
            AddInput("Log");
            AddInput("Reset");
            AddOutput("Done");
            AddOutput("Busy");
            AddOutput("Error");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the program element type of the block.
        /// </summary>
        [XmlIgnore]
        public override ProgramElementTypes ProgramElementType
        {
            get { return ProgramElementTypes.DataLoggingFunctionBlock; }
        }

        /// <summary>
        /// Gets the identifier of the block type.
        /// </summary>
        [XmlIgnore]
        public override string FbTypeId
        {
            get { return "DataLogging"; }
        }

        /// <summary>
        /// Gets or sets whether each line starts with the date and time.
        /// </summary>
        public bool AddDateTime
        {
            get { return _addDateTime; }
            set
            {
                if (_addDateTime != value)
                {
                    _addDateTime = value;
                    RaisePropertyChanged("AddDateTime");
                }
            }
        }

        /// <summary>
        /// Gets or sets how the file is written.
        /// </summary>
        public DataLoggingType DataLoggingType
        {
            get { return _dataLoggingType; }
            set
            {
                if (!Equals(_dataLoggingType, value))
                {
                    _dataLoggingType = value;
                    RaisePropertyChanged("DataLoggingType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the largest size of the file.
        /// </summary>
        public int MaxFileSize
        {
            get { return _maxFileSize; }
            set
            {
                if (_maxFileSize != value)
                {
                    _maxFileSize = value;
                    RaisePropertyChanged("MaxFileSize");
                }
            }
        }

        /// <summary>
        /// Gets or sets the logged objects.
        /// </summary>
        public ObservableCollection<DataLoggingRecord> Records
        {
            get { return _records; }
            set { _records = value ?? new ObservableCollection<DataLoggingRecord>(); }
        }

        /// <summary>
        /// Gets whether at least one object is logged.
        /// </summary>
        [XmlIgnore]
        public bool IsConfigured
        {
            get { return _records.Any(r => !string.IsNullOrEmpty(r.Value)); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the block with copies of its records.
        /// </summary>
        public override object Clone()
        {
            var clone = (DataLoggingBlock)base.Clone();
            clone._records = new ObservableCollection<DataLoggingRecord>(_records.Select(r => new DataLoggingRecord { Index = r.Index, Value = r.Value }));
            return clone;
        }

        #endregion
    }
}
