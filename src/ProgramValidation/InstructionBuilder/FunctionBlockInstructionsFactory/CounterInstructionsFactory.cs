/*
 * Sets up the shared base factory with the counter block's input, output and extension names, from
 * which it builds the matching regexes and operator entities.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    public class CounterInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        /// <summary>
        /// With no argument, "%C" becomes the base address, and Name is derived from the Counter
        /// element type.
        /// </summary>
        public CounterInstructionsFactory()
            : this("%C", ProgramElementTypes.Counter)
        {
        }

        public CounterInstructionsFactory(string name)
            : this(name, ProgramElementTypes.FbUsedInProgram)
        {
        }

        public CounterInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.Counter)
        {
            this.Inputs = Counter.CounterInputs;
            this.Outputs = Counter.CounterOutputs;
            this.ExtensionsWord = Counter.CounterExtensionsWord;
            this.ExtensionsDoubleWord = Counter.CounterExtensionsDoubleWord;
            // Called last because it reads the Inputs and Outputs set above.
            this.InvalidateAll();
        }
    }
}
