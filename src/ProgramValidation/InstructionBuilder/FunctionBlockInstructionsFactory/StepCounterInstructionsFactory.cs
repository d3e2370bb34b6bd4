/*
 * Creates the %SC step counter instruction factory, loading StepCounter's input, output, word and
 * double-word extension lists into the base before InvalidateAll rebuilds.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class StepCounterInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
		public StepCounterInstructionsFactory() : this("%SC", ProgramElementTypes.Sc)
        {
        }

        /// <summary>
        /// A supplied name marks the block as an InstanceUserDefineFunctionBlock; the default
        /// constructor keeps %SC and the Sc type.
        /// </summary>
        public StepCounterInstructionsFactory(string name)
            : this(name, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }

        public StepCounterInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.StepCounter)
        {
            Inputs = StepCounter.StepCounterInputs;
            Outputs = StepCounter.StepCounterOutputs;
            ExtensionsWord = StepCounter.StepCounterExtensionsWord;
            ExtensionsDoubleWord = StepCounter.StepCounterExtensionsDoubleWord;
            // Called last so the four lists are already in place when the rebuild starts.
            InvalidateAll();
        }
    }
}
