/*
 * Rebuilds readable assignment and operation text from instruction lists in which one
 * multi-operand statement has been split into steps that store sub-results in temporary addresses,
 * and formats tokenized IL texts the same way. BuildExpression sorts its input by shape: a lone
 * line or a short MULTIOP-wrapped group is rendered directly, while a longer group becomes a map
 * from each temporary address to its pending right operands, which TreatExpression substitutes
 * back into the final line, adding parentheses from operator priority. BuildFormattedExpression
 * does the same over ILText tokens through FormatIlText, then rewrites READ_FB and WRITE_FB calls
 * into template function-block field names. Strings spread over consecutive %MW words are folded
 * back into one quoted literal with a start:count range. Temporary addresses met by
 * BuildExpression accumulate in TempAddresses for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunctionBlock;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser
{
	public class Builder : IBuilder
	{
		/// <summary>
		/// Wraps an operator format in brackets for a last line written as "[ ... ]"; string.Format
		/// parses only this outer string, so the placeholders inside the inserted operator format
		/// survive for the later formatting with operator, left and right text.
		/// </summary>
		private const string OperationExpressionIlFormat = "[ {0} ]";
		/// <summary>
		/// Same idea for a last line with a leading word before the bracket, as in "X [ ... ]": {0}
		/// gets the trimmed word and {1} the operator format.
		/// </summary>
		private const string ComparisonExpressionIlFormat = "{0} [ {1} ]";
		/// <summary>
		/// Template function-block name and field joined by a dot, as built by
		/// BuildIndexedFbExpression.
		/// </summary>
		private const string indexedFbFormat = "{0}.{1}";
		private readonly IInstructionValidatorManager _instructionValidatorManager;
		/// <summary>
		/// Chooses symbols instead of raw addresses whenever operands are turned back into text;
		/// temporary-address keys are built with the same setting so that lookups in
		/// TreatExpression match.
		/// </summary>
		private readonly bool _useSymbol;
		/// <summary>
		/// Every temporary address seen by a multi-operand build is appended here; nothing in this
		/// class clears it, so it grows across calls on one instance.
		/// </summary>
		private readonly List<string> _tempAddresses;

		/// <summary>
		/// Token key and text that FormatIlText inserts when an ILText sub-expression needs
		/// parentheses.
		/// </summary>
		private static KeyValuePair<string, string> _openBrace = new KeyValuePair<string, string>("s_OpenBrace2", "(");
		private static KeyValuePair<string, string> _closeBrace = new KeyValuePair<string, string>("s_CloseBrace2", ")");

		public Builder(IInstructionValidatorManager instructionValidatorManager, bool useSymbol)
		{
			this._instructionValidatorManager = instructionValidatorManager;
			_useSymbol = useSymbol;
			_tempAddresses = new List<string>();
		}

		/// <summary>
		/// Resolves the validator manager from ServiceLocator.Current, so the locator must be
		/// configured before this constructor runs.
		/// </summary>
		public Builder(bool useSymbol): this(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>(), useSymbol)
		{
		}

		/// <summary>
		/// The shape tests run in order: a four-item MULTIOP group whose second item is an "AND ...
		/// 1" line counts as basic, any other MULTIOP group of four or more items takes the
		/// multi-operand path, and everything else, such as two items or a group without MULTIOP at
		/// both ends, throws.
		/// </summary>
		public string BuildExpression(List<string> allInstructions, bool isForLadder, PlcObjects plcObjects = null)
		{
			if (IsBasicInstructionFormat(allInstructions))
			{
				return BuildFromBasicExpression(allInstructions, isForLadder, plcObjects);
			}
			if (IsMultiOperandInstructionFormat(allInstructions))
			{
				// The multi-operand path edits the caller's list in place, dropping the MULTIOP
				// markers and any leading "AND ... 1" line.
				return BuildFromMultiOperandExpression(allInstructions, isForLadder, plcObjects);
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Flag tests run in order, so a type carrying Basic or any control-flow flag takes the
		/// basic path even if MultiOperand is also set; among MultiOperand types only String ones
		/// with Operation or OperationEveryWhere use the string rebuild, the second adding an OPER
		/// prefix.
		/// </summary>
		public string BuildFormattedExpression(List<ILText> texts, InstructionType instructionType)
		{
			if (instructionType.HasFlag(InstructionType.Basic)
				|| instructionType.HasFlag(InstructionType.OtherInstruction)
				|| instructionType.HasFlag(InstructionType.If)
				|| instructionType.HasFlag(InstructionType.Then)
				|| instructionType.HasFlag(InstructionType.Else)
				|| instructionType.HasFlag(InstructionType.EndIf)
				|| instructionType.HasFlag(InstructionType.For)
				|| instructionType.HasFlag(InstructionType.EndFor)
				|| instructionType.HasFlag(InstructionType.InitUdfbInstances))
			{
				return BuildFormattedExpressionFromBasicInstruction(texts);
			}
			if (instructionType.HasFlag(InstructionType.MultiOperand))
			{
				if (instructionType.HasFlag(InstructionType.String))
				{
					if (instructionType.HasFlag(InstructionType.Operation))
					{
						return BuildFormattedExpressionFromStringInstruction(texts, false);
					}
					if (instructionType.HasFlag(InstructionType.OperationEveryWhere))
					{
						return BuildFormattedExpressionFromStringInstruction(texts, true);
					}
				}
				return BuildFormattedExpressionFromMultiOperandInstruction(texts);
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns the live list rather than a copy, so a caller holding it sees addresses added by
		/// later builds.
		/// </summary>
		public IEnumerable<string> TempAddresses
		{
			get { return this._tempAddresses; }
		}

		/// <summary>
		/// Splits the last line of a multi-operand group into the part TreatExpression must rebuild
		/// and a composite format that later receives operator, left and right text. For ladder the
		/// line is used whole with its own operator's format. Otherwise a line ending in "]" is cut
		/// at the first "[": nothing before it gives "[ fmt ]", a word before it gives "word [ fmt
		/// ]", and only the bracket content is returned; a line not ending in "]" comes back
		/// unchanged with an empty format.
		/// </summary>
		private void GetLastInstructionDatas(
			string lastInstruction,
			bool isForLadder,
			out string lastFormatedInstruction,
			out string finalFormat)
		{
			var format = string.Empty;
			if (isForLadder)
			{
				lastFormatedInstruction = lastInstruction;
				format = GetFormatFromInstruction(lastInstruction);
			}
			else
			{
				lastFormatedInstruction = lastInstruction.ApplyActionOnString(
					i =>
					{
						if (i.EndsWith("]"))
						{
							var lastClosingIndex = i.LastIndexOf(']');
							var firstPart = i.Substring(0, lastClosingIndex);
							var remainingPart = lastClosingIndex + 1 < i.Length ? i.Substring(lastClosingIndex + 1) : string.Empty;

							if (!String.IsNullOrEmpty(firstPart) && String.IsNullOrEmpty(remainingPart))
							{
								var lastOpeningIndex = firstPart.IndexOf('[');
								var leftOperand = firstPart.Substring(0, lastOpeningIndex);
								var rightOperand = lastOpeningIndex + 1 < firstPart.Length ? firstPart.Substring(lastOpeningIndex + 1) : string.Empty;

								// For "[%MW0 := %MW1]" the left part is empty and the right part
								// "%MW0 := %MW1" is returned, with the format becoming "[ " plus
								// the assignment operator's format plus " ]".
								if (firstPart.StartsWith("["))
								{
									if (string.IsNullOrEmpty(leftOperand) && !string.IsNullOrEmpty(rightOperand))
									{
										format = string.Format(OperationExpressionIlFormat, GetFormatFromInstruction(rightOperand));
										return rightOperand;
									}
								}
								else if (!string.IsNullOrEmpty(leftOperand) && !string.IsNullOrEmpty(rightOperand))
								{
									format = string.Format(ComparisonExpressionIlFormat, leftOperand.Trim(), GetFormatFromInstruction(rightOperand));
									return rightOperand;
								}
							}
						}

						return i;
					});
			}
			finalFormat = format;
		}

		/// <summary>
		/// Looks up the validator manager's entry for the instruction's unary operator first, else
		/// its binary operator, and returns that entry's format string; Single requires exactly one
		/// entry per operator, and an instruction with neither operator throws.
		/// </summary>
		private string GetFormatFromInstruction(string instruction)
		{
			var binary = new BinaryInstruction(instruction, false);
			if (binary.UnaryInstructionOperator != UnaryInstructionOperator.None)
			{
				var unaryOperator = _instructionValidatorManager.UnaryInstructions.Keys.Single(key => key.UnaryInstructionOperator == binary.UnaryInstructionOperator);
				return unaryOperator.StringFormat();
			}
			if (binary.BinaryInstructionOperator != BinaryInstructionOperator.None)
			{
				var binaryOperator = _instructionValidatorManager.BinaryInstructions.Keys.Single(key => key.BinaryInstructionOperator == binary.BinaryInstructionOperator);
				return binaryOperator.StringFormat();
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns every line but the last, which is the final result line handled separately;
		/// outside ladder one outer bracket pair is removed from each, so "[%MW100 := %MW1 + %MW2]"
		/// becomes "%MW100 := %MW1 + %MW2". An empty list gives an empty result.
		/// </summary>
		private static IList<string> GetDecomposedInstructions(List<string> allInstructions, bool isForLadder)
		{
			var instructions = new List<string>();
			if (allInstructions.Any())
			{
				if (isForLadder)
				{
					for (var i = 0; i < allInstructions.Count - 1; i++)
					{
						instructions.Add(allInstructions[i]);
					}
				}
				else
				{
					for (var i = 0; i < allInstructions.Count - 1; i++)
					{
						var instruction = allInstructions[i];
						if (instruction.StartsWith("[") && instruction.EndsWith("]"))
						{
							instruction = instruction.ReplaceFirstOccurrence("[", "");
							instruction = instruction.ReplaceLastOccurrence("]", "");
						}

						instructions.Add(instruction);
					}
				}
			}
			return instructions;
		}

		/// <summary>
		/// Maps each temporary address written by a step to the right operands assigned to it, in
		/// step order; steps whose left side is not a variable are skipped. A reused address keeps
		/// a list that TreatExpression consumes from its end, so a reference takes the most recent
		/// remaining assignment.
		/// </summary>
		private Dictionary<string, List<ComposedOperand>> BuildTempAddressContent(IList<string> instructions)
		{
			var result = new Dictionary<string, List<ComposedOperand>>();

			for (var i = 0; i < instructions.Count(); i++)
			{
				var binaryInstruction = new BinaryInstruction(_instructionValidatorManager, instructions[i], false);
				if (binaryInstruction.LeftOperand != null && binaryInstruction.LeftOperand.IsVariable)
				{
					var content = binaryInstruction.LeftOperand.ToString(_useSymbol);
					if (result.ContainsKey(content))
					{
						result[content].Add(binaryInstruction.RightOperand);
					}
					else
					{
						result.Add(content, new List<ComposedOperand> { binaryInstruction.RightOperand });
					}
				}
			}

			return result;
		}

		private string ExtractResultingAddress(string lastInstruction, bool useSymbol)
		{
			var lastBinaryInstruction = new BinaryInstruction(_instructionValidatorManager, lastInstruction, false);
			if (lastBinaryInstruction.LeftOperand != null)
			{
				return lastBinaryInstruction.LeftOperand.ToString(useSymbol);
			}
			return string.Empty;
		}

		/// <summary>
		/// Turns an operand back into text by substituting temporary addresses with the operands
		/// assigned to them, recursing into nested expressions. The map is consumed as it goes:
		/// each substitution pops the last right operand for that address and removes the key once
		/// its list is empty, so each assignment is used once. Parts are kept by their position in
		/// the operand and joined with single spaces in position order at the end.
		/// </summary>
		private string TreatExpression(ComposedOperand baseInstruction, Dictionary<string, List<ComposedOperand>> instructions, bool useSymbol, PlcObjects plcObjects)
		{
			var modifiedPartOfExpression = new Dictionary<int, string>();
			var expressionsToTreat = new Dictionary<int, ComposedOperand>();
			BinaryExpressionOperator parentExpressionOperator;
			if (baseInstruction.IsExpression)
			{
				if (baseInstruction.Expression.IsUnary
					&& baseInstruction.Expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteFb)
				{
					// A WRITE_FB expression is rendered as a whole assignment to an indexed
					// function-block field.
					return TreadWriteFbExpression(baseInstruction, instructions, useSymbol, plcObjects);
				}

				parentExpressionOperator = baseInstruction.Expression.BinaryExpressionOperator;
				// ToList is evaluated again on each pass; each element is one token of the
				// expression, placed at position i.
				for (int i = 0; i < baseInstruction.Expression.ToList(useSymbol).Count; i++)
				{
					var instruction = baseInstruction.Expression.ToList(useSymbol)[i];
					if (instructions.ContainsKey(instruction))
					{
						var expression = instructions[instruction].Last();
						instructions[instruction].RemoveAt(instructions[instruction].Count - 1);
						if (!instructions[instruction].Any())
						{
							instructions.Remove(instruction);
						}
						expressionsToTreat.Add(i, expression);
					}
					else
					{
						modifiedPartOfExpression.Add(i, instruction);
					}
				}
			}
			else
			{
				parentExpressionOperator = BinaryExpressionOperator.None;
				// A plain operand that is itself a temporary address is replaced, at position 0,
				// by its latest remaining assignment.
				if (instructions.ContainsKey(baseInstruction.ToString(useSymbol)))
				{
					var expression = instructions[baseInstruction.ToString(useSymbol)].Last();
					instructions[baseInstruction.ToString(useSymbol)].RemoveAt(instructions[baseInstruction.ToString(useSymbol)].Count - 1);
					if (!instructions[baseInstruction.ToString(useSymbol)].Any())
					{
						instructions.Remove(baseInstruction.ToString(useSymbol));
					}
					expressionsToTreat.Add(0, expression);
				}

				else if (baseInstruction.Variable.BaseVariable.Contains("READ_FB"))
				{
					// Text holding READ_FB is split at the first ":="; the left side is shown as
					// its symbol when symbols are on, and the right side is parsed again so its
					// READ_FB call becomes a template field name. Without ":=" nothing is added
					// and the result is empty.
					var index = baseInstruction.Variable.BaseVariable.IndexOf(":=");
					if (index >= 0)
					{
						string leftoperand = baseInstruction.Variable.BaseVariable.Substring(0, index).Trim();
						string rightoperand = baseInstruction.Variable.BaseVariable.Substring(index + ":=".Length).Trim();
						// The context's PLC objects stand in only for the symbol lookup; the
						// caller's value, possibly null, is what gets passed on, which makes
						// BuildIndexedFbExpression match by Address rather than CompiledAddress.
						PlcObjects po = plcObjects == null ? SoMachineBasicContext.Instance.PlcObjects : plcObjects;
						return string.Format("{0} {1} {2}",(useSymbol) ? po.GetSymbol(leftoperand) : leftoperand,":=",TryBuildExpressionFromReadWriteFb(new ComposedOperand(_instructionValidatorManager, rightoperand), useSymbol, plcObjects) );
					}
				}

				else
				{
					modifiedPartOfExpression.Add(0, baseInstruction.ToString(useSymbol));
				}
			}

			// Pending substitutions are walked from the highest position down; because nested
			// calls draw on the same map, later positions take the latest remaining assignments of
			// a shared temporary.
			foreach (var expressionToTreat in expressionsToTreat.Reverse())
			{
				var i = expressionToTreat.Key;
				var expression = expressionToTreat.Value;
				if (expression.IsExpression)
				{
					// A unary sub-expression is tried as READ_FB or WRITE_FB first; an empty
					// result means another unary operator and falls through to the general
					// handling.
					if (expression.Expression.IsUnary)
					{
						// We are in a ReadFB format
						var partOfExpression = TryBuildExpressionFromReadWriteFb(expression, useSymbol, plcObjects);
						if (!String.IsNullOrEmpty(partOfExpression))
						{
							modifiedPartOfExpression.Add(i, partOfExpression);
							continue;
						}
					}
					// Parentheses are added only when AddBrackets finds the child's priority-group
					// number at least the parent's.
					if (AddBrackets(parentExpressionOperator, expression.Expression.BinaryExpressionOperator))
					{
						modifiedPartOfExpression.Add(i, "(" + TreatExpression(expression, instructions, useSymbol, plcObjects) + ")");
					}
					else
					{
						modifiedPartOfExpression.Add(i, TreatExpression(expression, instructions, useSymbol, plcObjects));
					}
				}
				else if (expression.IsVariable || expression.Variable != null)
				{
					// With symbols on, a pre-resolved symbol is preferred; an empty symbol, or
					// symbols off, falls back to the variable text.
					var alreadyReplacedPartOfExpression = useSymbol ? expression.Symbol : string.Empty;
					if (string.IsNullOrEmpty(alreadyReplacedPartOfExpression))
					{
						// For literal value no symbol
						alreadyReplacedPartOfExpression = expression.Variable.ToString();
					}

					modifiedPartOfExpression.Add(i, alreadyReplacedPartOfExpression);
				}
			}

			if (modifiedPartOfExpression.Count > 0)
			{
				// Example: parts {0: "%MW1", 1: "+", 2: "(%MW2 - %MW3)"} join to "%MW1 + (%MW2 -
				// %MW3)"; the leading space from the first part is trimmed.
				return modifiedPartOfExpression.OrderBy(s => s.Key).Aggregate(string.Empty, (current, keyValuePair) => current + string.Format(" {0}", keyValuePair.Value)).Trim();
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds "Template.Field := value": operands 0 and 1 of the WRITE_FB expression locate the
		/// field, and operand 2 is the value, expanded against the same temporary map.
		/// </summary>
		private string TreadWriteFbExpression(ComposedOperand baseInstruction, Dictionary<string, List<ComposedOperand>> instructions, bool useSymbol, PlcObjects plcObjects)
		{
			var firstPart = TryBuildExpressionFromReadWriteFb(baseInstruction, useSymbol, plcObjects);

			var secondPart = TreatExpression(baseInstruction.Expression.SingleOperand[2], instructions, useSymbol, plcObjects);

			return firstPart + " := " + secondPart;
		}

		/// <summary>
		/// Only READ_FB and WRITE_FB expressions are converted, using operand 0 as the field
		/// address and operand 1 as the instance offset; others give an empty string, which callers
		/// treat as not handled.
		/// </summary>
		private string TryBuildExpressionFromReadWriteFb(ComposedOperand operand, bool useSymbol, PlcObjects plcObjects = null)
		{
			if (operand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.ReadFb
				|| operand.Expression.UnaryExpressionOperator == UnaryExpressionOperator.WriteFb)
			{
				var address = operand.Expression.SingleOperand[0].ToString(useSymbol);
				var addressOffset = operand.Expression.SingleOperand[1].ToString(useSymbol);
				return BuildIndexedFbExpression(address, addressOffset, plcObjects);
			}
			return string.Empty;
		}

		/// <summary>
		/// Finds the template function block whose indexed instance matches the offset and pairs
		/// its template address with the last dot-separated segment of the first address, so
		/// "A.B.C" with template "T" gives "T.C". Without caller-supplied PLC objects the context's
		/// objects are searched by Address; with them, by CompiledAddress.
		/// </summary>
		private string BuildIndexedFbExpression(string firstAddress, string addressOffset,PlcObjects plcObjects = null )
		{
			bool plcObjectsInput = true;
			if (plcObjects == null)
			{
				plcObjects = SoMachineBasicContext.Instance.PlcObjects;
				plcObjectsInput = false;
			}
			var variables = plcObjects.AllPlcObjects().OfType<TemplateFunctionBlock>();
			var variable = !plcObjectsInput ? variables.FirstOrDefault(x => x.IndexedUserFunctionObject.Address == addressOffset)
								: variables.FirstOrDefault(x => x.IndexedUserFunctionObject.CompiledAddress == addressOffset);
			var baseTemplateName = variable.TemplateAddress;
			var offsetField = firstAddress.Split('.').Last();
			return string.Format(indexedFbFormat, baseTemplateName, offsetField);
		}

		/// <summary>
		/// Accepts either the address or the compiled address of the indexed instance and returns
		/// the template address alone; the context's PLC objects are used when none are given.
		/// </summary>
		public string BuildTemplateFunctionBlockAdress(string addressOffset, PlcObjects plcObjects = null)
		{
			if (plcObjects == null)
			{
				plcObjects = SoMachineBasicContext.Instance.PlcObjects;
			}
			var variables = plcObjects.AllPlcObjects().OfType<TemplateFunctionBlock>();
			var variable = variables.FirstOrDefault(x => x.IndexedUserFunctionObject.Address == addressOffset
							|| x.IndexedUserFunctionObject.CompiledAddress == addressOffset);
			var baseTemplateName = variable.TemplateAddress;
			return baseTemplateName;
		}

		/// <summary>
		/// Finds the priority-group number of each operator in
		/// MultiOperandHelper.PriorityDictionary, a later group overwriting an earlier match, and
		/// asks for brackets only when both are found and the child's number is at least the
		/// parent's. Example: parent in group 1 with child in group 2 or 1 gives brackets, child in
		/// group 0 does not; an operator in no group yields -1 and no brackets. Equal groups
		/// bracket too, so a same-level child keeps its grouping.
		/// </summary>
		private static bool AddBrackets(BinaryExpressionOperator parentOperator, BinaryExpressionOperator childOperator)
		{
			var parentOperatorOrder = -1;
			var childOperatorOrder = -1;

			foreach (var operatorParty in MultiOperandHelper.PriorityDictionary)
			{
				if (operatorParty.Value.Contains(parentOperator))
				{
					parentOperatorOrder = operatorParty.Key;
				}
				if (operatorParty.Value.Contains(childOperator))
				{
					childOperatorOrder = operatorParty.Key;
				}
			}

			return parentOperatorOrder != -1 && childOperatorOrder != -1 && childOperatorOrder >= parentOperatorOrder;
		}

		/// <summary>
		/// ILText counterpart of TreatExpression: tokens naming a temporary address are replaced by
		/// the token list assigned to it, recursively, consuming the shared dictionary from the end
		/// of each list; other tokens are copied.
		/// </summary>
		private static ILText FormatIlText(ILText ilText, Dictionary<string, List<ILText>> dictionary)
		{
			var result = new ILText();
			var expressionsToTreat = new Dictionary<int, ILText>();
			for (var i = 0; i < ilText.Text.Count; i++)
			{
				var current = ilText.Text[i];
				if (dictionary.ContainsKey(current.Value))
				{
					var expression = dictionary[current.Value].Last();
					dictionary[current.Value].RemoveAt(dictionary[current.Value].Count - 1);
					if (!dictionary[current.Value].Any())
					{
						dictionary.Remove(current.Value);
					}
					// The key is the insertion index in result rather than in the source, because
					// result lacks the tokens already taken out: for tokens A + T1 * T2 with T1
					// and T2 temporary, T1 is keyed 2 and T2 is keyed 4 - 1 = 3.
					expressionsToTreat.Add(i - expressionsToTreat.Count, expression);
				}
				else
				{
					result.AddText(current.Key, current.Value);
				}
			}

			var parentExpressionOperator = BinaryExpressionOperator.None;
			var childExpressionOperator = BinaryExpressionOperator.None;
			// The parent operator is the first s_Operator2 token's text mapped back through
			// InstructionConstants.BinaryExpressions; text found there in no entry leaves None.
			if (result.Text.Any(t => t.Key == "s_Operator2"))
			{
				var op = result.Text.First(t => t.Key == "s_Operator2").Value;
				if (InstructionConstants.BinaryExpressions.Any(k => k.Value == op))
				{
					parentExpressionOperator = InstructionConstants.BinaryExpressions.First(k => k.Value == op).Key;
				}
			}

			// Insertions go from the highest key down so that inserting at one index never shifts
			// a key still waiting. At one index the closing brace goes in first, then the
			// sub-expression's tokens in reverse, then the opening brace, each pushing the earlier
			// ones right, which yields "( tokens )" in normal order.
			foreach (var expressionToTreat in expressionsToTreat.Reverse())
			{
				childExpressionOperator = BinaryExpressionOperator.None;
				if (expressionToTreat.Value.Text.Any(t => t.Key == "s_Operator2"))
				{
					var op = expressionToTreat.Value.Text.First(t => t.Key == "s_Operator2").Value;
					if (InstructionConstants.BinaryExpressions.Any(k => k.Value == op))
					{
						childExpressionOperator = InstructionConstants.BinaryExpressions.First(k => k.Value == op).Key;
					}
				}

				var addBrackets = AddBrackets(parentExpressionOperator, childExpressionOperator);
				if (addBrackets)
				{
					result.InsertText(expressionToTreat.Key, _closeBrace.Key, _closeBrace.Value);
				}
				// The nested text is formatted before its tokens are inserted, so its own
				// temporaries are drawn from the same dictionary.
				var ilTextContainers = FormatIlText(expressionToTreat.Value, dictionary).Text;
				ilTextContainers.Reverse();
				foreach (var ilTextContainer in ilTextContainers)
				{
					result.InsertText(expressionToTreat.Key, ilTextContainer.Key, ilTextContainer.Value);
				}
				if (addBrackets)
				{
					result.InsertText(expressionToTreat.Key, _openBrace.Key, _openBrace.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// Basic shapes are a single line; MULTIOP, one line, MULTIOP; or MULTIOP, an "AND ... 1"
		/// line, one line, MULTIOP.
		/// </summary>
		private static bool IsBasicInstructionFormat(ICollection<string> allInstructions)
		{
			return allInstructions.Count == 1
				|| (allInstructions.First() == "MULTIOP" && allInstructions.Last() == "MULTIOP" && (
					allInstructions.Count == 3
					|| (allInstructions.Count == 4 && allInstructions.ElementAt(1).StartsWith("AND") && allInstructions.ElementAt(1).EndsWith(" 1"))
					));
		}

		/// <summary>
		/// BuildExpression tests the basic shape first, so the four-item "AND ... 1" case never
		/// reaches this test.
		/// </summary>
		private static bool IsMultiOperandInstructionFormat(ICollection<string> allInstructions)
		{
			return allInstructions.Count > 3 && allInstructions.First() == "MULTIOP" && allInstructions.Last() == "MULTIOP";
		}

		/// <summary>
		/// Renders a basic shape from its one meaningful line: the only item, or the one just
		/// before the closing MULTIOP. The four-item shape is prefixed with "OPER " outside ladder,
		/// and an outer bracket pair is lifted off before rendering and put back around the result.
		/// </summary>
		private string BuildFromBasicExpression(IEnumerable<string> allInstructions, bool isForLadder, PlcObjects plcObjects)
		{
			var formatedExpression = new StringBuilder();

			var count = allInstructions.Count();
			if (!isForLadder && count == 4)
			{
				formatedExpression.Append("OPER ");
			}

			var lastInstruction = allInstructions.ElementAt(count == 1 ? 0 : count - 2);
			var hasMaterialBrackets = lastInstruction.StartsWith("[") && lastInstruction.EndsWith("]");
			if (hasMaterialBrackets)
			{
				formatedExpression.Append("[");
				lastInstruction = lastInstruction.ReplaceFirstOccurrence("[", "");
				lastInstruction = lastInstruction.ReplaceLastOccurrence("]", "");
			}
			// Adding material brackets to a comparison like (v1 <= v2) gives "v1 <= [v2]" which results in a bug
			if (count != 1)
			{
				// For MULTIOP shapes the line is rebuilt through TreatExpression with an empty
				// map, which only re-renders the operands and adds priority parentheses, before
				// being parsed again as an instruction.
				lastInstruction = TreatExpression(new ComposedOperand(_instructionValidatorManager, lastInstruction), new Dictionary<string, List<ComposedOperand>>(), _useSymbol, plcObjects);
			}
			formatedExpression.Append(new BinaryInstruction(_instructionValidatorManager, lastInstruction, false).ToString(_useSymbol));

			if (hasMaterialBrackets)
			{
				formatedExpression.Append("]");
			}
			return formatedExpression.ToString();
		}

		/// <summary>
		/// Rebuilds one statement from a MULTIOP group whose steps assign sub-results to temporary
		/// addresses and whose last line uses them. The steps become the temporary map, the last
		/// line is split by GetLastInstructionDatas, and its operands are expanded through
		/// TreatExpression; the results are poured into the last line's format with the operator
		/// text. A group with no steps, or whose last line has no operator, throws.
		/// </summary>
		private string BuildFromMultiOperandExpression(List<string> allInstructions, bool isForLadder, PlcObjects plcObjects)
		{
			allInstructions.RemoveAt(0);
			allInstructions.RemoveAt(allInstructions.Count - 1);

			var decomposedInstructions = GetDecomposedInstructions(allInstructions, isForLadder);

			string lastInstruction, instructionFormat;
			GetLastInstructionDatas(allInstructions.LastOrDefault(), isForLadder, out lastInstruction, out instructionFormat);

			if (decomposedInstructions.Count > 0)
			{
				var hasLeftFourColumn = false;
				// A leading "AND ... 1" step is not an assignment; it is removed from both lists
				// and only marks that "OPER " prefixes the result outside ladder.
				if (decomposedInstructions.First().StartsWith("AND") && decomposedInstructions.First().EndsWith(" 1"))
				{
					hasLeftFourColumn = true;
					allInstructions.RemoveAt(0);
					decomposedInstructions.RemoveAt(0);
				}
				var content = BuildTempAddressContent(decomposedInstructions);
				var extractResultingAddress = new BinaryInstruction(_instructionValidatorManager, lastInstruction, false);

				if (extractResultingAddress.BinaryInstructionOperator != BinaryInstructionOperator.None)
				{
					if (extractResultingAddress.BinaryInstructionOperator == BinaryInstructionOperator.Sets)
					{
						// SelectMany flattens the map in its enumeration order; the last line's
						// own right operand is appended after these.
						var lastRightInstructions = new List<ComposedOperand>(content.SelectMany(d => d.Value));

						if (decomposedInstructions.Count > 0
							&& extractResultingAddress.RightOperand.OperandType == SimpleOperandType.TwoChars)
						{
							if (lastRightInstructions.All(d => d.OperandType == SimpleOperandType.TwoChars))
							{
								var rightInstructions = TreatResultingStrings(new List<ComposedOperand>(lastRightInstructions) { extractResultingAddress.RightOperand });
								var leftInstructions = TreatResultingMemoryRangeStrings(extractResultingAddress.LeftOperand, new BinaryInstruction(_instructionValidatorManager, decomposedInstructions.First(), false).LeftOperand);
								var assignment = string.Format(CultureInfo.CurrentCulture, instructionFormat, ":=", leftInstructions, rightInstructions);
								if (hasLeftFourColumn && !isForLadder)
								{
									return string.Format("{0} {1}", "OPER", assignment);
								}
								return assignment;
							}
						}
						// All temporaries of the map are recorded before expansion, including any
						// that the expansion never references.
						_tempAddresses.AddRange(content.Select(d => d.Key));
						// Right is expanded before left, and both draw on the same map, so this
						// order decides which side takes a shared temporary's latest assignment.
						var strRightInstructions = TreatExpression(extractResultingAddress.RightOperand, content, _useSymbol,plcObjects);
						var strLeftInstructions = TreatExpression(extractResultingAddress.LeftOperand, content, _useSymbol, plcObjects);
						var strInstructionFormat = string.Format(CultureInfo.CurrentCulture, instructionFormat, ":=", strLeftInstructions, strRightInstructions);
						if (hasLeftFourColumn && !isForLadder)
						{
							return string.Format("{0} {1}", "OPER", strInstructionFormat);
						}
						return strInstructionFormat;
					}
					else
					{
						_tempAddresses.AddRange(content.Select(d => d.Key));
						var strBinOperatorRightInstructions = TreatExpression(extractResultingAddress.RightOperand, content, _useSymbol, plcObjects);
						// The operator's display name is the Name of the first validator entry
						// with the same binary operator.
						var binOperator = _instructionValidatorManager.BinaryInstructions.First(u => u.Key.BinaryInstructionOperator == extractResultingAddress.BinaryInstructionOperator).Key.Name;
						var strBinOperatorLeftInstructions = TreatExpression(extractResultingAddress.LeftOperand, content, _useSymbol, plcObjects);
						var strBinOperatorInstructionFormat = string.Format(CultureInfo.CurrentCulture, instructionFormat, binOperator, strBinOperatorLeftInstructions, strBinOperatorRightInstructions);
						if (hasLeftFourColumn && !isForLadder)
						{
							return string.Format("{0} {1}", "OPER", strBinOperatorInstructionFormat);
						}
						return strBinOperatorInstructionFormat;
					}
				}
				else if (extractResultingAddress.UnaryInstructionOperator != UnaryInstructionOperator.None)
				{
					_tempAddresses.AddRange(content.Select(d => d.Key));
					// A unary last line keeps only its expanded operand, bracketed outside ladder.
					var strUnaryRightInstructions = string.Format(isForLadder ? "{0}" : "[{0}]", TreatExpression(extractResultingAddress.SingleOperand, content, _useSymbol, plcObjects));
					if (hasLeftFourColumn && !isForLadder)
					{
						return string.Format("{0} {1}", "OPER", strUnaryRightInstructions);
					}
					return strUnaryRightInstructions;
				}
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Gives "first:count" for a run of %MW words, rendering the first address by the symbol
		/// setting but counting from the raw numbers: %MW20 to %MW24 gives "%MW20:5". Both operands
		/// must be %MW addresses, or int.Parse throws.
		/// </summary>
		private string TreatResultingMemoryRangeStrings(ComposedOperand lastLeftOperand, ComposedOperand firstLeftOperand)
		{
			var startAddress = int.Parse(firstLeftOperand.ToString(false).Replace("%MW", String.Empty));
			var endAddress = int.Parse(lastLeftOperand.ToString(false).Replace("%MW", String.Empty));
			var memoryRange = endAddress - startAddress + 1;
			return string.Format("{0}:{1}", firstLeftOperand.ToString(_useSymbol), memoryRange);
		}

		/// <summary>
		/// Same inclusive count from address strings: "%MW7" and "%MW9" give 3.
		/// </summary>
		private int TreatResultingMemoryRangeStrings(string lastLeftInstruction, string firstLeftInstruction)
		{
			var startAddress = int.Parse(firstLeftInstruction.Replace("%MW", string.Empty));
			var endAddress = int.Parse(lastLeftInstruction.Replace("%MW", string.Empty));
			var memoryRange = endAddress - startAddress + 1;
			return memoryRange;
		}

		/// <summary>
		/// Joins the characters taken from each operand's text and wraps them in double quotes.
		/// </summary>
		private string TreatResultingStrings(IEnumerable<ComposedOperand> rightComposedInstructions)
		{
			var resultString = new StringBuilder();
			foreach (var rightInstruction in rightComposedInstructions.Select(i => i.ToString(_useSymbol)))
			{
				resultString.Append(ExtractTwoChar(rightInstruction));
			}

			return string.Format("\"{0}\"", resultString);
		}

		private string TreatResultingStrings(IEnumerable<string> rightInstructions)
		{
			var resultString = new StringBuilder();
			foreach (var rightInstruction in rightInstructions)
			{
				resultString.Append(ExtractTwoChar(rightInstruction));
			}

			return string.Format("\"{0}\"", resultString);
		}

		/// <summary>
		/// Takes characters 1 and 2 of the text in swapped order, so text whose characters 1 and 2
		/// are 'a' and 'b' yields "ba"; if character 1 is the validator's string end character only
		/// character 2 is kept, and if both are, nothing is. The text needs at least three
		/// characters.
		/// </summary>
		private string ExtractTwoChar(string text)
		{
			var characters = text.ToCharArray();
			if (characters[1] == _instructionValidatorManager.StringEndChar)
			{
				if (characters[2] == _instructionValidatorManager.StringEndChar)
				{
					return string.Empty;
				}
				return new string(new[] { characters[2] });
			}
			return new string(new[] { characters[2], characters[1] });
		}

		/// <summary>
		/// Builds the temporary dictionary from every text but the last: each text containing ":="
		/// must be wrapped in opening and closing brace tokens (keys checked by prefix) and begin
		/// with s_Operand1 then s_Operator1, and the remaining tokens are stored under the
		/// operand's text; texts without ":=" are ignored. The last text is then expanded by
		/// FormatIlText, its READ_FB and WRITE_FB calls rewritten, and formatted.
		/// </summary>
		private string BuildFormattedExpressionFromMultiOperandInstruction(List<ILText> texts)
		{
			var dictionary = new Dictionary<string, List<ILText>>();
			for (var i = 0; i < texts.Count - 1; i++)
			{
				// Symbol conversion happens before the keys are read, so keys match the operand
				// text found in the last text after its own conversion.
				var text = InstructionValidator.SymbolConversion(texts[i], this._useSymbol);
				if (text.Text.Any(kvp => kvp.Value.Equals(":=")))
				{
					// Assert
					var firstParam = text.Text.First();
					var lastParam = text.Text.Last();
					if (!firstParam.Key.StartsWith("s_OpenBrace")
						|| !lastParam.Key.StartsWith("n_CloseBrace"))
					{
						throw new InvalidOperationException();
					}

					// Remove the parenthesis
					text.Text.RemoveAt(0);
					text.Text.RemoveAt(text.Text.Count - 1);

					var firstToken = text.Text.First();
					if (firstToken.Key != "s_Operand1")
					{
						throw new InvalidOperationException();
					}
					var variable = text.Text.First();
					var key = variable.Value;
					text.Text.RemoveAt(0);

					if (text.Text.First().Key != "s_Operator1")
					{
						throw new InvalidOperationException();
					}
					text.Text.RemoveAt(0);

					// Repeated assignments to one address are kept in order; FormatIlText takes
					// them from the end.
					if (dictionary.ContainsKey(key))
					{
						dictionary[key].Add(text);
					}
					else
					{
						dictionary.Add(key, new List<ILText> { text });
					}
				}
			}
			{
				var result = InstructionValidator.SymbolConversion(texts.Last(), this._useSymbol);
				var stringValue = FormatIlText(result, dictionary);
				stringValue = FormatIndexedFunctionBlockExtentionInstruction(stringValue);
				return InstructionValidator.FormatInstruction(stringValue);
			}
		}

		/// <summary>
		/// Replaces each WRITE_FB call with "Template.Field := value" tokens and each READ_FB call
		/// with a single operand token naming the template field; the value of a WRITE_FB is
		/// processed again so nested calls are rewritten too. Other tokens are copied.
		/// </summary>
		private ILText FormatIndexedFunctionBlockExtentionInstruction(ILText text)
		{
			var result = new ILText();
			for (var i = 0; i < text.Text.Count; i++)
			{
				var keyValuePair = text.Text[i];
				if (keyValuePair.Value == "WRITE_FB")
				{
					var Param = WriteFBTraitement(text.Text.GetRange(i + 1, text.Text.Count - (i + 1)));
					// Passing no PLC objects makes BuildIndexedFbExpression use the context's
					// objects and match by Address.
					result.Text.Add(new KeyValuePair<string,string>("s_Operand1", BuildIndexedFbExpression(Param.firstParam.Value, Param.secondParam.Value)));
					result.Text.Add(new KeyValuePair<string, string>("s_Operator1", ":="));
					var param = new ILText();
					param.Text.AddRange(Param.thirdParam);
					result.Text.AddRange(this.FormatIndexedFunctionBlockExtentionInstruction(param).Text);
					// TokenCount brings i onto the call's closing brace, and the loop increment
					// steps past it.
					i += Param.TokenCount;
				}
				else if (keyValuePair.Value == "READ_FB")
				{
					var Param = this.ReadFBTraitement(text.Text.GetRange(i + 1, text.Text.Count - (i + 1)));
					result.Text.Add(new KeyValuePair<string, string>("s_Operand1", BuildIndexedFbExpression(Param.firstParam.Value, Param.secondParam.Value)));
					i += Param.TokenCount;
				}
				else
				{
					result.Text.Add(keyValuePair);
				}
			}
			return result;
		}

		/// <summary>
		/// Holds the two address operands and the value tokens of a WRITE_FB call.
		/// </summary>
		public class WriteFBParameters
		{
			public KeyValuePair<string, string> firstParam;
			public KeyValuePair<string, string> secondParam;
			public List<KeyValuePair<string, string>> thirdParam ;
			/// <summary>
			/// Counts the tokens after the keyword: "(", address, ",", offset, "," make five, then
			/// the value tokens and ")", so a one-token value gives 7.
			/// </summary>
			public int TokenCount
			{
				get
				{
					return 5 + this.thirdParam.Count+1;
				}
			}
			public WriteFBParameters()
			{
				thirdParam = new List<KeyValuePair<string, string>>();
			}

		}

		public class ReadFBParameters
		{
			public KeyValuePair<string, string> firstParam;
			public KeyValuePair<string, string> secondParam;

			/// <summary>
			/// "( address , offset )" is always five tokens.
			/// </summary>
			public int TokenCount
			{
				get
				{
					return 5;
				}
			}
			public ReadFBParameters()
			{
			}

		}

		/// <summary>
		/// Checks the shape "( operand , operand , value... )" and collects the value tokens,
		/// tracking brace depth so nested parentheses stay in the value; the brace that returns
		/// depth to zero ends the scan and is not stored. Example: "( a , b , ( x ) )" stores "( x
		/// )". A wrong token in the first five positions throws.
		/// </summary>
		private WriteFBParameters WriteFBTraitement(IList<KeyValuePair<string,string>> param)
		{
			WriteFBParameters writeFBParameters = new WriteFBParameters();
			int openBrace = 0;
			for (int i = 0; i < param.Count; i++)
			{
				if (i == 0)
				{
					if(param[i].Key != "s_OpenBrace2")
					{
						throw new InvalidOperationException();
					}
					else
					{
						openBrace = openBrace + 1;
					}
				}
				else if (i == 1)
				{
					if (!param[i].Key.StartsWith("s_Operand"))
					{
						throw new InvalidOperationException();
					}
					else
					{
						writeFBParameters.firstParam = param[i];
					}
				}
				else if (i == 2 || i == 4)
				{
					if (!param[i].Key.StartsWith("s_Comma"))
					{
						throw new InvalidOperationException();
					}
				}
				else if (i == 3)
				{
					if (!param[i].Key.StartsWith("s_Operand"))
					{
						throw new InvalidOperationException();
					}
					else
					{
						writeFBParameters.secondParam = param[i];
					}
				}
				else
				{
					if (param[i].Key == "s_CloseBrace2")
					{
						openBrace = openBrace - 1;
						if(openBrace == 0)
						{
							break;
						}
					}
					if (param[i].Key == "s_OpenBrace2")
					{
						openBrace = openBrace + 1;
					}
					writeFBParameters.thirdParam.Add(param[i]);
				}
			}
			return writeFBParameters;
		}

		/// <summary>
		/// Checks "( operand , operand )"; any other token where the closing brace should be
		/// throws.
		/// </summary>
		private ReadFBParameters ReadFBTraitement(IList<KeyValuePair<string, string>> param)
		{
			ReadFBParameters readFBParameters = new ReadFBParameters();
			for (int i = 0; i < param.Count; i++)
			{
				if (i == 0)
				{
					if (param[i].Key != "s_OpenBrace2")
					{
						throw new InvalidOperationException();
					}
				}
				else if (i == 1)
				{
					if (!param[i].Key.StartsWith("s_Operand"))
					{
						throw new InvalidOperationException();
					}
					else
					{
						readFBParameters.firstParam = param[i];
					}
				}
				else if (i == 2 )
				{
					if (!param[i].Key.StartsWith("s_Comma"))
					{
						throw new InvalidOperationException();
					}
				}
				else if (i == 3)
				{
					if (!param[i].Key.StartsWith("s_Operand"))
					{
						throw new InvalidOperationException();
					}
					else
					{
						readFBParameters.secondParam = param[i];
					}
				}
				else
				{
					if (param[i].Key == "s_CloseBrace2")
					{
						break;
					}
					throw new InvalidOperationException();
				}
			}
			return readFBParameters;
		}

		/// <summary>
		/// Only the last text is used; it is converted to symbols when enabled and formatted.
		/// </summary>
		private string BuildFormattedExpressionFromBasicInstruction(List<ILText> texts)
		{
			var text = InstructionValidator.SymbolConversion(texts.Last(), this._useSymbol);
			return InstructionValidator.FormatInstruction(text);
		}

		/// <summary>
		/// Rebuilds a string assignment from texts that each carry one word pair: the first text
		/// supplies the output shape, and its tokens at index 1 and 3 are replaced by the
		/// "first:count" range and the quoted string. Each text's s_Operand1 must be distinct,
		/// since Dictionary.Add throws on a repeat.
		/// </summary>
		private string BuildFormattedExpressionFromStringInstruction(List<ILText> texts, bool operandEverywhere)
		{
			var lastInformation = InstructionValidator.SymbolConversion(texts.First(), this._useSymbol);
			var variables = new Dictionary<string, string>();
			foreach (var ilText in texts)
			{
				// Raw operand texts are read here, before any symbol conversion, so the %MW
				// numbers can still be parsed for the range.
				variables.Add(ilText.GetText("s_Operand1"), ilText.GetText("s_Operand2"));
			}
			// Only the start and the end of the memory addresses are given
			// For example: "s_Operand1" : "%MW450", "s_Operand2" : "%MW1200" instead of : "s_Operand1" : "%MW450", "s_Operand2" : "%MW451", ...
			// This is to simplify the parser logic
			// Here we need to reconstruct the addresses
			lastInformation.SetText(1, string.Format("{0}:{1}", lastInformation.GetText("s_Operand1"), TreatResultingMemoryRangeStrings(variables.Last().Key, variables.First().Key)));
			lastInformation.SetText(3, TreatResultingStrings(variables.Select(d => d.Value)));
			if (operandEverywhere)
			{
				// The OperationEveryWhere form starts with an OPER token.
				lastInformation.InsertText(0, "v_Operator1", "OPER");
			}
			return InstructionValidator.FormatInstruction(lastInformation);
		}
	}
}
