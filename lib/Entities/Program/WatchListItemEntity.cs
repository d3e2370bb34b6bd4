using System;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program
{
    /// <summary>
    /// An object watched in a watch list: its address, how its value is shown and whether it is traced.
    /// </summary>
    [Serializable]
    public class WatchListItemEntity : EntityId
    {
        private string _address;
        private ValueRepresentationTypeEnum _valueRepresentation;
        private bool _valueRepresentationKnown;
        private bool _isTraced;

        /// <summary>Address of the watched object.</summary>
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value, "Address"); }
        }

        /// <summary>How the value is shown.</summary>
        public ValueRepresentationTypeEnum ValueRepresentation
        {
            get { return _valueRepresentation; }
            set { SetProperty(ref _valueRepresentation, value, "ValueRepresentation"); }
        }

        /// <summary>True once the representation was chosen (by the user or from the object).</summary>
        public bool ValueRepresentationKnown
        {
            get { return _valueRepresentationKnown; }
            set { SetProperty(ref _valueRepresentationKnown, value, "ValueRepresentationKnown"); }
        }

        /// <summary>True when the value is traced on the chart.</summary>
        public bool IsTraced
        {
            get { return _isTraced; }
            set { SetProperty(ref _isTraced, value, "IsTraced"); }
        }
    }
}
