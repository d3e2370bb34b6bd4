/*
 * For a ConcatW expression on the right of a valid binary, non-comparison instruction, passes both
 * expression operands through Float2Integer, left then right, whatever type the left operand has.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    public class ConcatwOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            if (instruction.IsValidBinaryInstruction && !instruction.IsValidComparison && instruction.RightOperand.IsExpression)
            {
                if (instruction.RightOperand.Expression.IsBinary)
                {
                    if (instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.ConcatW)
                    {
                        Float2Integer(instruction.RightOperand.Expression.LeftOperand);
                        Float2Integer(instruction.RightOperand.Expression.RightOperand);
                    }
                }
            }
        }
    }
}
