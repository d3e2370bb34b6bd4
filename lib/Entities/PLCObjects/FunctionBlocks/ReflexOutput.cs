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
        private int _mappingIndex = -1;
        private bool _activated;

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
        public int MappingIndex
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

        #endregion
    }
}
