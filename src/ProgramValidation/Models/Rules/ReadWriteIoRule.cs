/*
 * Checks an assignment whose right side is a read-digital-input or write-digital-output expression
 * on the current PLC CPU. Apply adds each problem to the inherited ResultsHelper. The left operand
 * must be a variable or function block of a writable word type. The single I/O operand must be a
 * read-write word variable or value, and a literal index must fall in [0, count - 1] of the CPU's
 * inputs or outputs. Any type error also adds one IncompatibleLeftRightOperands result.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.DeviceEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
    public class ReadWriteIoRule : Rule
    {
        /// <summary>
        /// Lowest accepted literal I/O index, also printed as the lower bound in ValueOutOfBounds
        /// results.
        /// </summary>
        protected const int minOp2 = 0;

        /// <summary>
        /// Writable non-legacy word types; the left operand must have one of these.
        /// </summary>
        protected List<SimpleOperandType> Operand1;
        /// <summary>
        /// Read-write word types; the single I/O operand must have one of these.
        /// </summary>
        protected List<SimpleOperandType> Operand2;

        public ReadWriteIoRule()
        {
            IsRelevantFor = RuleAbout.None;

            Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.Write).ToList();
            Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.ReadWrite).ToList();

            // The writable list is also copied into the inherited _leftOperandAllowed collection.
            _leftOperandAllowed.AddRange(Operand1);
        }

        /// <summary>
        /// Instruction must be valid and not a comparison. <br />
        /// And,<br />
        /// Left operand must be a variable (or function block) of an allowed type.<br />
        /// And,<br />
        /// Right operand must be a unary expression with operator ReadDigitalInput or WriteDigitalOutput and a single operand.<br />
        /// And,<br />
        /// That operand must be a variable or a value of an allowed type.<br />
        /// And,<br />
        /// If that operand is a value, it must be an integer within [0..number of digital inputs - 1] for read, [0..number of digital outputs - 1] for write.<br />
        /// </summary>
        /// <param name="binaryInstruction"></param>
        /// <returns></returns>
        public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
        {
            // The list returned by base.Apply is not used; the method returns
            // ResultsHelper.Results at the end.
            base.Apply(binaryInstruction);

            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                // Only unary expressions with one of the two I/O operators and exactly one operand
                // are checked; other forms add nothing here.
                if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary)
                {
                    if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadDigitalInput ||
                        binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteDigitalOutput)
                    {
                        if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
                        {
                            // A variable or function block outside the writable list is reported,
                            // and a function block is also passed to CheckWordExtensionOnly.
                            if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
                            {
                                if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                                }

                                if (binaryInstruction.LeftOperand.IsFunctionBlock)
                                {
                                    CheckWordExtensionOnly(binaryInstruction.LeftOperand, null);
                                }
                            }
                            else
                            {
                                // Any other left operand kind, such as a literal, is reported as a
                                // wrong type.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
                            }

                            var op2 = binaryInstruction.RightOperand.Expression.SingleOperand.First();

                            // Both counts are read whatever the operator; the explicit cast throws
                            // InvalidCastException if the CPU object is not a DeviceObject.
                            var digitalInputsNumber = ((DeviceObject)SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu).DigitalInputs.Count;
                            var digitalOutputsNumber = ((DeviceObject)SoMachineBasicContext.Instance.CurrentProject.HardwareConfiguration.Plc.Cpu).DigitalOutputs.Count;

                            if (op2.IsVariable || op2.IsValue)
                            {
                                if (!Operand2.Contains(op2.OperandType))
                                {
                                    ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op2.ToString(UseSymbols));
                                }

                                if (op2.IsValue)
                                {
                                    // E.g. a CPU with 14 digital inputs gives maxOp2 = 13 for a
                                    // read, so index 14 yields ValueOutOfBounds with bounds 0 and
                                    // 13; with no outputs, maxOp2 is -1 and every write index is
                                    // out of bounds.
                                    var maxOp2 = binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadDigitalInput ?
                                           digitalInputsNumber - 1 :
                                           digitalOutputsNumber - 1;

                                    // A non-integer literal such as a real is reported as a wrong
                                    // type, not as out of bounds.
                                    if (op2.Value.IsInteger)
                                    {
                                        var value = op2.Value.Integer;

                                        if (value < minOp2 || value > maxOp2)
                                        {
                                            ResultsHelper.AddResult(LadderValidationStates.ValueOutOfBounds,
                                                op2.ToString(UseSymbols),
                                                minOp2.ToString(),
                                                maxOp2.ToString());
                                        }
                                    }
                                    else
                                    {
                                        ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op2.ToString(UseSymbols));
                                    }
                                }
                            }
                            else
                            {
                                // Any other operand kind, such as a nested expression, is a wrong
                                // type.
                                ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, op2.ToString(UseSymbols));
                            }
                        }
                    }
                }

                // An out-of-bounds index alone does not add the summary; the inner Contains check
                // keeps it to a single IncompatibleLeftRightOperands entry.
                if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) ||
                    ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
                {
                    if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
                    {
                        ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
                    }
                }
            }

            return ResultsHelper.Results;
        }
    }
}
