/*
 * Turns the instruction-list lines built for a multi-operand expression into the lines that are
 * finally emitted, expanding any UDF call found inside them. BuildCompiledInstructions walks the
 * lines and hands each one whose static expression can be extracted to MultiOperandHelper to
 * tokenize and parse. When a line calls a UDF, the call is registered through AddUdfCall and the
 * line is replaced by the output of GetAllUdfBinaryInstructions: parameter assignments, the UDFn
 * call and, for assignments, a copy of the return value. When brackets are enabled, the list is
 * then wrapped in stack instructions chosen by the comparison operator. AddUdfCall and
 * RemovePreviousUdfCall act only under ParserFlag.BuildAll, and each picks the same view model to
 * report to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.IL;
using JaldeMex.Automation.SoMachineBasic.Business.Controllers.ModuleProgramWorkspace.Ladder.ViewModels;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Interfaces;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Nodes;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
using JaldeMex.Automation.SoMachineBasic.Business.Services.Program;
using JaldeMex.Automation.SoMachineBasic.Entities;
using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
using JaldeMex.Automation.SoMachineBasic.Entities.Program.Pou.UserFunction;

namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Parser
{
    /// <summary>
    /// représente une aide pour créer les infos plc d'une expression
    /// </summary>
    public partial class MultiOperandInstructionParser : InstructionParser, IMultiOperandInstructionParser
    {
        #region Methods

        /// <summary>
        /// Returns the lines to emit. It throws InvalidOperationException when Type lacks the
        /// MultiOperand flag. For UDF types it also throws when a line with an extractable
        /// expression cannot be tokenized or parsed, or holds a call in a form it does not expand.
        /// The bracket step at the end edits this same list in place, so its inserts land around
        /// whatever the loop produced.
        /// </summary>
        private IEnumerable<string> BuildCompiledInstructions(List<string> instructions)
        {
            var returnedInstructions = new List<string>();

            // Type is a flag set, so each test masks one flag and compares; a Type can be, for
            // example, MultiOperand, Udf and Operation at once.
            if ((Type & InstructionType.MultiOperand) == InstructionType.MultiOperand)
            {
                if ((Type & InstructionType.Udf) == InstructionType.Udf)
                {
                    // Each line is handled on its own, and lines are appended in input order, so
                    // the expansion of one line stays in the place that line had.
                    for (var i = 0; i <= instructions.Count() - 1; i++)
                    {
                        var instruction = instructions[i];

                        string cmdUpdateAddress;
                        // A line from which no static expression can be extracted is kept as it
                        // is; string.Format with "{0}" yields the line text unchanged.
                        if (!ExtractStaticExpression(instruction, out cmdUpdateAddress))
                        {
                            returnedInstructions.Add(string.Format("{0}", instruction));

                            continue;
                        }

                        // Only the last line may be a comparison; every earlier line is tokenized
                        // as an operation, whatever comparison flag Type carries.
                        var isLastInstruction = i == instructions.Count() - 1;

                        if (isLastInstruction)
                        {
                            // On the last line of a comparison, a UDF call inside the compared
                            // expression is rejected with an exception; a comparison without such
                            // a call is kept unchanged.
                            if ((Type & InstructionType.Comparison) == InstructionType.Comparison)
                            {
                                var tokenResult = MultiOperandHelper.GenerateTokenForComparison(cmdUpdateAddress);
                                if (tokenResult.Success)
                                {
                                    if (tokenResult.ContainsUdfCall())
                                    {
                                        throw new InvalidOperationException();
                                    }
                                    else
                                    {
                                        returnedInstructions.Add(string.Format("{0}", instruction));
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException();
                                }
                            }
                            else if ((Type & InstructionType.Operation) == InstructionType.Operation ||
                                     (Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere)
                            {
                                // Operation path for the last line: the expression is tokenized as
                                // an operation, and a failed tokenization throws further down.
                                var tokenResult = MultiOperandHelper.GenerateTokenForOperation(cmdUpdateAddress);
                                if (tokenResult.Success)
                                {
                                    if (tokenResult.ContainsUdfCall())
                                    {
                                        // Assignment form: the single left token is parsed with
                                        // false as the second argument and the right-hand tokens
                                        // with true, and both parses must succeed before anything
                                        // is emitted.
                                        var binaryInstructionTokenResult = tokenResult as BinaryInstructionTokenResult;
                                        if (binaryInstructionTokenResult != null)
                                        {
                                            var parsingLeftResult = MultiOperandHelper.ParseExpression(new Tokenizer(new List<IToken> { binaryInstructionTokenResult.LeftToken }), false);
                                            var parsingRightResult = MultiOperandHelper.ParseExpression(new Tokenizer(binaryInstructionTokenResult.RightTokens), true);

                                            if (parsingLeftResult.Success && parsingRightResult.Success)
                                            {
                                                // Right-hand tokens are picked as unary expressions
                                                // by matching their text against the values of the
                                                // validator's UnaryExpressions and are then cast to
                                                // UnaryExpressionToken. Only those whose operator is
                                                // a user function, with or without a return value,
                                                // are registered as calls.
                                                var unaryOps = binaryInstructionTokenResult.RightTokens.Where(t => _instructionValidatorManager.UnaryExpressions.ContainsValue(t.ToString()))
                                                                                                       .Cast<UnaryExpressionToken>();

                                                foreach (UnaryExpressionToken uop in unaryOps.Where(u => u.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue || u.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue))
                                                {
                                                    AddUdfCall(uop.UnaryExpressionOperatorEntityOperator.UserFunctionPou);
                                                }

                                                // The two parsed sides are joined under the
                                                // operation token so that
                                                // GetAllUdfBinaryInstructions can read the call from
                                                // the right node and the target from the left node.
                                                var node = new BinaryInstructionNode(binaryInstructionTokenResult.OperationToken)
                                                {
                                                    LeftNode = parsingLeftResult.Node,
                                                    RightNode = parsingRightResult.Node

                                                };

                                                returnedInstructions.AddRange(GetAllUdfBinaryInstructions(node));

                                                // The continue skips the block below, which is
                                                // reached only when one of the two parses fails.
                                                continue;
                                            }

                                            {
                                                throw new InvalidOperationException("y'a un pb là");
                                            }
                                        }

                                        // Reached when the token result is not a binary
                                        // assignment: a standalone call is handled as a unary
                                        // expression and parsed with true.
                                        var unaryInstructionTokenResult = tokenResult as UnaryInstructionTokenResult;
                                        if (unaryInstructionTokenResult != null)
                                        {
                                            var parsingResult = MultiOperandHelper.ParseExpression(new Tokenizer(unaryInstructionTokenResult.UnaryTokens), true);

                                            if (parsingResult.Success)
                                            {
                                                var unaryOps = unaryInstructionTokenResult.UnaryTokens.Where(t => _instructionValidatorManager.UnaryExpressions.ContainsValue(t.ToString()))
                                                                                                      .Cast<UnaryExpressionToken>();

                                                foreach (UnaryExpressionToken uop in unaryOps.Where(u => u.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue || u.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue))
                                                {
                                                    AddUdfCall(uop.UnaryExpressionOperatorEntityOperator.UserFunctionPou);
                                                }

                                                // A unary node expands to the parameter assignments
                                                // followed by the UDFn line, with no return-value
                                                // copy, since no left side exists to receive it.
                                                returnedInstructions.AddRange(GetAllUdfBinaryInstructions(parsingResult.Node));

                                                continue;
                                            }

                                            {
                                                // Reached only when parsing the unary tokens fails.
                                                throw new InvalidOperationException("y'a un pb là");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        returnedInstructions.Add(string.Format("{0}", instruction));
                                    }
                                }
                                else
                                {
                                    throw new InvalidOperationException();
                                }
                            }
                            else
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        else
                        {
                            // Lines before the last are tokenized as operations only. A line that
                            // calls a UDF must be in assignment form here; any other form with a
                            // call throws below.
                            var tokenResult = MultiOperandHelper.GenerateTokenForOperation(cmdUpdateAddress);
                            if (tokenResult.Success)
                            {
                                if (tokenResult.ContainsUdfCall())
                                {
                                    var binaryInstructionTokenResult = tokenResult as BinaryInstructionTokenResult;
                                    if (binaryInstructionTokenResult != null)
                                    {
                                        var parsingLeftResult = MultiOperandHelper.ParseExpression(new Tokenizer(new List<IToken> { binaryInstructionTokenResult.LeftToken }), false);
                                        var parsingRightResult = MultiOperandHelper.ParseExpression(new Tokenizer(binaryInstructionTokenResult.RightTokens), true);

                                        if (parsingLeftResult.Success && parsingRightResult.Success)
                                        {
                                            var unaryOps = binaryInstructionTokenResult.RightTokens.Where(t => _instructionValidatorManager.UnaryExpressions.ContainsValue(t.ToString()))
                                                                                                   .Cast<UnaryExpressionToken>();

                                            foreach (UnaryExpressionToken uop in unaryOps.Where(u => u.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithReturnValue || u.UnaryExpressionOperatorEntityOperator.UnaryExpressionOperator == UnaryExpressionOperator.UserFunctionWithoutReturnValue))
                                            {
                                                AddUdfCall(uop.UnaryExpressionOperatorEntityOperator.UserFunctionPou);
                                            }

                                            var node = new BinaryInstructionNode(binaryInstructionTokenResult.OperationToken)
                                            {
                                                LeftNode = parsingLeftResult.Node,
                                                RightNode = parsingRightResult.Node
                                            };

                                            // As on the last line, the single input line is
                                            // replaced by several lines: the assignments, the call
                                            // and the copy back.
                                            returnedInstructions.AddRange(GetAllUdfBinaryInstructions(node));

                                            continue;
                                        }

                                        {
                                            throw new InvalidOperationException("y'a un pb là");
                                        }
                                    }

                                    {
                                        // A UDF call that is not a binary assignment ends here for
                                        // non-last lines.
                                        throw new InvalidOperationException();
                                    }
                                }
                                else
                                {
                                    returnedInstructions.Add(string.Format("{0}", instruction));
                                }
                            }
                            else
                            {
                                // A failed tokenization of a non-last line is reported by the same
                                // exception type as every other failure in this method.
                                throw new InvalidOperationException();
                            }
                        }
                    }
                }
                else
                {
                    // Without the Udf flag the lines are copied one for one, and only the bracket
                    // step below can still change them.
                    for (var i = 0; i <= instructions.Count() - 1; i++)
                    {
                        returnedInstructions.Add(instructions[i]);
                    }
                }
            }
            else
            {
                // Reached when Type lacks MultiOperand; the method does not handle single-operand
                // instruction types.
                throw new InvalidOperationException();
            }

            // Wrapping applies only when brackets are requested and Type lacks the plain Operation
            // flag, so it reaches comparisons and OperationEveryWhere instructions only.
            if (_addBrackets && ((Type & InstructionType.Operation) != InstructionType.Operation))
            {
                if ((Type & InstructionType.Comparison) == InstructionType.Comparison)
                {
                    // AND leaves the list as it is.
                    if (_comparisonOperator == "AND")
                    {
                        /* On ne fait rien */
                    }
                    else if (_comparisonOperator == "OR")
                    {
                        // The third insert computes its index after the first two have already
                        // grown the list. For ["A","B","C"]: MPS at 0 gives [MPS,A,B,C], N at 1
                        // gives [MPS,N,A,B,C], and Count-1 is 4, giving [MPS,N,A,B,MPP,C]. MPP
                        // therefore sits before the last original line.
                        returnedInstructions.Insert(0, "MPS");
                        returnedInstructions.Insert(1, "N");
                        returnedInstructions.Insert(returnedInstructions.Count - 1, "MPP");
                    }
                    else if (_comparisonOperator == "AND(" || _comparisonOperator == "OR(")
                    {
                        // Same placement as the OR case, with "OR 1" as the second line: for
                        // ["A","B"] the result is [MPS,"OR 1",A,MPP,B].
                        returnedInstructions.Insert(0, "MPS");
                        returnedInstructions.Insert(1, "OR 1");
                        returnedInstructions.Insert(returnedInstructions.Count - 1, "MPP");
                    }
                    else
                    {
                        // Any other operator text, including a null one, is not supported for
                        // bracketed comparisons.
                        throw new NotImplementedException();
                    }
                }
                else if ((Type & InstructionType.OperationEveryWhere) == InstructionType.OperationEveryWhere)
                {
                    // Prepends one line: the format puts "AND", a space, then " 1", so the text is
                    // AND followed by two spaces and 1.
                    returnedInstructions.Insert(0, string.Format("{0} {1}", "AND", " 1"));
                }
                else
                {
                    // Reached when brackets apply but Type has neither the Comparison nor the
                    // OperationEveryWhere flag.
                    throw new InvalidOperationException();
                }
            }

            return returnedInstructions;
        }

        /// <summary>
        /// Remove all previous call of UDF
        /// </summary>
        private void RemovePreviousUdfCall()
        {
            // Under any other parser flag, the calls recorded by the program validation service
            // are left untouched.
            if (_parserFlag != ParserFlag.BuildAll)
            {
                return;
            }

            // The instruction line is used when its rung is not in ladder mode; the comparator,
            // then the operator, are used when their rung is. The first matching case wins, and if
            // none matches nothing is removed.
            if (_instructionLineViewModel != null && !_instructionLineViewModel.ParentRung.IsLadderSelected)
            {
                // The rung's POU is passed along with the element, so removal concerns calls tied
                // to this element within that POU.
                _programValidationService.RemoveAllUdfCall(_instructionLineViewModel.ParentRung.PouController.Pou, _instructionLineViewModel);
            }
            else if (_ladderComparatorViewModel != null && _ladderComparatorViewModel.ParentRung.IsLadderSelected)
            {
                _programValidationService.RemoveAllUdfCall(_ladderComparatorViewModel.ParentRung.PouController.Pou, _ladderComparatorViewModel);
            }
            else if (_ladderOperatorViewModel != null && _ladderOperatorViewModel.ParentRung.IsLadderSelected)
            {
                _programValidationService.RemoveAllUdfCall(_ladderOperatorViewModel.ParentRung.PouController.Pou, _ladderOperatorViewModel);
            }
        }

        /// <summary>
        /// Add a UD call
        /// </summary>
        /// <param name="calledUserFunctionPou">the UDF to call</param>
        private void AddUdfCall(UserFunctionPou calledUserFunctionPou)
        {
            // Same gate as RemovePreviousUdfCall; parsing under other flags does not register
            // calls.
            if (_parserFlag != ParserFlag.BuildAll)
            {
                return;
            }

            // The element is chosen with exactly the conditions used by RemovePreviousUdfCall, so
            // additions go to the same element whose calls that method removes.
            if (_instructionLineViewModel != null && !_instructionLineViewModel.ParentRung.IsLadderSelected)
            {
                _programValidationService.AddUdfCall(_instructionLineViewModel.ParentRung.PouController.Pou, _instructionLineViewModel, calledUserFunctionPou);
            }
            else if (_ladderComparatorViewModel != null && _ladderComparatorViewModel.ParentRung.IsLadderSelected)
            {
                _programValidationService.AddUdfCall(_ladderComparatorViewModel.ParentRung.PouController.Pou, _ladderComparatorViewModel, calledUserFunctionPou);
            }
            else if (_ladderOperatorViewModel != null && _ladderOperatorViewModel.ParentRung.IsLadderSelected)
            {
                _programValidationService.AddUdfCall(_ladderOperatorViewModel.ParentRung.PouController.Pou, _ladderOperatorViewModel, calledUserFunctionPou);
            }
        }

        /// <summary>
        /// Récupère les instructions binaires d'UDF imbriquées dans un node
        /// </summary>
        private List<string> GetAllUdfBinaryInstructions(Node node)
        {
            // Returns an empty list when the node is neither a UnaryNode nor a
            // BinaryInstructionNode.
            var udfInstructions = new List<string>();

            // A UnaryNode is a standalone call: the call target comes from the node's own operator
            // token.
            var unaryNode = node as UnaryNode;
            if (unaryNode != null)
            {
                // The UDF is looked up by name in the project configuration; Single throws if no
                // UDF or more than one UDF has that name.
                var calledUserFunctionPou = _projectDescriptor.SoftwareConfiguration.UserFunctionPous.Single(
                    udf => udf.Name.Equals(unaryNode.Token.UnaryExpressionOperatorEntityOperator.Name));

                if (unaryNode.ArgumentNode.Any())
                {
                    // Arguments are matched to parameters by position: argument i goes to
                    // parameter i. ElementAt throws if the call passes more arguments than the UDF
                    // declares.
                    for (var i = 0; i < unaryNode.ArgumentNode.Count; i++)
                    {
                        var argumentNode = unaryNode.ArgumentNode[i];
                        var udfParameter = calledUserFunctionPou.Parameters.ElementAt(i);

                        // Each argument is assigned to the parameter's address using the argument
                        // node's text; a parameter at address P with argument A yields "P := A",
                        // which BinaryInstruction then renders.
                        var instructionBinary = string.Format("{0} := {1}", udfParameter.Address, argumentNode);
                        var binaryInstruction = new BinaryInstruction(instructionBinary, false);

                        if (_addBrackets)
                        {
                            // With brackets the assignment becomes "[ P := A ]", the same wrapping
                            // that BuildSimpleOperationInstruction applies.
                            udfInstructions.Add(string.Format("[ {0} ]", binaryInstruction.ToString(false)));
                        }
                        else
                        {
                            udfInstructions.Add(binaryInstruction.ToString(false));
                        }
                    }
                }

                // The call line uses PouIndex minus one, so a UDF with PouIndex 1 is called as
                // "UDF0". It follows the parameter assignments so the arguments are set first.
                udfInstructions.Add(string.Format("UDF{0}", calledUserFunctionPou.PouIndex - 1));
            }
            else
            {
                var binaryIntructionNode = node as BinaryInstructionNode;
                if (binaryIntructionNode != null)
                {
                    UserFunctionPou calledUserFunctionPou;

                    // Only a call on the right side is expanded; any other right-hand node throws.
                    var rightNode = binaryIntructionNode.RightNode as UnaryNode;
                    if (rightNode != null)
                    {
                        calledUserFunctionPou = _projectDescriptor.SoftwareConfiguration.UserFunctionPous.Single(
                            udf => udf.Name.Equals(rightNode.Token.UnaryExpressionOperatorEntityOperator.Name));

                        if (rightNode.ArgumentNode.Any())
                        {
                            for (var i = 0; i < rightNode.ArgumentNode.Count; i++)
                            {
                                var argumentNode = rightNode.ArgumentNode[i];
                                var udfParameter = calledUserFunctionPou.Parameters.ElementAt(i);

                                var instructionBinary = string.Format("{0} := {1}", udfParameter.Address, argumentNode);
                                var binaryInstruction = new BinaryInstruction(instructionBinary, false);

                                if (_addBrackets)
                                {
                                    udfInstructions.Add(string.Format("[ {0} ]", binaryInstruction.ToString(false)));
                                }
                                else
                                {
                                    udfInstructions.Add(binaryInstruction.ToString(false));
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("y'a un pb là...");
                    }

                    // Order for an assignment: parameter assignments, then the call, then the copy
                    // of the result below.
                    udfInstructions.Add(string.Format("UDF{0}", calledUserFunctionPou.PouIndex - 1));

                    // Copies the UDF's return value address into the left node's text, for example
                    // "L := R" where R is the ReturnValue address. This relies on ReturnValue
                    // being set for the called UDF.
                    var instructionBinaryBack = string.Format("{0} := {1}", binaryIntructionNode.LeftNode, calledUserFunctionPou.ReturnValue.Address);
                    var binaryInstructionBack = new BinaryInstruction(instructionBinaryBack, false);

                    if (_addBrackets)
                    {
                        // Bracketing follows the same _addBrackets rule as the parameter
                        // assignments, so every generated assignment in one expansion has the same
                        // form.
                        udfInstructions.Add(string.Format("[ {0} ]", binaryInstructionBack.ToString(false)));
                    }
                    else
                    {
                        udfInstructions.Add(binaryInstructionBack.ToString(false));
                    }
                }
            }

            return udfInstructions;
        }

        /// <summary>
        /// Builds the simple single comparison intruction.
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction.</param>
        /// <param name="useSymbol">if set to <c>true</c> [use symbol].</param>
        /// <returns></returns>
        private string BuildSimpleComparisonInstruction(BinaryInstruction binaryInstruction, bool useSymbol)
        {
            // With brackets, the comparison is prefixed by the current operator: for operator AND
            // and comparison X, the text is "AND [ X ]".
            if (_addBrackets)
            {
                return string.Format("{0} [ {1} ]", _comparisonOperator, binaryInstruction.ToString(useSymbol));
            }

            return binaryInstruction.ToString(useSymbol);
        }

        /// <summary>
        /// Builds the simple single operation instruction.
        /// </summary>
        /// <param name="binaryInstruction">The binary instruction.</param>
        /// <param name="useSymbol">if set to <c>true</c> [use symbol].</param>
        /// <returns></returns>
        private string BuildSimpleOperationInstruction(BinaryInstruction binaryInstruction, bool useSymbol)
        {
            // With brackets the operation is only enclosed, "[ X ]", with no operator prefix.
            if (_addBrackets)
            {
                return string.Format("[ {0} ]", binaryInstruction.ToString(useSymbol));
            }

            return binaryInstruction.ToString(useSymbol);
        }

        /// <summary>
        /// Check if the instruction concerns the decomposition of a string variable
        /// </summary>
        /// <param name="binaryInstruction"></param>
        /// <param name="rangeStart"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        private bool IsStringDecomposition(BinaryInstruction binaryInstruction, out int rangeStart, out int length)
        {
            // Both outputs start at -1 and keep that value on the false paths of the first branch,
            // so callers can tell that no range was found.
            rangeStart = -1;
            length = -1;
            bool isStringDecomposition = false;

            // First case: a valid assignment that is not a comparison, whose left operand is typed
            // as a memory word range.
            if (binaryInstruction.IsValidBinaryInstruction && !binaryInstruction.IsValidComparison)
            {
                if (binaryInstruction.LeftOperand != null && binaryInstruction.LeftOperand.OperandType == SimpleOperandType.MemoryWordRange)
                {
                    // The range start is the base variable with "%MW" removed and parsed as an
                    // integer; int.Parse throws if what remains is not a number.
                    rangeStart = int.Parse(binaryInstruction.LeftOperand.Variable.BaseVariable.Replace("%MW", string.Empty));
                    length = binaryInstruction.LeftOperand.Variable.Length;
                    // Only ranges of 1 to 255 words qualify.
                    if (length > 0 && length < 256)
                    {
                        // A string fits when the range length is at least the string's length; a
                        // TwoChars operand needs at least two words.
                        if (binaryInstruction.RightOperand.OperandType == SimpleOperandType.Strings &&
                            length >= binaryInstruction.RightOperand.Variable.Length)
                        {
                            isStringDecomposition = true;
                        }
                        else if (binaryInstruction.RightOperand.OperandType == SimpleOperandType.TwoChars && length >= 2)
                        {
                            isStringDecomposition = true;
                        }
                    }
                }
            }
            else if (binaryInstruction.LeftOperand != null)
            {
                // Second case: any other instruction with a left operand, including comparisons.
                // Its left operand text is used instead of the operand type.
                string leftOperand = binaryInstruction.LeftOperand.ToString(false);
                if (!leftOperand.StartsWith("%MW"))
                {
                    // The symbol is the text before the first ":?" and is replaced in the operand
                    // by the address PlcObjects returns for it.
                    var symbol = leftOperand.Split(new[] { ":?" }, StringSplitOptions.None)[0];
                    var address = JaldeMex.Automation.SoMachineBasic.Entities.SoMachineBasicContext.Instance.PlcObjects.GetAddress(symbol);
                    leftOperand = leftOperand.Replace(symbol, address);
                }
                // Regex.Match returns an unsuccessful Match rather than null when nothing is
                // found, so the decision rests on the range-start group being non-empty.
                var matchMem = AddressParser.MemoryWordIncompleteRange.Match(leftOperand);
                if (matchMem != null && !string.IsNullOrEmpty(matchMem.Groups[AddressParser.MemoryWordRangeStartRangeName].Value))
                {
                    isStringDecomposition = true;
                    rangeStart = int.Parse(matchMem.Groups[AddressParser.MemoryWordRangeStartRangeName].Value);
                    // The length is at least 2: a right operand of length 1 gives 2, and one of
                    // length 5 gives 5. No upper bound is checked here, unlike the first case.
                    length = Math.Max(binaryInstruction.RightOperand.Variable.Length, 2);
                }
            }

            return isStringDecomposition;
        }

        #endregion
    }
}
