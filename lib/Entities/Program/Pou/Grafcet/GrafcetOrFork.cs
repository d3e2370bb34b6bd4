using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// Divergence in OR: one element above, several alternative branches below.
    /// </summary>
    [Serializable]
    public class GrafcetOrFork : GrafcetElementBase, IGrafcetSingleInputElement, IGrafcetMultipleOutputsElement
    {
        private IGrafcetElement _from;

        /// <summary>Element linked above.</summary>
        [XmlIgnore]
        public IGrafcetElement From
        {
            get { return _from; }
            set { SetProperty(ref _from, value, "From"); }
        }

        private readonly ObservableCollection<IGrafcetElement> _to = new ObservableCollection<IGrafcetElement>();

        /// <summary>Elements linked below (one a branch).</summary>
        [XmlIgnore]
        public ObservableCollection<IGrafcetElement> To
        {
            get { return _to; }
        }

        /// <summary>Kind of the element.</summary>
        public override GrafcetElementType ElementType
        {
            get { return GrafcetElementType.OrFork; }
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
