/*
 * Rewrites hexadecimal literal operands of an instruction into a normalized 16# form. Each hex
 * value is first tried as a 16-bit value and, failing that, as a 32-bit value, and the result is
 * formatted back to base 16. Apply walks the operands the instruction exposes and hands each one
 * to CheckHexaValue, which replaces that operand's Value in place.
 */
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    public class HexaValueOptimization : Optimization
    {
        /// <summary>
        /// The binary and unary branches are independent checks, so an instruction flagged as both
        /// is visited by both.
        /// </summary>
        public override void Apply(BinaryInstruction binaryInstruction)
        {
            if (binaryInstruction.IsValidBinaryInstruction)
            {
                CheckHexaValue(binaryInstruction.LeftOperand);
                CheckHexaValue(binaryInstruction.RightOperand);

                // Only the right operand is searched for a nested expression. A binary expression
                // contributes its two sides, and any other expression contributes every argument
                // in its SingleOperand list.
                if (binaryInstruction.RightOperand.IsExpression)
                {
                    if (binaryInstruction.RightOperand.Expression.IsBinary)
                    {
                        CheckHexaValue(binaryInstruction.RightOperand.Expression.LeftOperand);
                        CheckHexaValue(binaryInstruction.RightOperand.Expression.RightOperand);
                    }
                    else
                    {
                        foreach (var simpleOperand in binaryInstruction.RightOperand.Expression.SingleOperand)
                        {
                            CheckHexaValue(simpleOperand);
                        }
                    }
                }
            }

            if (binaryInstruction.IsValidUnaryInstruction)
            {
                // For a unary instruction the single operand itself is not checked, only the
                // operands inside its expression.
                if (binaryInstruction.SingleOperand.IsExpression)
                {
                    if (binaryInstruction.SingleOperand.Expression.IsBinary)
                    {
                        CheckHexaValue(binaryInstruction.SingleOperand.Expression.LeftOperand);
                        CheckHexaValue(binaryInstruction.SingleOperand.Expression.RightOperand);
                    }
                    else
                    {
                        foreach (var simpleOperand in binaryInstruction.SingleOperand.Expression.SingleOperand)
                        {
                            CheckHexaValue(simpleOperand);
                        }
                    }
                }
            }
        }

        private void CheckHexaValue(SimpleOperand simpleOperand)
        {
            if (simpleOperand.IsValue && simpleOperand.Value.IsHexadecimal)
            {
                short shortValue;

                // When the text does not fit the 16-bit conversion it is retried as 32-bit. If
                // that fails too, the operand keeps its original value.
                if (HexaHelper.HexaToInt(simpleOperand.Value.Hexadecimal, out shortValue))
                {
                    simpleOperand.Value = new OperandValue(string.Format("16#{0}", ValueTobaseNumberHelper.ConvertFromInt16(shortValue.ToString(), 16, false)), true);
                }
                else
                {
                    int intValue;

                    if (HexaHelper.HexaToDInt(simpleOperand.Value.Hexadecimal, out intValue))
                    {
                        simpleOperand.Value = new OperandValue(string.Format("16#{0}", ValueTobaseNumberHelper.ConvertFromInt32(intValue.ToString(), 16, false)), true);
                    }
                }
            }
        }
    }
}
