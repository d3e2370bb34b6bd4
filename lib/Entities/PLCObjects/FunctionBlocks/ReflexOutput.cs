using JaldeMex.Automation.SoMachineBasic.Entities;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Reflex output of a high speed counter and the output it drives.
    /// </summary>
    [Serializable]
    public class ReflexOutput : BaseEntity
    {
        #region Fields

        private uint _index;
        private uint _mappingIndex;
        private bool _activated;
        private bool _lessThanS0;
        private bool _greaterOrEqualThanS0;
        private bool _greaterOrEqualThanS1;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public uint Index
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
        /// Gets or sets the mapping index.
        /// </summary>
        public uint MappingIndex
        {
            get { return _mappingIndex; }
            set
            {
                if (!Equals(_mappingIndex, value))
                {
                    _mappingIndex = value;
                    RaisePropertyChanged("MappingIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the activated.
        /// </summary>
        public bool Activated
        {
            get { return _activated; }
            set
            {
                if (!Equals(_activated, value))
                {
                    _activated = value;
                    RaisePropertyChanged("Activated");
                }
            }
        }

        /// <summary>
        /// Gets or sets the less than s0.
        /// </summary>
        public bool LessThanS0
        {
            get { return _lessThanS0; }
            set
            {
                if (!Equals(_lessThanS0, value))
                {
                    _lessThanS0 = value;
                    RaisePropertyChanged("LessThanS0");
                }
            }
        }

        /// <summary>
        /// Gets or sets the greater or equal than s0.
        /// </summary>
        public bool GreaterOrEqualThanS0
        {
            get { return _greaterOrEqualThanS0; }
            set
            {
                if (!Equals(_greaterOrEqualThanS0, value))
                {
                    _greaterOrEqualThanS0 = value;
                    RaisePropertyChanged("GreaterOrEqualThanS0");
                }
            }
        }

        /// <summary>
        /// Gets or sets the greater or equal than s1.
        /// </summary>
        public bool GreaterOrEqualThanS1
        {
            get { return _greaterOrEqualThanS1; }
            set
            {
                if (!Equals(_greaterOrEqualThanS1, value))
                {
                    _greaterOrEqualThanS1 = value;
                    RaisePropertyChanged("GreaterOrEqualThanS1");
                }
            }
        }

        #endregion
    }
}
