namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    using Enums;

    /// <summary>
    /// LOG, EXP and LN take float operands, whatever the type of the target.
    /// </summary>
    public class LogExpLnOptimization : Optimization
    {
        public override void Apply(BinaryInstruction instruction)
        {
            //// This means that the instruction is of the form LOG(EXP, LN, LOG) 2.0;
            //// There IS ONLY one operand so no problem when we run through the operands.
            if (instruction.IsValidBinaryInstruction && !instruction.IsValidComparison && instruction.RightOperand.IsExpression)
            {
                if (!instruction.RightOperand.Expression.IsBinary)
                {
                    if (instruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Log ||
                        instruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Exp ||
                        instruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Ln)
                    {
                        // Every operand is converted, not only the first.
                        foreach (var operand in instruction.RightOperand.Expression.SingleOperand)
                        {
                            Integer2Float(operand);
                        }
                    }
                }
            }
        }
    }
}
