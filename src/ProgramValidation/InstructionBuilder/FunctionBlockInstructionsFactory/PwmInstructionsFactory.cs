/*
 * Builds the %PWM instruction factory from PulseTrainOutput's pulse-width-modulation members,
 * which are separate from the pulse members the %PLS factory reads from the same class.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class PwmInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        public PwmInstructionsFactory() : this("%PWM", ProgramElementTypes.Pwm)
        {
        }

        /// <summary>
        /// Passing only a name switches the element type to InstanceUserDefineFunctionBlock, so the
        /// same lists serve a named instance instead of the %PWM default.
        /// </summary>
        public PwmInstructionsFactory(string name)
            : this(name, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }

        public PwmInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.ModulationPulse)
        {
            Inputs = PulseTrainOutput.PulseWidthModulationInputs;
            Outputs = PulseTrainOutput.PulseWidthModulationOutputs;
            ExtensionsWord = PulseTrainOutput.PulseWidthModulationExtensionsWord;
            ExtensionsDoubleWord = PulseTrainOutput.PulseWidthModulationExtensionsDoubleWord;
            InvalidateAll();
        }
    }
}
