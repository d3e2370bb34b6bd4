/*
 * Parses the expression of one instruction line that may hold several operands, a comparison or an
 * operation, into an InstructionsParseResult. The result carries three parallel lists: raw,
 * display and compiled instruction text. ParseMultiOperand first handles blank input, failed
 * extraction or POU assignment, and instructions flagged as other. It then reuses a kept
 * decomposition or temporary-address node when the expression equals _lastExpression and no
 * instruction line view model is set. Next a fast path checks the expression as one simple
 * comparison or operation through IValidationService; only when that falls through is the text
 * tokenized into a node tree, handed to TreatTemporaryNode and kept under
 * ParserFlag.KeepDecomposition. State carried between calls lives in Type, _parserFlag,
 * _lastExpression, _previousResults and the held temporary address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
using Microsoft.Practices.ServiceLocation;
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser, IInternalParser
    {
        #region Private methods
        /// <summary>
        /// Returns the parse result for the current expression and leaves Type, _parserFlag and
        /// _previousResults set up for the next call on the same instance. useSymbol goes to
        /// GetExpression, to each BinaryInstruction and to the display builders; the compiled lines
        /// built inside the MULTIOP branches pass false instead.
        /// </summary>
        private InstructionsParseResult ParseMultiOperand(bool useSymbol)
        {
            // Type is a flag set built up with |= throughout the method, so it must start empty on
            // every call or flags from the previous expression would leak into this one.
            Type = 0;
            var result = new InstructionsParseResult();
            var input = GetExpression(useSymbol, true);
            // A blank line is not an error in itself: it is returned as a basic instruction, and
            // _parserFlag is set to BuildAll.
            if (string.IsNullOrWhiteSpace(input))
            {
                Type |= InstructionType.Basic;
                _parserFlag = ParserFlag.BuildAll;
                RemovePreviousUdfCall();
                // An empty expression counts as a failure only when a ladder operator or
                // comparator view model is attached; a bare empty line succeeds.
                if (_ladderOperatorViewModel != null || _ladderComparatorViewModel != null)
                {
                    result.Success = false;
                }
                else
                {
                    result.Success = true;
                }            

                // The blank input goes into all three lists, so callers find one entry per list on
                // this path too.
                result.RawInstructions.Add(input);
                result.Instructions.Add(input);
                result.CompiledInstructions.Add(input);
                result.Type = Type;
                return result;
            }
            // ExtractExpression fills _resultingInstruction, the text every later step works on.
            // If it fails, the raw input is echoed into the three lists with the Error flag and no
            // error entries.
            if (!ExtractExpression(input, out _resultingInstruction))
            {
                Type |= InstructionType.Error;
                _parserFlag = ParserFlag.BuildAll;
                RemovePreviousUdfCall();
                result.Success = false;
                result.RawInstructions.Add(input);
                result.Instructions.Add(input);
                result.CompiledInstructions.Add(input);
                result.Type = Type;
                return result;
            }

            // A failure to attach the entity to a POU is reported the same way as an extraction
            // failure, again with BuildAll.
            if (!AssignEntityToPou())
            {
                Type |= InstructionType.Error;
                _parserFlag = ParserFlag.BuildAll;
                RemovePreviousUdfCall();
                result.Success = false;
                result.RawInstructions.Add(input);
                result.Instructions.Add(input);
                result.CompiledInstructions.Add(input);
                result.Type = Type;
                return result;
            }
            // A new or changed expression sets _parserFlag to BuildAll. When the expression is
            // unchanged, the flag keeps whatever the previous call left, such as
            // KeepDecomposition.
            if (String.IsNullOrEmpty(_lastExpression) || !_lastExpression.Equals(_resultingInstruction))
            {
                _parserFlag = ParserFlag.BuildAll;
            }
            // The previous UDF call is removed on every path past the early exits, before any Udf
            // flag is set below.
            RemovePreviousUdfCall();
            result.PouType = PouType;

            // Type was reset at the start, so this flag can only come from the calls above. Such
            // instructions are passed through unchanged, with no further parsing.
            if ((Type & InstructionType.OtherInstruction) == InstructionType.OtherInstruction)
            {
                result.Success = true;
                result.RawInstructions.Add(_resultingInstruction);
                result.Instructions.Add(_resultingInstruction);
                result.CompiledInstructions.Add(_resultingInstruction);
                result.Type = Type;
                return result;
            }

            // Cache path: the expression is unchanged since the last decomposition and no
            // instruction line view model is attached. Example: parsing the same comparison twice
            // returns, on the second call, the kept result object itself instead of building it
            // again.
            if (!String.IsNullOrEmpty(_lastExpression) && _lastExpression.Equals(_resultingInstruction)
                && _instructionLineViewModel == null)
            {
                // A kept decomposition is returned as is, and its Type is copied back so the
                // parser state matches what is returned.
                if (HasPreviousResult<InstructionsParseResult>(ParserFlag.KeepDecomposition))
                {
                    var decomposition = GetPreviousResult<InstructionsParseResult>(ParserFlag.KeepDecomposition);

                    Type = decomposition.Type;
                    if (_instructionLineViewModel!= null)_instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(
                        decomposition.CompiledInstructions);
                    return decomposition;
                }
                // Without a kept decomposition but with a kept temporary-address node, the node is
                // evaluated again and the offline and online instruction lists are rebuilt from
                // it.
                if (HasPreviousResult<NodeParseResult>(ParserFlag.BuildTempAddress))
                {
                    var newTempAddressParseResult = GetPreviousResult<NodeParseResult>(ParserFlag.BuildTempAddress);

                    // Old rule results are cleared only on a node whose previous parse failed,
                    // before it is evaluated again.
                    if (!newTempAddressParseResult.Success && newTempAddressParseResult.Node != null)
                    {
                        newTempAddressParseResult.Node.ClearOldRuleResults();
                    }

                    // Type is restored from the kept decomposition result rather than rebuilt from
                    // the expression.
                    Type = GetPreviousResult<InstructionsParseResult>(ParserFlag.KeepDecomposition).Type;

                    // EvaluateNodeTempAddress works on the kept tree, and both instruction
                    // builders below use the node it returns.
                    var evaluatedResult = EvaluateNodeTempAddress(newTempAddressParseResult.Node);

                    if (evaluatedResult.Success)
                    {
                        // Offline and online lists are built from the same evaluated node, and
                        // both must succeed before any instruction is emitted.
                        var offlineResult = BuildOfflineInstructions(evaluatedResult.Node);
                        var onlineResult = BuildOnlineInstructions(evaluatedResult.Node);

                        if (offlineResult.Success && onlineResult.Success)
                        {
                            // The MULTIOP lines bracket the decomposed instructions in each of the
                            // three lists, marking where the multi-operand block starts and ends.
                            result.RawInstructions.Add("MULTIOP");
                            result.RawInstructions.AddRange(offlineResult.RawInstructions);
                            result.RawInstructions.Add("MULTIOP");
                            result.Instructions.Add("MULTIOP");
                            result.Instructions.AddRange(offlineResult.Instructions);
                            result.Instructions.Add("MULTIOP");
                            result.Success = true;
                            result.Type = offlineResult.Type;
                            result.CompiledInstructions.Add("MULTIOP");
                            // Compiled lines come from the online result passed through
                            // BuildCompiledInstructions, while raw and display lines come from the
                            // offline result.
                            result.CompiledInstructions.AddRange(BuildCompiledInstructions(onlineResult.CompiledInstructions));
                            result.CompiledInstructions.Add("MULTIOP");
                            if (_instructionLineViewModel != null)
                            _instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(result.CompiledInstructions);

                            // HoldTempAddress is called only after a successful rebuild; the
                            // failure branches go on without it.
                            HoldTempAddress();
                        }
                        else
                        {
                            // On a build failure the input is echoed into all three lists and the
                            // errors of both builders are merged. result.Type takes the offline
                            // result's Type, not the instance Type.
                            Type |= InstructionType.Error;
                            result.RawInstructions.Add(input);
                            result.Instructions.Add(input);
                            result.CompiledInstructions.Add(input);
                            result.Success = false;
                            result.Errors.AddRange(offlineResult.Errors);
                            result.Errors.AddRange(onlineResult.Errors);
                            result.Type = offlineResult.Type;
                            // The unevaluated node is put back into the stored result, so the next
                            // call re-evaluates the original tree and not the evaluated one.
                            evaluatedResult.Node = newTempAddressParseResult.Node;
                        }
                        
                    }
                    else
                    {
                        // An evaluation failure copies its errors into result and, as above,
                        // stores the original node for the next attempt.
                        AggregateError(result, evaluatedResult);
                        evaluatedResult.Node = newTempAddressParseResult.Node;
                    }

                    // Both results are stored and the flag is set to KeepDecomposition, so a next
                    // call with the same expression can find the kept decomposition first.
                    SetNewResult(ParserFlag.BuildTempAddress, evaluatedResult);
                    SetNewResult(ParserFlag.KeepDecomposition, result);
                    _parserFlag = ParserFlag.KeepDecomposition;
                    return result;
                }
            }
            // Fast path for comparisons: a comparison is answered directly, without building a
            // node tree, when the validation service accepts it or rejects it in a way the parser
            // cannot retry.
            if ((Type & InstructionType.Comparison) == InstructionType.Comparison)
            {
                // Comparison
                var tokensForComparison = MultiOperandHelper.GenerateTokenForComparison(_resultingInstruction);
                if (tokensForComparison.Success)
                {
                    // A UDF call anywhere in the tokens only adds the Udf flag; the fast path is
                    // skipped and the code falls through to the full decomposition below.
                    if (MultiOperandHelper.ContainsUdfCall(tokensForComparison))
                    {
                        Type |= InstructionType.Udf;
                    }
                    else
                    {
                        // BinaryInstruction parses the text into operands. Only a valid comparison
                        // goes on to the validation service; any other form falls through to the
                        // full decomposition.
                        var binaryForComparison = new BinaryInstruction(_resultingInstruction, useSymbol);
                        if (binaryForComparison.IsValidComparison)
                        {
                            var resultsForComparison =
                                ServiceLocator.Current.GetInstance<IValidationService>().ValidateComparisonExpression(binaryForComparison);
                            // Valid means exactly one rule result and that result is Valid; two
                            // results, even both Valid, count as invalid here.
                            var isValidForComparison = resultsForComparison.Count == 1 &&
                                                       resultsForComparison.First().State ==
                                                       LadderValidationStates.Valid;
                            // When the result is invalid but CanTheParserMakeATry returns true,
                            // this block is skipped and the decomposition below gets a chance to
                            // handle the expression.
                            if (isValidForComparison || !MultiOperandHelper.CanTheParserMakeATry(resultsForComparison))
                            {
                                // treat everything here
                                ReleaseTempAddress();
                                // Leaving through the fast path releases the temporary address and
                                // clears every kept result, so a later call cannot reuse the
                                // decomposition of an earlier expression.
                                _previousResults.Clear();
                                if (isValidForComparison)
                                {
                                    Type |= InstructionType.Basic;
                                    result.Success = true;
                                    // Raw text is the comparison printed with ToString(false).
                                    // Display and compiled text are the same single instruction,
                                    // with no MULTIOP markers.
                                    result.RawInstructions.Add(binaryForComparison.ToString(false));
                                    result.Instructions.Add(BuildSimpleComparisonInstruction(binaryForComparison, useSymbol));
                                    result.CompiledInstructions.AddRange(result.Instructions);
                                }
                                else
                                {
                                    // A rejection the parser cannot retry keeps the input as text
                                    // in all three lists and reports every rule result from the
                                    // validation service.
                                    Type |= InstructionType.Error;
                                    result.Success = false;
                                    result.RawInstructions.Add(input);
                                    result.Instructions.Add(input);
                                    result.CompiledInstructions.Add(input);
                                    result.Errors.AddRange(resultsForComparison);
                                }
                                result.Type = Type;
                                return result;
                            }
                        }
                    }
                }
                else
                {
                    // Text that does not tokenize as a comparison is tried as an operation. If
                    // that works, Comparison is swapped for MultiOperandOperationEveryWhere, so
                    // the checks on Type after the fast path no longer take the comparison branch.
                    var tokensForOperation = MultiOperandHelper.GenerateTokenForOperation(_resultingInstruction);
                    if (tokensForOperation.Success)
                    {
                        Type |= InstructionType.MultiOperandOperationEveryWhere;
                        Type &= ~InstructionType.Comparison;
                        // An operation in a comparison position is rejected unless the comparison
                        // operator is empty or OPER. Example: with _comparisonOperator "LD" and
                        // expression X, the error element reads "LD [ X ]".
                        if (!string.IsNullOrEmpty(_comparisonOperator) && _comparisonOperator != "OPER")
                        {
                            var ruleResultErrorComparator = new RuleResult
                            {
                                State = LadderValidationStates.OperationEverywhereInvalidUsing,
                                Elements = new List<string>
                                {
                                    String.Format("{0} [ {1} ]", _comparisonOperator, _resultingInstruction)
                                }.ToArray()
                            };
                            Type |= InstructionType.Error;
                            ReleaseTempAddress();
                            _previousResults.Clear();
                            result.Success = false;
                            result.RawInstructions.Add(input);
                            result.Instructions.Add(input);
                            result.CompiledInstructions.Add(input);
                            result.Errors.Add(ruleResultErrorComparator);
                            result.Type = Type;
                            return result;
                        }
                        if (MultiOperandHelper.ContainsUdfCall(tokensForOperation))
                        {
                            Type |= InstructionType.Udf;
                        }
                        else
                        {
                            // The operation gets its own BinaryInstruction; the fast-path checks
                            // below mirror those of the Operation branch further down.
                            var binaryForOperation = new BinaryInstruction(_resultingInstruction, useSymbol);

                            // A right operand of type Strings or TwoChars may need splitting into
                            // several instructions. IsStringDecomposition reports this through
                            // numberOfStrings and stringsPerNumber, which stay -1 when the right
                            // operand is not a string and the call is skipped.
                            var isRightOperandString = binaryForOperation.RightOperand != null &&
                                                       (binaryForOperation.RightOperand.OperandType
                                                            == SimpleOperandType.Strings ||
                                                        binaryForOperation.RightOperand.OperandType
                                                            == SimpleOperandType.TwoChars);

                            var numberOfStrings = -1;
                            var stringsPerNumber = -1;
                            var isStringDecomposition = isRightOperandString &&
                                                        IsStringDecomposition(binaryForOperation, out numberOfStrings,
                                                                              out stringsPerNumber);
                            // The fast path is taken for a string decomposition, for a valid
                            // binary instruction that is not a valid comparison, or for a valid
                            // unary instruction; anything else falls through to the full
                            // decomposition.
                            if (isStringDecomposition
                                || (binaryForOperation.IsValidBinaryInstruction && !binaryForOperation.IsValidComparison)
                                || binaryForOperation.IsValidUnaryInstruction)
                            {
                                var resultsForOperation = ServiceLocator.Current.GetInstance<IValidationService>()
                                    .ValidateOperationExpression(binaryForOperation);
                                // A string decomposition counts as valid whatever the validation
                                // service returned; otherwise the same single-Valid-result rule as
                                // for comparisons applies.
                                var isValidForOperation = isStringDecomposition || (resultsForOperation.Count == 1 &&
                                                                                    resultsForOperation.First().State ==
                                                                                    LadderValidationStates.Valid);
                                if (isValidForOperation || !MultiOperandHelper.CanTheParserMakeATry(resultsForOperation))
                                {
                                    // treat everything here
                                    ReleaseTempAddress();
                                    _previousResults.Clear();
                                    if (isValidForOperation)
                                    {
                                        if (isRightOperandString)
                                        {
                                            if (isStringDecomposition)
                                            {
                                                Type |= InstructionType.String;
                                                // BuildStringDecomposition splits the string
                                                // operation using the counts from
                                                // IsStringDecomposition, and its raw and display
                                                // lines are placed between MULTIOP markers.
                                                var parseResult = BuildStringDecomposition(binaryForOperation,
                                                                                           numberOfStrings,
                                                                                           stringsPerNumber);

                                                result.RawInstructions.Add("MULTIOP");
                                                result.RawInstructions.AddRange(parseResult.RawInstructions);
                                                result.RawInstructions.Add("MULTIOP");
                                                result.Instructions.Add("MULTIOP");
                                                result.Instructions.AddRange(parseResult.Instructions);
                                                // With _addBrackets set, the comparison operator is
                                                // prefixed to the last decomposed display line
                                                // rather than added as a line of its own; for
                                                // operator OP and last line L the line becomes "OP
                                                // L".
                                                if (_addBrackets)
                                                {
                                                    result.Instructions[result.Instructions.Count - 1] = string.Format(
                                                        "{0} {1}", _comparisonOperator,
                                                        result.Instructions[result.Instructions.Count - 1]);
                                                }
                                                result.Instructions.Add("MULTIOP");
                                                result.CompiledInstructions.Add("MULTIOP");
                                                // Compiled output starts with the literal pieces AND
                                                // and " 1" joined by a space, ahead of the
                                                // decomposed lines. It takes the decomposition
                                                // without the operator prefix, and the display list
                                                // has no such line.
                                                result.CompiledInstructions.Add(string.Format("{0} {1}", "AND", " 1"));
                                                result.CompiledInstructions.AddRange(parseResult.Instructions);
                                                result.CompiledInstructions.Add("MULTIOP");
                                                // When an instruction line view model is attached,
                                                // the compiled lines, markers included, are also
                                                // handed to its entity as the multi-operand
                                                // decomposition.
                                                if (_instructionLineViewModel != null)
                                                {
                                                    _instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(
                                                        result.CompiledInstructions);
                                                }
                                            }
                                            else
                                            {
                                                // A string right operand that needs no decomposition
                                                // is emitted as one operation line between the
                                                // MULTIOP markers.
                                                result.RawInstructions.Add("MULTIOP");
                                                result.RawInstructions.Add(binaryForOperation.ToString(false));
                                                result.RawInstructions.Add("MULTIOP");
                                                result.Instructions.Add("MULTIOP");
                                                if (_addBrackets)
                                                {
                                                    result.Instructions.Add(string.Format("{0} {1}", _comparisonOperator,
                                                        BuildSimpleOperationInstruction(binaryForOperation, useSymbol)));
                                                }
                                                else
                                                {
                                                    result.Instructions.Add(BuildSimpleOperationInstruction(binaryForOperation, useSymbol));
                                                }
                                                result.Instructions.Add("MULTIOP");
                                                result.CompiledInstructions.Add("MULTIOP");
                                                result.CompiledInstructions.Add(string.Format("{0} {1}", "AND", " 1"));
                                                // The compiled line is built with useSymbol false,
                                                // while the display line above follows the caller's
                                                // useSymbol.
                                                result.CompiledInstructions.Add(BuildSimpleOperationInstruction(binaryForOperation,false));
                                                result.CompiledInstructions.Add("MULTIOP");
                                                if (_instructionLineViewModel != null)
                                                {
                                                    _instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(
                                                        result.CompiledInstructions);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A non-string operation in a comparison position gets
                                            // the same MULTIOP layout, the same leading AND line
                                            // and the same bracket handling as the string case
                                            // without decomposition.
                                            result.RawInstructions.Add("MULTIOP");
                                            result.RawInstructions.Add(binaryForOperation.ToString(false));
                                            result.RawInstructions.Add("MULTIOP");
                                            result.Instructions.Add("MULTIOP");
                                            if (_addBrackets)
                                            {
                                                result.Instructions.Add(string.Format("{0} {1}", _comparisonOperator,
                                                    BuildSimpleOperationInstruction(binaryForOperation, useSymbol)));
                                            }
                                            else
                                            {
                                                result.Instructions.Add(BuildSimpleOperationInstruction(binaryForOperation, useSymbol));
                                            }
                                            result.Instructions.Add("MULTIOP");
                                            result.CompiledInstructions.Add("MULTIOP");
                                            result.CompiledInstructions.Add(string.Format("{0} {1}", "AND", " 1"));
                                            result.CompiledInstructions.Add(BuildSimpleOperationInstruction(binaryForOperation,false));
                                            result.CompiledInstructions.Add("MULTIOP");
                                            if (_instructionLineViewModel != null)
                                            {
                                                _instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(
                                                    result.CompiledInstructions);
                                            }
                                        }
                                        result.Success = true;
                                    }
                                    else
                                    {
                                        // A rejection the parser cannot retry keeps the input as
                                        // text and reports every rule result from the operation
                                        // validation.
                                        Type |= InstructionType.Error;
                                        result.RawInstructions.Add(input);
                                        result.Instructions.Add(input);
                                        result.CompiledInstructions.Add(input);
                                        result.Success = false;
                                        result.Errors.AddRange(resultsForOperation);
                                    }
                                    result.Type = Type;
                                    return result;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Text that tokenizes neither as a comparison nor as an operation ends
                        // here, and the operation tokenizer's errors are reported.
                        Type |= InstructionType.Error;
                        ReleaseTempAddress();
                        _previousResults.Clear();
                        result.RawInstructions.Add(input);
                        result.Instructions.Add(input);
                        result.CompiledInstructions.Add(input);
                        result.Success = false;
                        result.Errors.AddRange(tokensForOperation.Errors);
                        result.Type = Type;
                        return result;
                    }
                }
            }
            else if ((Type & InstructionType.Operation) == InstructionType.Operation)
            {
                // Operation
                var tokensForOperation = MultiOperandHelper.GenerateTokenForOperation(_resultingInstruction);
                if (tokensForOperation.Success)
                {
                    if (MultiOperandHelper.ContainsUdfCall(tokensForOperation))
                    {
                        Type |= InstructionType.Udf;
                    }
                    else
                    {
                        var binaryForOperation = new BinaryInstruction(_resultingInstruction, useSymbol);

                        var isRightOperandString = binaryForOperation.RightOperand != null &&
                                                   (binaryForOperation.RightOperand.OperandType
                                                        == SimpleOperandType.Strings ||
                                                    binaryForOperation.RightOperand.OperandType
                                                        == SimpleOperandType.TwoChars);

                        var numberOfStrings = -1;
                        var stringsPerNumber = -1;
                        var isStringDecomposition = isRightOperandString &&
                                                    IsStringDecomposition(binaryForOperation, out numberOfStrings,
                                                                          out stringsPerNumber);
                        if (isStringDecomposition
                            || (binaryForOperation.IsValidBinaryInstruction && !binaryForOperation.IsValidComparison)
                            || binaryForOperation.IsValidUnaryInstruction)
                        {
                            var resultsForOperation = ServiceLocator.Current.GetInstance<IValidationService>()
                                .ValidateOperationExpression(binaryForOperation);
                            var isValidForOperation = isStringDecomposition || (resultsForOperation.Count == 1 &&
                                                                                resultsForOperation.First().State ==
                                                                                LadderValidationStates.Valid);
                            if (isValidForOperation || !MultiOperandHelper.CanTheParserMakeATry(resultsForOperation))
                            {
                                // treat everything here
                                ReleaseTempAddress();
                                _previousResults.Clear();
                                if (isValidForOperation)
                                {
                                    if (isRightOperandString)
                                    {
                                        if (isStringDecomposition)
                                        {
                                            // Here a string decomposition sets MultiOperand as
                                            // well as String, and the compiled lines repeat the
                                            // display lines with no leading AND line.
                                            Type |= InstructionType.MultiOperand;
                                            Type |= InstructionType.String;
                                            var parseResult = BuildStringDecomposition(binaryForOperation,
                                                                                       numberOfStrings,
                                                                                       stringsPerNumber);

                                            result.RawInstructions.Add("MULTIOP");
                                            result.RawInstructions.AddRange(parseResult.RawInstructions);
                                            result.RawInstructions.Add("MULTIOP");
                                            result.Instructions.Add("MULTIOP");
                                            result.Instructions.AddRange(parseResult.Instructions);
                                            result.Instructions.Add("MULTIOP");
                                            result.CompiledInstructions.Add("MULTIOP");
                                            result.CompiledInstructions.AddRange(parseResult.Instructions);
                                            result.CompiledInstructions.Add("MULTIOP");
                                            if (_instructionLineViewModel != null)
                                            {
                                                _instructionLineViewModel.InstructionLineEntity.AddMultiOperandDecompositionInstructions(
                                                    result.CompiledInstructions);
                                            }
                                        }
                                        else
                                        {
                                            // A simple operation in this branch is a plain Basic
                                            // instruction with no MULTIOP markers, unlike the same
                                            // case under a comparison.
                                            Type |= InstructionType.Basic;
                                            result.RawInstructions.Add(binaryForOperation.ToString(false));
                                            result.Instructions.Add(BuildSimpleOperationInstruction(binaryForOperation, useSymbol));
                                            result.CompiledInstructions.AddRange(result.Instructions);
                                        }
                                    }
                                    else
                                    {
                                        Type |= InstructionType.Basic;
                                        result.RawInstructions.Add(binaryForOperation.ToString(false));
                                        result.Instructions.Add(BuildSimpleOperationInstruction(binaryForOperation, useSymbol));
                                        result.CompiledInstructions.AddRange(result.Instructions);
                                    }
                                    result.Success = true;
                                }
                                else
                                {
                                    // The rejected operation is kept as text, with every rule
                                    // result from the validation service as its errors.
                                    Type |= InstructionType.Error;
                                    result.RawInstructions.Add(input);
                                    result.Instructions.Add(input);
                                    result.CompiledInstructions.Add(input);
                                    result.Success = false;
                                    result.Errors.AddRange(resultsForOperation);
                                }
                                result.Type = Type;
                                return result;
                            }
                        }
                    }
                }
                else
                {
                    // When tokenizing as an operation fails, the cache is dropped and the
                    // tokenizer's errors are returned with the input echoed.
                    Type |= InstructionType.Error;
                    ReleaseTempAddress();
                    _previousResults.Clear();
                    result.RawInstructions.Add(input);
                    result.Instructions.Add(input);
                    result.CompiledInstructions.Add(input);
                    result.Success = false;
                    result.Errors.AddRange(tokensForOperation.Errors);
                    result.Type = Type;
                    return result;
                }
            }
            // Full decomposition: everything kept so far is dropped, and the current expression is
            // recorded so that an identical next call can take the cache path.
            ReleaseTempAddress();
            _previousResults.Clear();
            _lastExpression = _resultingInstruction;
            if ((Type & InstructionType.Comparison) == InstructionType.Comparison)
            {
                // Comparison
                var tokensForComparison = MultiOperandHelper.GenerateTokenForComparison(_resultingInstruction);
                if (tokensForComparison.Success)
                {
                    // MultiOperand is added only once tokenizing succeeds; a failed tokenization
                    // leaves result without instructions, and that result is still stored below.
                    Type |= InstructionType.MultiOperand;
                    // A multi-operand comparison is refused when the comparison operator is LD,
                    // with the localized message passed to InvalidateParsing.
                    if (!string.IsNullOrEmpty(_comparisonOperator) && _comparisonOperator.Equals("LD"))
                    {
                        return
                            InvalidateParsing(result,
                                              LocalizationResources.MultiOperandComparisonInstructionIlException);
                    }
                    // Indexed function blocks in the tokens are rewritten before parsing. A token
                    // result that is not a ComparisonInstructionTokenResult after the cast
                    // produces no instructions.
                    tokensForComparison = MultiOperandHelper.CheckForAndTransformIndexedFbs(tokensForComparison);
                    var comparisonToken = tokensForComparison as ComparisonInstructionTokenResult;
                    if (comparisonToken != null)
                    {
                        // Both sides are parsed with true as the second argument and joined under
                        // one BinaryInstructionNode that carries the comparison token.
                        var leftParseResult =
                            MultiOperandHelper.ParseExpression(new Tokenizer(comparisonToken.LeftTokens), true);
                        var rightParseResult =
                            MultiOperandHelper.ParseExpression(new Tokenizer(comparisonToken.RightTokens), true);
                        if (rightParseResult.Success && leftParseResult.Success)
                        {
                            var node = new BinaryInstructionNode(comparisonToken.ComparisonToken)
                                       {
                                           LeftNode = leftParseResult.Node,
                                           RightNode = rightParseResult.Node
                                       };
                            // TreatTemporaryNode fills result from the node. When it returns
                            // false, result is returned at once and is not stored under
                            // KeepDecomposition.
                            if (!TreatTemporaryNode(result, node))
                            {
                                return result;
                            }
                        }
                        else
                        {
                            // When either side fails, AggregateError gathers the errors of both
                            // parse results into result, which is still stored below.
                            AggregateError(result,
                                           new List<NodeParseResult>
                                               {
                                                   leftParseResult,
                                                   rightParseResult
                                               });
                        }
                    }
                }
            }
            else if ((Type & InstructionType.Operation) == InstructionType.Operation ||
                     (Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere)
            {
                // Operation
                var tokensForOperation = MultiOperandHelper.GenerateTokenForOperation(_resultingInstruction);
                if (tokensForOperation.Success)
                {
                    Type |= InstructionType.MultiOperand;
                    tokensForOperation = MultiOperandHelper.CheckForAndTransformIndexedFbs(tokensForOperation);
                    if (tokensForOperation.Errors.Count == 0)
                    {
                        // For an operation whose tokens carry no errors, _lastExpression is
                        // emptied. The next call then sees a changed expression, sets BuildAll and
                        // never takes the cache path.
                        _lastExpression = String.Empty;
                        var binaryOperationToken = tokensForOperation as BinaryInstructionTokenResult;
                        if (binaryOperationToken != null)
                        {
                            // The left side is the single LeftToken parsed with false as second
                            // argument, while the right side's tokens are parsed with true.
                            var leftParseResult =
                                MultiOperandHelper.ParseExpression(
                                    new Tokenizer(new List<IToken> {binaryOperationToken.LeftToken}), false);
                            var rightParseResult =
                                MultiOperandHelper.ParseExpression(new Tokenizer(binaryOperationToken.RightTokens),
                                                                   true);
                            BinaryInstructionNode node;
                            if (leftParseResult.Success && rightParseResult.Success)
                            {
                                // The operation token becomes the root, with the parsed left and
                                // right trees as its children; a failure on either side stores
                                // only the aggregated errors.
                                node = new BinaryInstructionNode(binaryOperationToken.OperationToken)
                                       {
                                           LeftNode = leftParseResult.Node,
                                           RightNode = rightParseResult.Node
                                       };
                                if (!TreatTemporaryNode(result, node))
                                {
                                    return result;
                                }
                            }
                            else
                            {
                                AggregateError(result,
                                               new List<NodeParseResult>
                                                   {
                                                       leftParseResult,
                                                       rightParseResult
                                                   });
                            }
                        }
                        // The token result is checked against both the binary and the unary type;
                        // a result of neither type produces no instructions.
                        var unaryOperationToken = tokensForOperation as UnaryInstructionTokenResult;
                        if (unaryOperationToken != null)
                        {
                            // A unary operation is parsed as one expression, and its node goes to
                            // TreatTemporaryNode directly, with no BinaryInstructionNode around
                            // it.
                            var nodeParseResult = MultiOperandHelper.ParseExpression(
                                new Tokenizer(unaryOperationToken.UnaryTokens), true);
                            if (nodeParseResult.Success)
                            {
                                if (!TreatTemporaryNode(result, nodeParseResult.Node))
                                {
                                    return result;
                                }
                            }
                            else
                            {
                                AggregateError(result, nodeParseResult);
                            }
                        }
                    }
                    else
                    {
                        // When the tokens still carry errors after the indexed function block
                        // transform, AggregateError receives an empty NodeParseResult.
                        AggregateError(result, new NodeParseResult());
                    }
                }
            }
            else throw new InvalidOperationException();

            // The decomposition, whether built or carrying aggregated errors, is kept under
            // KeepDecomposition, and the flag is set to match for the following call.
            SetNewResult(ParserFlag.KeepDecomposition, result);
            _parserFlag = ParserFlag.KeepDecomposition;
            return result;
        }
        #endregion
    }
}
