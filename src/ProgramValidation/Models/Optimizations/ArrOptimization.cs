/*
 * For a valid unary instruction whose operand is a binary rotate-left, rotate-right or sort
 * expression, passes that expression's left operand through Float2Integer. The right operand of
 * the expression is never changed.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    public class ArrOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            // This means that the instruction is of the form Expression.
            if (instruction.IsValidUnaryInstruction && instruction.SingleOperand.IsExpression)
            {
                if (instruction.SingleOperand.Expression.IsBinary)
                {
                    if (instruction.SingleOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateLeft ||
                        instruction.SingleOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.RotateRight ||
                        instruction.SingleOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Sort)
                    {
                        // No float check comes first, so this runs for every matching expression.
                        Float2Integer(instruction.SingleOperand.Expression.LeftOperand);
                    }
                }
            }
        }
    }
}
