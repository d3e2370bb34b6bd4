using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Enums;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.Pto
{
    /// <summary>
    /// Step of a motion task table.
    /// </summary>
    [Serializable]
    public class MotionStep : BaseEntity
    {
        #region Fields

        private MotionStepTypeEnum _type;
        private string _pto;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public MotionStepTypeEnum Type
        {
            get { return _type; }
            set
            {
                if (!Equals(_type, value))
                {
                    _type = value;
                    RaisePropertyChanged("Type");
                }
            }
        }

        /// <summary>
        /// Gets or sets the pto.
        /// </summary>
        public string Pto
        {
            get { return _pto; }
            set
            {
                if (!Equals(_pto, value))
                {
                    _pto = value;
                    RaisePropertyChanged("Pto");
                }
            }
        }

        #endregion
    }
}
