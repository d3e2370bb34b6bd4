/*
 * Validates an assignment whose right side is a binary Power expression by checking the
 * destination, the base and the exponent against operand-type lists built once in the constructor
 * from InstructionPatterns. Apply runs base.Apply first and then records each failure through
 * ResultsHelper. It returns ResultsHelper.Results whether or not the instruction has the power
 * shape.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
	public class ExptRule : Rule
	{
		/// <summary>
		/// Allowed destination types are float objects with write access. Operand2 holds float
		/// types with read/write access for the base, and Operand3 holds word types without legacy
		/// forms for the exponent.
		/// </summary>
		protected List<SimpleOperandType> Operand1;
		protected List<SimpleOperandType> Operand2;
		protected List<SimpleOperandType> Operand3;

		public ExptRule()
		{
			IsRelevantFor = RuleAbout.Arithmetic;
			Operand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.Write).ToList();
			Operand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList();
			Operand3 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.WordWithoutLegacy, ObjectAccessType.ReadWrite).ToList();
			// The destination list is also appended to the base class's _leftOperandAllowed
			// collection, so that collection holds the float write types too.
			_leftOperandAllowed.AddRange(Operand1);
		}

		public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
		{
			base.Apply(binaryInstruction);

			// Comparisons and instructions that are not valid binary instructions are not examined
			// here. For them the results are returned as they stand after base.Apply.
			if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
			{
				// The right side must be a binary expression using the Power operator. Its left
				// operand is checked as the base against Operand2, and its right operand as the
				// exponent against Operand3.
				if (binaryInstruction.RightOperand.IsExpression && binaryInstruction.RightOperand.Expression.IsBinary
					&& binaryInstruction.RightOperand.Expression.BinaryExpressionOperator == BinaryExpressionOperator.Power)
				{
					// A destination that is not a variable is always reported as an invalid left
					// operand, whatever its type.
					if (binaryInstruction.LeftOperand.IsVariable)
					{
						if (!Operand1.Contains(binaryInstruction.LeftOperand.OperandType))
						{
							ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
						}
					}
					else
					{
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
					}

					// A variable or a literal value is accepted as the base if its OperandType is
					// in Operand2. Any other operand kind is rejected outright, and the exponent
					// below follows the same pattern.
					if (binaryInstruction.RightOperand.Expression.LeftOperand.IsVariable || binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
					{
						if (!Operand2.Contains(binaryInstruction.RightOperand.Expression.LeftOperand.OperandType))
						{
							ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
						}
					}
					else
					{
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp2RightOperand, binaryInstruction.RightOperand.Expression.LeftOperand.ToString(UseSymbols));
					}

					if (binaryInstruction.RightOperand.Expression.RightOperand.IsVariable || binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
					{
						if (!Operand3.Contains(binaryInstruction.RightOperand.Expression.RightOperand.OperandType))
						{
							ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
						}
					}
					else
					{
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeOp3RightOperand, binaryInstruction.RightOperand.Expression.RightOperand.ToString(UseSymbols));
					}

					// A literal can pass the type check above and still need its value validated.
					// The base goes through CheckFloat, and the exponent goes through both integer
					// checks.
					if (binaryInstruction.RightOperand.Expression.LeftOperand.IsValue)
					{
						CheckFloat(binaryInstruction.RightOperand.Expression.LeftOperand);
					}

					if (binaryInstruction.RightOperand.Expression.RightOperand.IsValue)
					{
						CheckInteger(binaryInstruction.RightOperand.Expression.RightOperand, null);
						CheckHexaInteger(binaryInstruction.RightOperand.Expression.RightOperand);
					}

					// If any of the three type errors is present, one
					// IncompatibleLeftRightOperands result quoting both sides is added, and the
					// Contains guard stops a duplicate. For example, a literal value as the
					// destination gives InvalidTypeLeftOperand followed by this summary.
					if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand)
						|| ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp2RightOperand)
						|| ResultsHelper.Contains(LadderValidationStates.InvalidTypeOp3RightOperand))
					{
						if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
						{
							ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						}
					}
				}
			}

			return ResultsHelper.Results;
		}
	}
}
