/*
 * For a valid binary, non-comparison instruction whose right side is a plus, minus, times, divide
 * or remainder expression, passes both expression operands through Integer2Float, right operand
 * first. This happens only when the left operand is a float operand. There is no integer branch,
 * so with a non-float destination the expression is left as it is.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    public class AsmdOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            if (instruction.IsValidBinaryInstruction && !instruction.IsValidComparison && instruction.RightOperand.IsExpression)
            {
                if (instruction.RightOperand.Expression.IsBinary)
                {
                    if (instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Plus
                        || instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Minus
                        || instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Times
                        || instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Divide
                        || instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Remainder)
                    {
                        if (IsFloatOperand(instruction.LeftOperand))
                        {
                            Integer2Float(instruction.RightOperand.Expression.RightOperand);
                            Integer2Float(instruction.RightOperand.Expression.LeftOperand);
                        }
                    }
                }
            }
        }
    }
}
