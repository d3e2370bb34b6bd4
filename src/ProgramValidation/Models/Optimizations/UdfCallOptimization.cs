/*
 * Adjusts the argument constants of calls to one specific user-defined function so each matches
 * the compiled type of its corresponding parameter. The instance is bound to a UserFunctionPou at
 * construction, and Apply runs two passes over an instruction. One pass handles a call with a
 * return value in the right operand of a binary instruction; the other handles a call without a
 * return value in a unary instruction's single operand. Calls to other functions, comparisons and
 * calls with no arguments are left unchanged.
 */
using System;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Optimizations
{
    public class UdfCallOptimization : Optimization
    {
        /// <summary>
        /// Only calls whose operator entity name equals this POU's Name are converted, and its
        /// Parameters list supplies the target types by position.
        /// </summary>
        private readonly UserFunctionPou _userFunctionPou;

        public UdfCallOptimization(UserFunctionPou userFunctionPou)
        {
            _userFunctionPou = userFunctionPou;
        }

        public override void Apply(BinaryInstruction instruction)
        {
            // Both passes are attempted on every instruction; each one returns without changes
            // when its own conditions do not hold.
            ApplyUdfWithReturnValue(instruction);
            ApplyUdfWithoutReturnValue(instruction);
        }

        /// <summary>
        /// Applies recursively on all operands of an instruction if it contains UDF with return value
        /// </summary>
        private void ApplyUdfWithReturnValue(BinaryInstruction instruction)
        {
            // Every condition must hold. The call must be a non-binary expression with the
            // UserFunctionWithReturnValue operator, its entity name must equal this POU's name,
            // and it must have at least one argument.
            if (instruction.IsValidBinaryInstruction && !instruction.IsValidComparison && instruction.RightOperand.IsExpression &&
                !instruction.RightOperand.Expression.IsBinary &&
                instruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue &&
                _userFunctionPou.Name == instruction.RightOperand.Expression.UnaryExpressionOperatorEntity.Name &&
                instruction.RightOperand.Expression.SingleOperand.Any())
            {
                var parameters = _userFunctionPou.Parameters.ToList();

                // Arguments are matched to parameters by position, so any count difference throws
                // before anything is converted.
                if (parameters.Count != instruction.RightOperand.Expression.SingleOperand.Count)
                {
                    throw new InvalidOperationException();
                }

                for (int i = 0; i < parameters.Count; i++)
                {
                    ComposedOperand simpleOperand = instruction.RightOperand.Expression.SingleOperand[i];

                    // Float parameters get Integer2Float, and Int16 or Int32 parameters get
                    // Float2Integer. Any other compiled type throws; arguments before it have
                    // already been converted in place with no rollback.
                    switch (parameters[i].CompiledType)
                    {
                        case UserFunctionObjectCompiledType.Float:
                            Integer2Float(simpleOperand);
                            break;
                        case UserFunctionObjectCompiledType.Int16:
                        case UserFunctionObjectCompiledType.Int32:
                            Float2Integer(simpleOperand);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }
            }
        }

        /// <summary>
        /// Applies recursively on all operands of an instruction if it contains UDF without return value
        /// </summary>
        private void ApplyUdfWithoutReturnValue(BinaryInstruction instruction)
        {
            // Same checks as the return-value pass, but applied to the single operand of a unary
            // instruction with the UserFunctionWithoutReturnValue operator.
            if (instruction.IsValidUnaryInstruction && !instruction.IsValidComparison && instruction.SingleOperand.IsExpression && !instruction.SingleOperand.Expression.IsBinary &&
                instruction.SingleOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue &&
                _userFunctionPou.Name == instruction.SingleOperand.Expression.UnaryExpressionOperatorEntity.Name &&
                instruction.SingleOperand.Expression.SingleOperand.Any())
            {
                var parameters = _userFunctionPou.Parameters.ToList();

                // As above, a mismatch between argument count and parameter count throws before
                // any argument is touched.
                if (parameters.Count != instruction.SingleOperand.Expression.SingleOperand.Count)
                {
                    throw new InvalidOperationException();
                }

                for (int i = 0; i < parameters.Count; i++)
                {
                    ComposedOperand simpleOperand = instruction.SingleOperand.Expression.SingleOperand[i];

                    // Same per-position conversion as above. For example, parameters (Float,
                    // Int16) with arguments 3 and 2.5 send 3 to Integer2Float, which widens it to
                    // 3.0, and 2.5 to Float2Integer.
                    switch (parameters[i].CompiledType)
                    {
                        case UserFunctionObjectCompiledType.Float:
                            Integer2Float(simpleOperand);
                            break;
                        case UserFunctionObjectCompiledType.Int16:
                        case UserFunctionObjectCompiledType.Int32:
                            Float2Integer(simpleOperand);
                            break;
                        default:
                            throw new InvalidOperationException();
                    }
                }
            }
        }
    }
}
