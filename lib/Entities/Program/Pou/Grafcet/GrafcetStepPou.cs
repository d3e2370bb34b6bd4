using System;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.IlLadder;

namespace JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.Grafcet
{
    /// <summary>
    /// The IL/ladder POU of a grafcet step (its action program), named by the step number.
    /// </summary>
    [Serializable]
    public class GrafcetStepPou : IlLadderPou
    {
        private int _stepNumber;

        /// <summary>Creates the POU of step 0.</summary>
        public GrafcetStepPou()
        {
        }

        /// <summary>Creates the POU of step <paramref name="stepNumber"/>.</summary>
        public GrafcetStepPou(int stepNumber)
        {
            _stepNumber = stepNumber;
        }

        /// <summary>Deep copy of <paramref name="source"/> with a new identity.</summary>
        public GrafcetStepPou(GrafcetStepPou source)
            : base(source)
        {
            _stepNumber = source.StepNumber;
        }

        /// <summary>Number of the step (%Xn).</summary>
        public int StepNumber
        {
            get { return _stepNumber; }
            set { SetProperty(ref _stepNumber, value, "StepNumber"); }
        }

        /// <summary>Deep copy with a new identity.</summary>
        public override IlLadderPou Clone()
        {
            return new GrafcetStepPou(this);
        }
    }
}
