/*
 * Sets up the %PLS instruction factory: each constructor funnels into the two-argument one, which
 * loads PulseTrainOutput's pulse input, output and extension lists into the base and then
 * rebuilds.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class PlsInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        public PlsInstructionsFactory() : this("%PLS", ProgramElementTypes.Pls)
        {
        }

        public PlsInstructionsFactory(string name)
            : this(name, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }

        public PlsInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.Pulse)
        {
            Inputs = PulseTrainOutput.PulseInputs;
            Outputs = PulseTrainOutput.PulseOutputs;
            ExtensionsWord = PulseTrainOutput.PulseExtensionsWord;
            ExtensionsDoubleWord = PulseTrainOutput.PulseExtensionsDoubleWord;
            // Runs after all four assignments; if it ran first, anything it derives from these
            // lists would not see them.
            InvalidateAll();
        }
    }
}
