using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// Convergence in AND: several parallel branches above, one element below.
    /// </summary>
    [Serializable]
    public class GrafcetAndJunction : GrafcetElementBase, IGrafcetMultipleInputsElement, IGrafcetSingleOutputElement
    {
        private readonly ObservableCollection<IGrafcetElement> _from = new ObservableCollection<IGrafcetElement>();

        /// <summary>Elements linked above (one a branch).</summary>
        [XmlIgnore]
        public ObservableCollection<IGrafcetElement> From
        {
            get { return _from; }
        }

        private IGrafcetElement _to;

        /// <summary>Element linked below.</summary>
        [XmlIgnore]
        public IGrafcetElement To
        {
            get { return _to; }
            set { SetProperty(ref _to, value, "To"); }
        }

        /// <summary>Kind of the element.</summary>
        public override GrafcetElementType ElementType
        {
            get { return GrafcetElementType.AndJunction; }
        }

        /// <inheritdoc/>
        protected override object LinksFrom
        {
            get { return From; }
        }

        /// <inheritdoc/>
        protected override object LinksTo
        {
            get { return To; }
        }
    }
}
