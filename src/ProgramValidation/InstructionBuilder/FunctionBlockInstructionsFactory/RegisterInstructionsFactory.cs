/*
 * Supplies the %R register block's inputs, outputs and extension lists to the function block base
 * factory and rebuilds its patterns; the constructors chain down to the two-argument form.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class RegisterInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
		public RegisterInstructionsFactory() : this("%R", ProgramElementTypes.Register)
        {
        }

        /// <summary>
        /// With a caller-given name the element type becomes InstanceUserDefineFunctionBlock; the
        /// parameterless form uses %R with the Register type.
        /// </summary>
        public RegisterInstructionsFactory(string name)
            : this(name, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }

        public RegisterInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.Register)
        {
            Inputs = Register.RegisterInputs;
            Outputs = Register.RegisterOutputs;
            ExtensionsWord = Register.RegisterExtensionsWord;
            ExtensionsDoubleWord = Register.RegisterExtensionsDoubleWord;
            InvalidateAll();
        }
    }
}
