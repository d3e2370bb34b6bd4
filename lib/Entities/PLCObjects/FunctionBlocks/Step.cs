using JaldeMex.Automation.SoMachineBasic.Entities;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Step of a drum bit: whether the bit is set in that step.
    /// </summary>
    [Serializable]
    public class Step : BaseEntity
    {
        #region Fields

        private bool _used;
        private bool _available = true;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the used.
        /// </summary>
        public bool Used
        {
            get { return _used; }
            set
            {
                if (!Equals(_used, value))
                {
                    _used = value;
                    RaisePropertyChanged("Used");
                }
            }
        }

        /// <summary>
        /// Gets or sets the available.
        /// </summary>
        public bool Available
        {
            get { return _available; }
            set
            {
                if (!Equals(_available, value))
                {
                    _available = value;
                    RaisePropertyChanged("Available");
                }
            }
        }

        #endregion
    }
}
