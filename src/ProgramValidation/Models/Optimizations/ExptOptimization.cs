/*
 * For a Power expression on the right of a valid binary, non-comparison instruction, the base
 * (left operand) always goes through Integer2Float. The exponent (right operand) always goes
 * through Float2Integer, whatever the destination's type.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    public class ExptOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            if (instruction.IsValidBinaryInstruction && !instruction.IsValidComparison && instruction.RightOperand.IsExpression)
            {
                if (instruction.RightOperand.Expression.IsBinary)
                {
                    if (instruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Power)
                    {
                        Integer2Float(instruction.RightOperand.Expression.LeftOperand);
                        Float2Integer(instruction.RightOperand.Expression.RightOperand);
                    }
                }
            }
        }
    }
}
