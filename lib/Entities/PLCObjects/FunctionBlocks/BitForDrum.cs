using JaldeMex.Automation.SoMachineBasic.Entities;
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks
{
    /// <summary>
    /// Output bit of a drum with its state in each step.
    /// </summary>
    [Serializable]
    public class BitForDrum : BaseEntity
    {
        #region Fields

        private uint _index;
        private string _outputs;
        private ObservableCollection<Step> _steps = new ObservableCollection<Step>();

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
        /// Gets or sets the outputs.
        /// </summary>
        public string Outputs
        {
            get { return _outputs; }
            set
            {
                if (!Equals(_outputs, value))
                {
                    _outputs = value;
                    RaisePropertyChanged("Outputs");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the state of the bit in each step.
        /// </summary>
        public ObservableCollection<Step> Steps
        {
            get { return _steps; }
            set { _steps = value ?? new ObservableCollection<Step>(); }
        }

        /// <summary>
        /// Copies the bit with copies of its steps.
        /// </summary>
        public BitForDrum Clone()
        {
            var clone = new BitForDrum { Index = Index, Outputs = Outputs };
            foreach (var step in _steps)
            {
                clone.Steps.Add(new Step { Used = step.Used, Available = step.Available });
            }

            return clone;
        }

        #endregion
    }
}
