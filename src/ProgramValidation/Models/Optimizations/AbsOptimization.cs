/*
 * Adjusts the single operand of an ABS expression in a valid binary, non-comparison instruction.
 * That operand goes through Integer2Float when the left operand is a float operand, and through
 * Float2Integer otherwise. The && chain reads RightOperand.Expression only after IsExpression is
 * true. An ABS expression with any operand count other than one is left alone.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using System.Linq;
    using Enums;

    public class AbsOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            if (instruction.IsValidBinaryInstruction && !instruction.IsValidComparison && instruction.RightOperand.IsExpression && !instruction.RightOperand.Expression.IsBinary)
            {
                if (instruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Abs)
                {
                    if (instruction.RightOperand.Expression.SingleOperand.Count == 1)
                    {
                        var operand = instruction.RightOperand.Expression.SingleOperand.First();
                        if (IsFloatOperand(instruction.LeftOperand))
                        {
                            Integer2Float(operand);
                        }
                        else
                        {
                            Float2Integer(operand);
                        }
                    }
                }
            }
        }
    }
}
