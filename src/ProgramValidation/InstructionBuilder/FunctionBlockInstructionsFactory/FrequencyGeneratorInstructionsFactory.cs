/*
 * Configures the base factory for the frequency generator, whose input, output and extension name
 * lists are taken from PulseTrainOutput.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.IOObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    public class FrequencyGeneratorInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        /// <summary>
        /// Defaults to base address "%FREQGEN", so BaseAddressSuffix then yields "FREQGEN".
        /// </summary>
        public FrequencyGeneratorInstructionsFactory()
            : this("%FREQGEN", ProgramElementTypes.FrequencyGenerator)
        {
        }

        /// <summary>
        /// For an instance named in the program, the name becomes the base address and the type is
        /// FbUsedInProgram.
        /// </summary>
        public FrequencyGeneratorInstructionsFactory(string name)
            : this(name, ProgramElementTypes.FbUsedInProgram)
        {
        }

        public FrequencyGeneratorInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.FrequencyGenerator)
        {
            this.Inputs = PulseTrainOutput.FrequencyGeneratorInputs;
            this.Outputs = PulseTrainOutput.FrequencyGeneratorOutputs;
            this.ExtensionsWord = PulseTrainOutput.FrequencyGeneratorExtensionsWord;
            this.ExtensionsDoubleWord = PulseTrainOutput.FrequencyGeneratorExtensionsDoubleWord;
            // Must follow the assignments, since it builds regexes from Inputs and Outputs.
            this.InvalidateAll();
        }
    }
}
