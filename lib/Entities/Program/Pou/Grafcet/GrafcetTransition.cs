using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A transition of a grafcet chart: its cell, its links and the POU of its condition.
    /// </summary>
    [Serializable]
    public class GrafcetTransition : GrafcetElementBase, IGrafcetSingleInputElement, IGrafcetSingleOutputElement, IGrafcetStaticElement
    {
        private int _row;
        private int _column;
        private int _index;
        private int? _labelIndex;
        private IGrafcetElement _from;
        private IGrafcetElement _to;
        private IlLadderPou _transitionPou;
        private Dictionary<Guid, List<string>> _compiledInstructions;

        /// <summary>Creates a transition at cell (0, 0).</summary>
        public GrafcetTransition()
            : this(0, 0)
        {
        }

        /// <summary>Creates a transition at the given cell.</summary>
        public GrafcetTransition(int row, int column)
        {
            _row = row;
            _column = column;
            _transitionPou = new IlLadderPou();
            _compiledInstructions = new Dictionary<Guid, List<string>>();
        }

        /// <summary>Kind of the element: a transition.</summary>
        public override GrafcetElementType ElementType
        {
            get { return GrafcetElementType.Transition; }
        }

        /// <summary>Row of the transition.</summary>
        public int Row
        {
            get { return _row; }
            set { SetProperty(ref _row, value, "Row"); }
        }

        /// <summary>Column of the transition.</summary>
        public int Column
        {
            get { return _column; }
            set { SetProperty(ref _column, value, "Column"); }
        }

        /// <summary>Position of the transition in its grafcet (for the metadata).</summary>
        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value, "Index"); }
        }

        /// <summary>Label the compiled transition jumps to (null: none yet).</summary>
        public int? LabelIndex
        {
            get { return _labelIndex; }
            set { SetProperty(ref _labelIndex, value, "LabelIndex"); }
        }

        /// <summary>Element linked above.</summary>
        [XmlIgnore]
        public IGrafcetElement From
        {
            get { return _from; }
            set { SetProperty(ref _from, value, "From"); }
        }

        /// <summary>Element linked below.</summary>
        [XmlIgnore]
        public IGrafcetElement To
        {
            get { return _to; }
            set { SetProperty(ref _to, value, "To"); }
        }

        /// <summary>POU of the transition's condition.</summary>
        public IlLadderPou TransitionPou
        {
            get { return _transitionPou; }
            set { SetProperty(ref _transitionPou, value, "TransitionPou"); }
        }

        /// <summary>Instructions the transition was last compiled into, by the id of the step it leaves.</summary>
        [XmlIgnore]
        public Dictionary<Guid, List<string>> CompiledInstructions
        {
            get { return _compiledInstructions; }
            set { _compiledInstructions = value ?? new Dictionary<Guid, List<string>>(); }
        }

        /// <summary>Mark used by the walks of the chart editor.</summary>
        [XmlIgnore]
        public bool Visited { get; set; }

        /// <inheritdoc/>
        protected override object LinksFrom
        {
            get { return _from; }
        }

        /// <inheritdoc/>
        protected override object LinksTo
        {
            get { return _to; }
        }
    }
}
