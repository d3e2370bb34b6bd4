/*
 * Derives a user-defined function block's instruction lists from the block's own definition
 * instead of fixed tables: its input and output names plus the displayed addresses of its word and
 * double-word output objects. One public constructor names the factory after the POU with type
 * UserDefineFunctionBlock; the other takes an instance name and uses
 * InstanceUserDefineFunctionBlock.
 */
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks.UserDefineFunctionBlock;
using JaldeMex.Automation.SoMachineBasic.Entities.Program;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public class UserDefineFunctionBlockInstructionFactory : FunctionBlockInstructionsBaseFactory
    {
        public UserDefineFunctionBlockInstructionFactory(UserDefineFunctionBlock userDefineFunctionBlock)
            : this(userDefineFunctionBlock.UserDefineFunctionPouName, userDefineFunctionBlock, ProgramElementTypes.UserDefineFunctionBlock)
        {
        }

        public UserDefineFunctionBlockInstructionFactory(string udfbName, UserDefineFunctionBlock userDefineFunctionBlock)
            : this(udfbName, userDefineFunctionBlock, ProgramElementTypes.InstanceUserDefineFunctionBlock)
        {
        }
        
        /// <summary>
        /// The third base argument is the name with a leading percent sign, so Pump gives %Pump;
        /// the block is read in the chained call, so it must not be null.
        /// </summary>
        private UserDefineFunctionBlockInstructionFactory(string udfbName, UserDefineFunctionBlock userDefineFunctionBlock, ProgramElementTypes type)
            : base(type, udfbName, string.Format("%{0}", udfbName), userDefineFunctionBlock.UserDefineFunctionPouName)
        {
            Inputs = userDefineFunctionBlock.Inputs.Select(i => i.Name).ToList();
            Outputs = userDefineFunctionBlock.Outputs.Select(o => o.Name).ToList();
            // Only output objects count; Remove(0,1) drops each address's first character, so an
            // empty address throws ArgumentOutOfRangeException.
            ExtensionsWord = userDefineFunctionBlock.UserFunctionObjects
                .Where(x => x.CompiledType == Entities.Program.Pou.UserFunction.UserFunctionObjectCompiledType.Word && x.Type == Entities.Program.Pou.UserFunction.UserFunctionObjectType.Output)
                .Select(x => x.DisplayedAddress.Remove(0,1))
                .ToList();
            ExtensionsDoubleWord = userDefineFunctionBlock.UserFunctionObjects
                .Where(x => x.CompiledType == Entities.Program.Pou.UserFunction.UserFunctionObjectCompiledType.DoubleWord && x.Type == Entities.Program.Pou.UserFunction.UserFunctionObjectType.Output)
                .Select(x => x.DisplayedAddress.Remove(0, 1))
                .ToList();
            InvalidateAll();
        }
    }
}
