/*
 * Extends SimpleOperand so that operand text the base class rejects can be parsed as a
 * function-style expression or a binary expression, with each parameter parsed recursively through
 * ParseOperand. Unary expression entries from the manager are tried first; binary entries are
 * tried only when no unary OperandExpression was built. The first entry whose text appears and
 * whose format the manager accepts wins. A loosely matching entry still builds an invalid
 * OperandExpression so the text can be rendered. ToString and ToList delegate to that expression
 * when one exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
	public class ComposedOperand : SimpleOperand
	{

		private bool _isExpression;
		private OperandExpression _expression;

		/// <summary>
		/// Setting true clears the base value, symbol, variable and function-block flags; setting
		/// false restores none of them.
		/// </summary>
		public bool IsExpression
		{
			get
			{
				return _isExpression;
			}
			set
			{
				_isExpression = value;
				if (value)
				{
					IsValue = false;
					IsSymbol = false;
					IsVariable = false;
					IsFunctionBlock = false;
				}
			}
		}

		public OperandExpression Expression
		{
			get
			{
				return _expression;
			}
			set
			{
				_expression = value;
			}
		}

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ComposedOperand"/> class.
		/// </summary>
		/// <param name="instructionValidatorManager">The instruction validator manager.</param>
		/// <param name="variableExpression">The variable expression.</param>
		public ComposedOperand(IInstructionValidatorManager instructionValidatorManager, string variableExpression)
            :base(instructionValidatorManager,variableExpression)
		{

			if (IsValid)
			{
				return;
			}
			// Matching runs on an upper-cased, helper-converted copy; extracted parameters are
			// mapped back through data.ConvertedExpression before being parsed.
			variableExpression = Utils.ApplyUpperCaseOnString(variableExpression, false);
			var data = Utils.ConvertTwoCharsIntoGuid(variableExpression, false);
            
			// any unary operator

			foreach (var unaryElement in instructionValidatorManager.UnaryExpressions)
			{
                if (data.Instruction.ToUpperInvariant().Contains(unaryElement.Value) == false)
				{
					continue;
				}

				// Setting IsExpression here clears the simple-operand flags even when no
				// OperandExpression ends up built for this entry.
				if (instructionValidatorManager.HasACorrectFormat(data.Instruction, unaryElement.Value))
				{
					IsExpression = true;
					string variable = string.Empty;
					string[] elements = instructionValidatorManager.ExtractsParameters(data.Instruction, unaryElement.Value);

                    // User functions and function-block reads and writes accept any number of
                    // parameters, nested expressions included. The operand is valid only if every
                    // parameter is, which also holds for an empty list.
                    if (unaryElement.Key.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue ||
                        unaryElement.Key.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue ||
                        unaryElement.Key.UnaryExpressionOperator == UnaryExpressionOperator.ReadFb ||
                        unaryElement.Key.UnaryExpressionOperator == UnaryExpressionOperator.WriteFb)
                    {
                        List<ComposedOperand> operands = new List<ComposedOperand>();
                        
                        foreach (var element in elements)
                        {
                            string operand = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, element);
                             operands.Add(ParseOperand(instructionValidatorManager, operand));                            
                        }

                        IsValid = operands.All(op => op.IsValid);
                        _expression = new OperandExpression(unaryElement.Key, operands);
                        break;
                    }

					// Other unary entries use only the first parameter, which must be a valid
					// simple operand. With no parameters, the loose check below runs for the same
					// entry.
					if (elements.Length >= 1)
					{
						// Unary operator have ALWAYS only 1 element into parentheses "(xxxxx)"
						// Example : log(3) or sin(R1) or random()
						variable = elements[0];

						//save PID INstance Name 
						if (unaryElement.Value.Equals("PID"))
						{
							// Stores the PLC symbol of the whole upper-cased text so ToString can
							// show it instead of the expression.
							Symbol = SoMachineBasicContext.Instance.PlcObjects.GetSymbol(variableExpression);
						}

						variable = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, variable);
						var op = ParseOperand(instructionValidatorManager, variable);
						IsValid = op.IsValid && !op.IsExpression;
						_expression = new OperandExpression(unaryElement.Key, op);
						break;
					}
				}

				// A loose format match builds an invalid expression from the first parameter, or
				// from empty text, so the input stays renderable.
				if (instructionValidatorManager.HasACorrectFormat(data.Instruction, unaryElement.Value, false))
				{
					IsValid = false;
					IsExpression = true;
					var variable = string.Empty;
					string[] elements = instructionValidatorManager.ExtractsParameters(data.Instruction, unaryElement.Value);

					if (elements.Length >= 1)
					{
						// Unary operator have ALWAYS only 1 element into parentheses "(xxxxx)"
						// Example : log(3) or sin(R1) or random()

						string convert = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[0]);
						variable = convert;
					}
					var op = ParseOperand(instructionValidatorManager,variable);
					_expression = new OperandExpression(unaryElement.Key, op);
					break;
				}
				IsValid = false;
			}

			// no unary expression
			if (_isExpression && _expression != null)
			{
				return;
			}

            // any binary operator
			string leftVariable;
			string rightVariable;
			ComposedOperand left;
			ComposedOperand right;

			foreach (var binaryElement in instructionValidatorManager.BinaryExpressions)
			{
				if (data.Instruction.ToUpperInvariant().Contains(binaryElement.Value) == false)
				{
					continue;
				}

				// Whatever the parameter count, IsValid is decided last from both sides parsing as
				// valid non-expression operands; with a count other than two, both sides are
				// parsed from empty text.
				if (instructionValidatorManager.HasACorrectFormat(data.Instruction, binaryElement.Value))
				{
					IsExpression = true;

					leftVariable = string.Empty;
					rightVariable = string.Empty;
					string[] elements = instructionValidatorManager.ExtractsParameters(data.Instruction, binaryElement.Value);
					if (elements.Length == 2)
					{
						IsValid = true;
						leftVariable =
							Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[0]).Trim();
						rightVariable =
							Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[1]).Trim();
					}
					else
					{
						IsValid = false;
					}
					left = ParseOperand(instructionValidatorManager, leftVariable);
					right = ParseOperand(instructionValidatorManager, rightVariable);
					IsValid = left.IsValid && !left.IsExpression && right.IsValid && !right.IsExpression;
					_expression = new OperandExpression(binaryElement.Key, left, right);
					break;
				}
				if (instructionValidatorManager.HasACorrectFormat(data.Instruction, binaryElement.Value, false))
				{
					IsValid = false;
					IsExpression = true;
					leftVariable = string.Empty;
					rightVariable = string.Empty;
					string[] elements = instructionValidatorManager.ExtractsParameters(data.Instruction, binaryElement.Value);
					if (elements.Length == 2)
					{
						leftVariable = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[0]).Trim();
						rightVariable = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[1]).Trim();
					}
					else if (elements.Length == 1)
					{
						// With one parameter, the manager reports which side is absent, and that
						// side is parsed from empty text.
						if (!instructionValidatorManager.IsLeftOperandMissing(data.Instruction, binaryElement.Value))
						{
							leftVariable = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[0]).Trim();
						}
						else if (!instructionValidatorManager.IsRightOperandMissing(data.Instruction, binaryElement.Value))
						{
							rightVariable = Utils.ConvertBackTwoCharsIntoGuid(data.ConvertedExpression, elements[0]).Trim();
						}
					}
					left = ParseOperand(instructionValidatorManager,leftVariable);
					right = ParseOperand(instructionValidatorManager,rightVariable);
					_expression = new OperandExpression(binaryElement.Key, left, right);
					break;
				}
				IsValid = false;
			}
		}

		#endregion

		#region Methods Overrides
		/// <summary>
		/// A PID expression renders as its stored PLC symbol when symbols are requested and one was
		/// found.
		/// </summary>
		public override string ToString(bool useSymbol)
		{
			if (_isExpression && _expression != null)
			{
				if (_expression.UnaryExpressionOperator == UnaryExpressionOperator.Pid)
				{
					if(useSymbol && !string.IsNullOrEmpty(Symbol))
						return Symbol;
				}
				return _expression.ToString(useSymbol);
			}
		    return base.ToString(useSymbol);
		}

	    public override List<string> ToList(bool useSymbol)
		{
			if (_isExpression && _expression != null)
			{
				return _expression.ToList(useSymbol);
			}
			return base.ToList(useSymbol);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Used for every recursive parameter parse, so each nested operand runs the full
		/// constructor, base parsing included.
		/// </summary>
		public static ComposedOperand ParseOperand(IInstructionValidatorManager instructionValidatorManager, string operand)
		{
			return new ComposedOperand(instructionValidatorManager, operand);

		}
		#endregion
	}
}
