/*
 * Checks the operands of a ladder comparison instruction and records validation states in the
 * shared ResultsHelper. The constructor builds lists of operand types for words, double words and
 * floats from InstructionPatterns; the right-hand lists also accept indexed forms. Apply runs the
 * base prerequisite checks and stops early for invalid comparisons or function blocks that
 * OperandHelper resolves. It then checks the left operand, the right operand and whether both
 * sides fall in the same size family, and returns the accumulated results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;
using JaldeMex.Automation.SoMachineBasic.Common.CommonCore.ManagementLevel;
using Microsoft.Practices.ServiceLocation;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules
{
	/// <summary>
	/// Comparison rule: every failed check adds a LadderValidationStates entry to ResultsHelper and
	/// does not stop processing, so one instruction can yield several results.
	/// </summary>
	public class ComparisonRule : Rule
	{
		#region properties
			/// <summary>
			/// The "1" lists accept only plain read-write operands and are used for the left side.
			/// </summary>
			protected List<SimpleOperandType> WordsOperand1;
			/// <summary>
			/// The "2" lists are used for the right side and for the left/right compatibility test;
			/// the constructor adds indexed operand types to them.
			/// </summary>
			protected List<SimpleOperandType> WordsOperand2;

			protected List<SimpleOperandType> DoubleWordsOperand1;
			protected List<SimpleOperandType> DoubleWordsOperand2;

			protected List<SimpleOperandType> FloatingPointWordsOperand1;
			protected List<SimpleOperandType> FloatingPointWordsOperand2;
		#endregion

		#region constructor
			/// <summary>
			/// Each right-hand list is built from the plain types, then the indexed types, then the
			/// left-hand list's entries again. The lists are only used with Contains, so entries
			/// that appear twice do not change any result.
			/// </summary>
			public ComparisonRule()
			{
				IsRelevantFor = RuleAbout.Comparison;
									
				WordsOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>();
				WordsOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Word, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>();
				WordsOperand2.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexWord, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>());
				foreach (SimpleOperandType word in WordsOperand1)
					WordsOperand2.Add(word);

				DoubleWordsOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>();
				DoubleWordsOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.DoubleWord, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>();
				DoubleWordsOperand2.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexDoubleWord, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>());
				foreach (SimpleOperandType doubleWord in DoubleWordsOperand1)
					DoubleWordsOperand2.Add(doubleWord);

				FloatingPointWordsOperand1 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>();
				FloatingPointWordsOperand2 = InstructionPatterns.GetAllowedSimpleOperands(ObjectType.Float, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>();
				FloatingPointWordsOperand2.AddRange(InstructionPatterns.GetAllowedSimpleOperands(ObjectType.IndexFloat, ObjectAccessType.ReadWrite).ToList<SimpleOperandType>());
				foreach (SimpleOperandType floatingPointWord in FloatingPointWordsOperand1)
					FloatingPointWordsOperand2.Add(floatingPointWord);
			}
		#endregion

		#region methods
			/// <summary>
			/// The checks run in a fixed order: prerequisites, left type, right type, size-family
			/// compatibility, then the final incompatibility summary. Later steps read results
			/// added by earlier ones through ResultsHelper.Contains.
			/// </summary>
			public override List<RuleResult> Apply(BinaryInstruction binaryInstruction)
			{
				// We use the base method for prerequisite checking
				base.Apply(binaryInstruction);

				// An instruction that is not a valid comparison gets only the results already
				// added by base.Apply.
				if (!binaryInstruction.IsValidComparison)
					return ResultsHelper.Results;

				// When OperandHelper resolves a function block on either side, the operand checks
				// below are skipped.
				if ((binaryInstruction.LeftOperand.IsFunctionBlock) &&
					(OperandHelper.GetFunctionBlock(binaryInstruction.LeftOperand.FunctionBlock) != null))
					return ResultsHelper.Results;

				if ((binaryInstruction.RightOperand.IsFunctionBlock) &&
					(OperandHelper.GetFunctionBlock(binaryInstruction.RightOperand.FunctionBlock) != null))
					return ResultsHelper.Results;

				// Check left operand
				if (binaryInstruction.LeftOperand.IsArithmeticExpression)
				{
					// Expressions with more than five operands are rejected as a whole, and their
					// operands are not checked one by one; six operands fail, five pass.
					if (binaryInstruction.LeftOperand.ArithmeticExpression.Operands.Count > 5) 
						ResultsHelper.AddResult(LadderValidationStates.TooLongArithmeticExpression, binaryInstruction.LeftOperand.ToString(UseSymbols));
					else
						foreach (SimpleOperand operand in binaryInstruction.LeftOperand.ArithmeticExpression.Operands) // Check each operand individually
						{
							// Inside an expression, variables may be word, double word or float
							// types. Operands that are neither variables nor function blocks, such
							// as constants, are not checked here.
							if (operand.IsVariable &&
								!WordsOperand1.Contains(operand.OperandType) &&
								!DoubleWordsOperand1.Contains(operand.OperandType) &&
								!FloatingPointWordsOperand1.Contains(operand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, operand.ToString(UseSymbols));
							else if (operand.IsFunctionBlock &&
									 !WordsOperand1.Contains(operand.OperandType) &&
									 !DoubleWordsOperand1.Contains(operand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, operand.ToString(UseSymbols));
						}
				}
				else if (binaryInstruction.LeftOperand.IsVariable)
				{
					// A plain variable on the left passes if its type appears in any of the three
					// left-hand lists. Any other left operand kind, such as a constant, falls to
					// the final else and is reported as an invalid type.
					if (!WordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
						!DoubleWordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
						!FloatingPointWordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
				}
				else if (binaryInstruction.LeftOperand.IsFunctionBlock)
				{
					// Function blocks on the left may only be word or double-word types.
					if (!WordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType) &&
						!DoubleWordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType))
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
				}
				else
					ResultsHelper.AddResult(LadderValidationStates.InvalidTypeLeftOperand, binaryInstruction.LeftOperand.ToString(UseSymbols));
				
				// Check right operand
				if (binaryInstruction.RightOperand.IsArithmeticExpression)
				{
					// The right side uses the same five-operand limit, checked against the wider
					// right-hand lists. Unlike the left side, a right operand that matches none of
					// these kinds (a constant value) gets no type error here; it is checked in the
					// compatibility step.
					if (binaryInstruction.RightOperand.ArithmeticExpression.Operands.Count > 5) 
						ResultsHelper.AddResult(LadderValidationStates.TooLongArithmeticExpression, binaryInstruction.RightOperand.ToString(UseSymbols));
					else
						foreach (SimpleOperand operand in binaryInstruction.RightOperand.ArithmeticExpression.Operands) // Check each operand individually
						{
							// As on the left, function block operands inside an expression may only
							// be of word or double word type, never float.
							if (operand.IsVariable &&
								!WordsOperand2.Contains(operand.OperandType) &&
								!DoubleWordsOperand2.Contains(operand.OperandType) &&
								!FloatingPointWordsOperand2.Contains(operand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, operand.ToString(UseSymbols));
							else if (operand.IsFunctionBlock &&
									 !WordsOperand2.Contains(operand.OperandType) &&
									 !DoubleWordsOperand2.Contains(operand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, operand.ToString(UseSymbols));
						}
				}
				else if (binaryInstruction.RightOperand.IsVariable)
				{
					// A right variable must appear in one of the right-hand lists; the TwoChars
					// and index checks below run even if this one fails.
					if (!WordsOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
						!DoubleWordsOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
						!FloatingPointWordsOperand2.Contains(binaryInstruction.RightOperand.OperandType))
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString(UseSymbols));
					// A TwoChars right operand needs a word-sized left operand: one of the listed
					// word, range, analog or user-function word types, or any function block type.
					// The error is reported against the left operand.
					if (binaryInstruction.RightOperand.OperandType == SimpleOperandType.TwoChars
						&& !(binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryWord		
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryWordIndex
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryWordRange
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWord
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.SystemWordRange
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryBitRange
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.AnalogInput
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.AnalogOutput
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.UserFunctionParamWord
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.UserFunctionVarWord
						|| binaryInstruction.LeftOperand.OperandType == SimpleOperandType.UserFunctionRetWord
						|| binaryInstruction.LeftOperand.OperandType.IsFunctionBlock()))
						ResultsHelper.AddResult(LadderValidationStates.TwoCharsInvalidUsing, binaryInstruction.LeftOperand.ToString(UseSymbols));

					// When a TwoChars value is compared with a memory bit range variable, the
					// range's Length must be exactly 16. For example, a range of Length 8 adds
					// InvalidBitStringWithTwoCharStringsIndex.
					if(binaryInstruction.RightOperand.OperandType == SimpleOperandType.TwoChars
						&& binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryBitRange
						&& binaryInstruction.LeftOperand.IsVariable
						&& binaryInstruction.LeftOperand.Variable.Length != 16)
					{
						ResultsHelper.AddResult(LadderValidationStates.InvalidBitStringWithTwoCharStringsIndex, binaryInstruction.LeftOperand.ToString(UseSymbols));
					}
					// A memory word indexed by a user function parameter word is allowed only if
					// the current project's management level supports it. The level is read from
					// ISoMachineBasicContext through the ServiceLocator, so a context must be
					// registered when this runs.
					if(binaryInstruction.RightOperand.OperandType == SimpleOperandType.MemoryWordIndex 
						&& binaryInstruction.RightOperand.Variable.IndexType == SimpleOperandType.UserFunctionParamWord
						&& !Supports.SupportsMemoryWordUdfParamIndex(ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().CurrentProject.ManagementLevel))
					{
						ResultsHelper.AddResult(LadderValidationStates.MemoryWordWithUserDefineFunctionBlockIndexNotAllowed, binaryInstruction.RightOperand.ToString(UseSymbols));
					}
				}
				else if (binaryInstruction.RightOperand.IsFunctionBlock)
				{
					// As on the left, a right-hand function block may only be of word or
					// double-word type.
					if (!WordsOperand2.Contains(binaryInstruction.RightOperand.OperandType) &&
						!DoubleWordsOperand2.Contains(binaryInstruction.RightOperand.OperandType))
						ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString(UseSymbols));
				}
				else if (binaryInstruction.RightOperand.IsExpression)
				{
					// General expressions and symbols are never accepted on the right side of a
					// comparison.
					ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString(UseSymbols));
				}
				else if (binaryInstruction.RightOperand.IsSymbol)
				{
					ResultsHelper.AddResult(LadderValidationStates.InvalidTypeRightOperand, binaryInstruction.RightOperand.ToString(UseSymbols));
				}

				// Check compatibility between left and right operand
				if (binaryInstruction.LeftOperand.IsVariable || binaryInstruction.LeftOperand.IsFunctionBlock)
				{
					// The size families are tested in order: word, then double word, then float. A
					// type found in an earlier list takes that branch. A function block whose
					// extension helper rejects it falls through to the next family; if no family
					// accepts it, no compatibility result is added here.
					if (WordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType) && // Left operand is a word
						(!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithWordExtension(binaryInstruction.LeftOperand)))
					{
						// Constant values are range-checked against the left operand; the right
						// side is then matched against the same family.
						if (binaryInstruction.RightOperand.IsValue) // Right operand is a integer value
						{
							CheckInteger(binaryInstruction.RightOperand, binaryInstruction.LeftOperand);
							CheckHexaInteger(binaryInstruction.RightOperand);
						}
						
						if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
						{
							if (binaryInstruction.RightOperand.IsFunctionBlock)
							{
								// For a right-hand function block, the extension check runs before
								// the type-list test, so both may add results.
								CheckWordExtensionOnly(binaryInstruction.RightOperand, binaryInstruction);
							}
							// Word compares only with right-hand word types. For example, a word
							// left operand against a double-word variable adds
							// IncompatibleLeftRightOperands.
							if (!WordsOperand2.Contains(binaryInstruction.RightOperand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						} 
						else if (binaryInstruction.RightOperand.IsValue && !binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsHexadecimal)// Right operand has to be an integer
							ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
					}
					else if (DoubleWordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType) && // Left operand is a double word
						(!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithDoubleExtension(binaryInstruction.LeftOperand)))
					{
						// Double-word constants are checked against the wider double-word range
						// helpers.
						if (binaryInstruction.RightOperand.IsValue) // or right operand is a integer value
						{
							CheckDInteger(binaryInstruction.RightOperand, binaryInstruction.LeftOperand);
							CheckHexaDInteger(binaryInstruction.RightOperand);
						}
						// Double words also accept a string number that parses as a uint in the
						// current culture. For example, "42" passes, while "-1" fails the uint
						// parse and adds IncompatibleLeftRightOperands.
						if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
						{
							if (binaryInstruction.RightOperand.IsFunctionBlock)
							{
								CheckDoubleExtensionOnly(binaryInstruction.RightOperand, binaryInstruction);
							}
							if (!DoubleWordsOperand2.Contains(binaryInstruction.RightOperand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						}
						else if (binaryInstruction.RightOperand.IsValue &&
							!binaryInstruction.RightOperand.Value.IsInteger &&
							!binaryInstruction.RightOperand.Value.IsHexadecimal &&
							!(binaryInstruction.RightOperand.Value.IsStringNumber &&
								uint.TryParse(binaryInstruction.RightOperand.Value.StringNumber, NumberStyles.Integer, CultureInfo.CurrentCulture, out uint value))
								)// Right operand has to be an integer
							ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						else if (binaryInstruction.RightOperand.IsFunctionBlock)
						{
							ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						}
					}
					else if (FloatingPointWordsOperand1.Contains(binaryInstruction.LeftOperand.OperandType) && // Left operand is a floating point word
						(!binaryInstruction.LeftOperand.IsFunctionBlock || IfBlkWithFloatExtension(binaryInstruction.LeftOperand)))
					{
						// Float comparisons check constants with CheckFloat only, with no separate
						// integer or hexadecimal range check.
						if (binaryInstruction.RightOperand.IsValue) // or right operand is a floating point value 
							CheckFloat(binaryInstruction.RightOperand);
						if (binaryInstruction.RightOperand.IsVariable || binaryInstruction.RightOperand.IsFunctionBlock)
						{
							if (binaryInstruction.RightOperand.IsFunctionBlock)
							{
								CheckFloatExtensionOnly(binaryInstruction.RightOperand, binaryInstruction);
							}
							if (!FloatingPointWordsOperand2.Contains(binaryInstruction.RightOperand.OperandType))
								ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						}
						else if (binaryInstruction.RightOperand.IsValue && !binaryInstruction.RightOperand.Value.IsInteger && !binaryInstruction.RightOperand.Value.IsFloat) // Right operand has to be an integer or a floating point value
							ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
						else if (binaryInstruction.RightOperand.IsFunctionBlock)
						{
							ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols)); 
						}
					}
				}
		
				// Any invalid type on either side, including one added by base.Apply, also
				// produces an IncompatibleLeftRightOperands result. The Contains check keeps it
				// from being added twice when the compatibility step already reported one.
				if (ResultsHelper.Contains(LadderValidationStates.InvalidTypeLeftOperand) || ResultsHelper.Contains(LadderValidationStates.InvalidTypeRightOperand))
				{
					if (!ResultsHelper.Contains(LadderValidationStates.IncompatibleLeftRightOperands))
						ResultsHelper.AddResult(LadderValidationStates.IncompatibleLeftRightOperands, binaryInstruction.LeftOperand.ToString(UseSymbols), binaryInstruction.RightOperand.ToString(UseSymbols));
				}
				// Returns the same ResultsHelper collection that base.Apply and every check above
				// wrote to.
				return ResultsHelper.Results;
			}

		#endregion
	}
}
