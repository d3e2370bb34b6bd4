/*
 * Holds one entry of a data logging block's record list: an index and a value string, each raising
 * a change notice only when it really changes. The block counts as configured once any record has
 * a non-empty Value, and its Clone copies both properties into new records.
 */
using JaldeMex.Automation.SoMachineBasic.Entities;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.DataLogging
{
    /// <summary>
    /// Object logged by a data logging block.
    /// </summary>
    [Serializable]
    public class DataLoggingRecord : BaseEntity
    {
        #region Fields

        private int _index;
        private string _value;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                if (!Equals(_index, value))
                {
                    _index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // Equals compares string contents, so setting null over null or an equal string
                // raises no notice.
                if (!Equals(_value, value))
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        #endregion
    }
}
