/*
 * Feeds the drum block's name lists into the base factory so it can recognise drum inputs and
 * outputs in instructions.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    public class DrumInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        public DrumInstructionsFactory()
            : this("%DR", ProgramElementTypes.Drum)
        {
        }

        /// <summary>
        /// The given string is passed on as the base address, and the element type becomes
        /// FbUsedInProgram.
        /// </summary>
        public DrumInstructionsFactory(string name)
            : this(name, ProgramElementTypes.FbUsedInProgram)
        {
        }

        public DrumInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.Drum)
        {
            this.Inputs = Drum.DrumInputs;
            this.Outputs = Drum.DrumOutputs;
            this.ExtensionsWord = Drum.DrumExtensionsWord;
            this.ExtensionsDoubleWord = Drum.DrumExtensionsDoubleWord;
            // Builds the regexes and entities, so the lists must be assigned first.
            this.InvalidateAll();
        }
    }
}
