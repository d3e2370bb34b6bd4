/*
 * Matches a call to a template function block with a single pattern alternative, the BLK keyword
 * followed by the block's address, and adds no operator entities.
 */
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.FunctionBlockInstructionsFactory
{
    public sealed class TemplateFunctionBlockInstructionFactory : Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory.InstructionsBaseFactory
    {
        private readonly TemplateFunctionBlock _templateFunctionBlock;

        public string Address
        {
            get
            {
                // Falls back to an empty string when the factory was given no block.
                return _templateFunctionBlock == null ? string.Empty : _templateFunctionBlock.Address;
            }
        }

        public TemplateFunctionBlockInstructionFactory(TemplateFunctionBlock templateFunctionBlock)
        {
            _templateFunctionBlock = templateFunctionBlock;
            InvalidateAll();
        }

        protected override void BuildRegex()
        {
            AddPart(UnaryOperator, @"(BLK)\s");
            // The address goes into the pattern as it stands, unescaped, so it is read as regex
            // text.
            AddPart(UnaryOperand, _templateFunctionBlock.Address);
            MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
        }
    }
}
