using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// A step of a grafcet chart: its cell, its links and the POU of its actions.
    /// </summary>
    [Serializable]
    public class GrafcetNodeStep : GrafcetElementBase, IGrafcetSingleInputElement, IGrafcetSingleOutputElement, IGrafcetStaticElement
    {
        private int _row;
        private int _column;
        private int _index;
        private bool _isInitialStep;
        private IGrafcetElement _from;
        private IGrafcetElement _to;
        private GrafcetStepPou _stepIlLadderPou;
        private Dictionary<int, List<string>> _compiledInstructions;

        /// <summary>Creates a step of number 0 at cell (0, 0).</summary>
        public GrafcetNodeStep()
            : this(0, 0, 0)
        {
        }

        /// <summary>Creates step <paramref name="stepNumber"/> at the given cell.</summary>
        public GrafcetNodeStep(int row, int column, int stepNumber)
        {
            _row = row;
            _column = column;
            _stepIlLadderPou = new GrafcetStepPou(stepNumber);
            _compiledInstructions = new Dictionary<int, List<string>>();
        }

        /// <summary>Kind of the element: a step.</summary>
        public override GrafcetElementType ElementType
        {
            get { return GrafcetElementType.Step; }
        }

        /// <summary>Row of the step.</summary>
        public int Row
        {
            get { return _row; }
            set { SetProperty(ref _row, value, "Row"); }
        }

        /// <summary>Column of the step.</summary>
        public int Column
        {
            get { return _column; }
            set { SetProperty(ref _column, value, "Column"); }
        }

        /// <summary>Position of the step in its grafcet (for the metadata).</summary>
        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value, "Index"); }
        }

        /// <summary>True for an initial step.</summary>
        public bool IsInitialStep
        {
            get { return _isInitialStep; }
            set { SetProperty(ref _isInitialStep, value, "IsInitialStep"); }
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

        /// <summary>POU of the step's actions.</summary>
        public GrafcetStepPou StepIlLadderPou
        {
            get { return _stepIlLadderPou; }
            set { SetProperty(ref _stepIlLadderPou, value, "StepIlLadderPou"); }
        }

        /// <summary>Instructions the step was last compiled into, by section (a rung index; -1: the closing section, -2: the transitions leaving the step).</summary>
        [XmlIgnore]
        public Dictionary<int, List<string>> CompiledInstructions
        {
            get { return _compiledInstructions; }
            set { _compiledInstructions = value ?? new Dictionary<int, List<string>>(); }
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
