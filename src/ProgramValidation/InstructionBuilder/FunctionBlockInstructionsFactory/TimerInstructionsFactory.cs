/*
 * Sets up the %TM timer instruction factory from TimerTM's input, output and extension lists.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class TimerInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
        public TimerInstructionsFactory() : this("%TM", ProgramElementTypes.Timer)
        {
        }

        public TimerInstructionsFactory(string timerName)
            : this(timerName, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
            
        }

        /// <summary>
        /// Private, so outside code can only get the default %TM timer with the Timer type or a
        /// named timer typed as InstanceUserDefineFunctionBlock.
        /// </summary>
        private TimerInstructionsFactory(string timerName, ProgramElementTypes type)
            : base(type, timerName, LocalizationResources.Timer)
        {
            Inputs = TimerTM.TimerInputs;
            Outputs = TimerTM.TimerOutputs;
            ExtensionsWord = TimerTM.TimerExtensionsWord;
            ExtensionsDoubleWord = TimerTM.TimerExtensionsDoubleWord;
            // Runs only after the four timer lists are assigned.
            InvalidateAll();
        }
    }
}
