using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// A Grafcet step bit (%X); defined while a Grafcet step POU stands for it.
    /// </summary>
    [Serializable]
    public class GrafcetStep : BasePlcObject
    {
        private readonly List<Guid> _definitions = new List<Guid>();

        /// <summary>
        /// Gets whether a step POU stands for this step.
        /// </summary>
        [XmlIgnore]
        public bool Defined
        {
            get { return _definitions.Count > 0; }
        }

        /// <summary>
        /// Records that the step POU stands for this step.
        /// </summary>
        public void AddDefinition(IlLadderPou pou)
        {
            if (pou != null && !_definitions.Contains(pou.Id))
            {
                _definitions.Add(pou.Id);
                RaisePropertyChanged("Defined", false, true);
            }
        }

        /// <summary>
        /// Records that the step POU no longer stands for this step.
        /// </summary>
        public void RemoveDefinition(IlLadderPou pou)
        {
            if (pou != null && _definitions.Remove(pou.Id))
            {
                RaisePropertyChanged("Defined", false, true);
            }
        }
    }
}
