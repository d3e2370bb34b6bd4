namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    public class HighSpeedCounterInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        public HighSpeedCounterInstructionsFactory()
            : this("%HSC", ProgramElementTypes.HighSpeedCounter)
        {
        }

        /// <summary>
        /// A high-speed counter given a custom name is typed as a block used in the program, not as
        /// the built-in type.
        /// </summary>
        public HighSpeedCounterInstructionsFactory(string name)
            : this(name, ProgramElementTypes.FbUsedInProgram)
        {
        }

        public HighSpeedCounterInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.HighSpeedCounter)
        {
            // Uses the shared HighSpeedCounter name lists; InvalidateAll must be called after all
            // four are assigned, since it reads Inputs and Outputs.
            this.Inputs = HighSpeedCounter.HighSpeedCounterInputs;
            this.Outputs = HighSpeedCounter.HighSpeedCounterOutputs;
            this.ExtensionsWord = HighSpeedCounter.HighSpeedCounterExtensionsWord;
            this.ExtensionsDoubleWord = HighSpeedCounter.HighSpeedCounterExtensionsDoubleWord;
            this.InvalidateAll();
        }
    }
}
