/*
 * Builds IL lines for a Grafcet step POU, ignoring ladder lines and automatic Grafcet code. Each
 * step line is titled with its section, step index and current rung before being pushed.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.Services.Compilation.IlCode.CodeBuilder
{
    public class StepPouIlCodeBuilder : PouCodeBuilder
    {
        public int CurrentStepPouIndex { get; private set; }

        public StepPouIlCodeBuilder(int sectionNumber, int stepPouIndex) : base(sectionNumber)
        {
            CurrentStepPouIndex = stepPouIndex;
        }

        public override void AddIlLadderIlLine(string ilLine)
        {
        }

        public override void AddGrafcetStepIlLine(string ilLine)
        {
            // A rung index of -1 drops the line, and -2 marks the transition rung, which gets its
            // own title. For section 3, step 2 and rung 5, the rung title is the localized Rung
            // followed by 5.
            if (CurrentRungIndex == -1)
            {
                return;
            }

            IlLine = ilLine;
            PouTitle = string.Format("{0} {1} - {2}", CurrentSectionNumber, JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Grafcet, string.Format(JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.DefaultGrafcetStepName, CurrentStepPouIndex));
            RungTitle = CurrentRungIndex == -2 ? JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.TransitionRung : string.Format("{0} {1}", JaldeMex.Automation.SoMachineBasic.Common.CommonResources.LocalizationResources.Rung, CurrentRungIndex);
            PushIlLine();
        }

        public override void AddGrafcetAutomaticCode()
        {
        }
    }
}
