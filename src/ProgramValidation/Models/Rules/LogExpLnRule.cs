/*
 * Validates assignments whose right side is a unary Log, Exp or Ln expression over a single
 * operand, requiring a writable float destination and a float argument. Apply runs base.Apply and
 * then checks the destination against Operand1FWord and the argument against Operand2FWord. A
 * literal argument is validated with CheckFloat, and one IncompatibleLeftRightOperands summary is
 * recorded when either type check fails.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
	public class LogExpLnRule : Rule
	{
		/// <summary>
		/// Holds the destination types, which are float objects with write access. Operand2FWord
		/// holds float types with read/write access for the argument.
		/// </summary>
		protected List<SimpleOperandType> Operand1FWord;
		protected List<SimpleOperandType> Operand2FWord;

		public LogExpLnRule()
		{
			// initialize lists
			IsRelevantFor = RuleAbout.Arithmetic;
			Operand1FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
			Operand2FWord = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();
			// The destination list is also added to the base class's _leftOperandAllowed
			// collection.
			_leftOperandAllowed.AddRange(Operand1FWord);
		}

		public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
		{
			base.Apply(binaryInstruction);

			// if the instruction kept its left and right operands
			if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
			{
				// if the right operand's object is an expression and not binary
				if (binaryInstruction.RightOperand.IsExpression && !binaryInstruction.RightOperand.Expression.IsBinary)
				{
					// if UnaryExpressionOperator is Log, Exp or Ln, then OperatorExpression.RightOperand = Operand
					if (binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Log ||
						binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Exp ||
						binaryInstruction.RightOperand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.Ln)
					{
						// if the right operand is not decomposed
						if (binaryInstruction.RightOperand.Expression.SingleOperand.Count == 1)
						{
							// check if the left operand's object is a variable
							if (binaryInstruction.LeftOperand.IsVariable)
							{
								// A destination that is not a variable is always rejected,
								// whatever its type.
								if (!Operand1FWord.Contains(binaryInstruction.LeftOperand.OperandType))
								{
									ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
								}
							}
							else
							{
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
							}

							// The Count check above guarantees exactly one item here. A decomposed
							// argument skips every check in this rule, including the destination
							// check.
							ComposedOperand operand = binaryInstruction.RightOperand.Expression.SingleOperand.First();
							if (operand.IsVariable || operand.IsValue)
							{
								if (!Operand2FWord.Contains(operand.OperandType))
								{
									ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand.ToString(UseSymbols));
								}
							}
							else
							{
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, operand.ToString(UseSymbols));
							}

							// A literal argument can pass the type test and still has its value
							// checked as a float.
							if (operand.IsValue)
							{
								CheckFloat(operand);
							}

							// Either type error adds one summary naming both sides, guarded
							// against duplicates. For example, a valid float destination with an
							// argument that is neither a variable nor a value gives
							// InvalidTypeOp2RightOperand followed by
							// IncompatibleLeftRightOperands.
							if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand))
							{
								if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
								{
									ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
								}
							}
						}
					}
				}
			}

			return ResultsHelper.Results;
		}
	}
}
