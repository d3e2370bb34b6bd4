/*
 * Configures the message function block's instruction factory by handing the base the input,
 * output, word and double-word extension lists from MessageBlock, then rebuilding.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class MessageInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        public MessageInstructionsFactory() : this("%MSG", ProgramElementTypes.Message)
        {
        }

        /// <summary>
        /// A caller-given name types the block as an InstanceUserDefineFunctionBlock, while the
        /// parameterless form keeps the %MSG name and the Message type.
        /// </summary>
        public MessageInstructionsFactory(string name)
            : this(name, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }

        public MessageInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.Message)
        {
            Inputs = MessageBlock.MessageBlockInputs;
            Outputs = MessageBlock.MessageBlockOutputs;
            ExtensionsWord = MessageBlock.MessageBlockExtensionsWord;
            ExtensionsDoubleWord = MessageBlock.MessageBlockExtensionsDoubleWord;
            InvalidateAll();
        }
    }
}
