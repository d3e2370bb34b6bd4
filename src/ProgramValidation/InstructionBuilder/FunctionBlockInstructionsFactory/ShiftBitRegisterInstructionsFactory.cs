/*
 * Prepares the %SBR shift bit register factory from ShiftBitRegister's input and output lists, and
 * gives it empty word and double-word extension lists.
 */
using System.Collections.Generic;
using JaldeMex.Automation.SoMachineBasic.Business.Resources;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class ShiftBitRegisterInstructionsFactory : FunctionBlockInstructionsBaseFactory
    {
		public ShiftBitRegisterInstructionsFactory() : this("%SBR", ProgramElementTypes.ShiftRegister)
        {
        }

        public ShiftBitRegisterInstructionsFactory(string name)
            : this(name, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }

        public ShiftBitRegisterInstructionsFactory(string name, ProgramElementTypes type)
            : base(type, name, LocalizationResources.ShiftBitRegister)
        {
            Inputs = ShiftBitRegister.ShiftBitRegisterInputs;
            Outputs = ShiftBitRegister.ShiftBitRegisterOutputs;
			// Empty lists rather than null, so code that enumerates the extensions finds nothing
			// instead of throwing.
			ExtensionsWord = new List<string>();
			ExtensionsDoubleWord = new List<string>();
            InvalidateAll();
        }
    }
}
