/*
 * Gives the base factory the fast counter's input, output and extension names so it can build
 * regexes and operator entities for them.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    using JaldeMex.Automation.SoMachineBasic.Business.Resources;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    public class FastCounterInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        /// <summary>
        /// Defaults to base address "%FC" and the FastCounter element type; the base derives Name
        /// from that type, giving "FASTCOUNTER".
        /// </summary>
        public FastCounterInstructionsFactory()
            : this("%FC", ProgramElementTypes.FastCounter)
        {
        }

        public FastCounterInstructionsFactory(string name)
            : this(name, ProgramElementTypes.FbUsedInProgram)
        {
        }

        public FastCounterInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.FastCounter)
        {
            this.Inputs = FastCounter.FastCounterInputs;
            this.Outputs = FastCounter.FastCounterOutputs;
            this.ExtensionsWord = FastCounter.FastCounterExtensionsWord;
            this.ExtensionsDoubleWord = FastCounter.FastCounterExtensionsDoubleWord;
            // Reads the lists above, so it runs after them.
            this.InvalidateAll();
        }
    }
}
