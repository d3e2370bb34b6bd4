using System;
using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities
{
    /// <summary>
    /// Temporary memory words a rung of a section uses.
    /// </summary>
    [Serializable]
    public class TempMemoryRelation : BaseEntity
    {
        private int _sectionNumber;
        private int _rungIndex;

        /// <summary>
        /// Creates an empty relation.
        /// </summary>
        public TempMemoryRelation()
        {
            TempMemoryAddresses = new List<string>();
        }

        /// <summary>
        /// Creates the relation of a rung with its temporary memory addresses.
        /// </summary>
        public TempMemoryRelation(IEnumerable<string> tempMemoryAddresses, int sectionNumber, int rungIndex)
        {
            _sectionNumber = sectionNumber;
            _rungIndex = rungIndex;
            TempMemoryAddresses = new List<string>(tempMemoryAddresses ?? new string[0]);
        }

        /// <summary>
        /// Gets or sets the addresses of the temporary memory words.
        /// </summary>
        public List<string> TempMemoryAddresses { get; set; }

        /// <summary>
        /// Gets or sets the section (POU) number.
        /// </summary>
        public int SectionNumber
        {
            get { return _sectionNumber; }
            set
            {
                if (_sectionNumber != value)
                {
                    _sectionNumber = value;
                    RaisePropertyChanged("SectionNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the rung index in the section.
        /// </summary>
        public int RungIndex
        {
            get { return _rungIndex; }
            set
            {
                if (_rungIndex != value)
                {
                    _rungIndex = value;
                    RaisePropertyChanged("RungIndex");
                }
            }
        }
    }
}
