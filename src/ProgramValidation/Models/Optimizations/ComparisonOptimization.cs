/*
 * For a valid comparison, the right operand goes through Integer2Float when the left is a float
 * operand. It goes through Float2Integer when the left is not a Symbol operand, and is left alone
 * when the left is a non-float Symbol.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    public class ComparisonOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            if (instruction.IsValidComparison)
            {
                if (IsFloatOperand(instruction.LeftOperand))
                {
                    Integer2Float(instruction.RightOperand);
                }
                else if (!(instruction.LeftOperand.OperandType == SimpleOperandType.Symbol))
                {
                    Float2Integer(instruction.RightOperand);
                }
            }
        }
    }
}
