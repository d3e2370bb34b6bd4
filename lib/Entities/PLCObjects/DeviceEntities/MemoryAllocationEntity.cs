using System;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// Allocation of one family of memory objects: the mode and the forced count.
    /// </summary>
    [Serializable]
    public class MemoryAllocationEntity : BaseEntity
    {
        private AllocationModeEnum _allocation;
        private int _forcedCount;

        /// <summary>
        /// Gets or sets the allocation mode.
        /// </summary>
        public AllocationModeEnum Allocation
        {
            get { return _allocation; }
            set
            {
                if (_allocation != value)
                {
                    _allocation = value;
                    RaisePropertyChanged("Allocation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the count of objects allocated in forced mode.
        /// </summary>
        public int ForcedCount
        {
            get { return _forcedCount; }
            set
            {
                if (_forcedCount != value)
                {
                    _forcedCount = value;
                    RaisePropertyChanged("ForcedCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets how many objects of the family are allocated: the same count as <see cref="ForcedCount"/>
        /// (the name the upload and the online parser read it under).
        /// </summary>
        [XmlIgnore]
        public int TotalObjectNumber
        {
            get { return ForcedCount; }
            set { ForcedCount = value; }
        }
    }
}
