using System;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.SimpleObjects
{
    /// <summary>
    /// Base of the memory objects (%M, %MW, %MD, %MF): an addressed object whose "used" state
    /// also counts its use through overlapping words.
    /// </summary>
    [Serializable]
    public abstract class MemoryObject : BasePlcObject
    {
        private bool _eqUsed;

        /// <summary>
        /// Gets or sets whether the object is used through an overlapping object (a %MW inside a
        /// used %MD or %MF, for instance).
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool EqUsed
        {
            get { return _eqUsed; }
            set
            {
                if (_eqUsed != value)
                {
                    _eqUsed = value;
                    RaisePropertyChanged("EqUsed", false, true);
                }
            }
        }
    }
}
