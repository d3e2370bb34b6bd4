namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;

    /// <summary>
    /// Tools to help Multi Operand generation
    /// </summary>
    public static partial class MultiOperandHelper {
        /// <summary>
        /// Number of operands accepted
        /// </summary>
        public const int MaxOperands = 5; 

        /// <summary>
        /// String format used to determine the indexed Function block operand used to start an expression
        /// </summary>
        private const string IndexedFbStartAddressFormat = "{0}0.{1}";

        /// <summary>
        /// The read fb format
        /// </summary>
        private const string ReadFbFormat = "READ_FB({0}, {1})";

        /// <summary>
        /// The write fb format
        /// </summary>
        private const string WriteFbFormat = "WRITE_FB({0}, {1}, {2})";

        #region public Methods

        /// <summary>
        /// Determines whether if the left ladder state is invalid operands
        /// </summary>
        /// <param name="lvs">Validation state</param>
        /// <returns>
        ///   <c>true</c> if [is validation state left right invalid operands] [the specified lvs]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsInvalidOperands(this LadderValidationStates lvs) {
            // Covers both left-to-right and right-to-right operand incompatibility, and nothing
            // else.
            return lvs == LadderValidationStates.IncompatibleLeftRightOperands || 
                   lvs == LadderValidationStates.IncompatibleRightRightOperands;
        }

        /// <summary>
        /// Determines whether the specified lvs is invalid type.
        /// </summary>
        /// <param name="lvs">The LVS.</param>
        /// <returns>
        ///   <c>true</c> if the specified lvs is invalid type; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsInvalidType(this LadderValidationStates lvs) {
            // These states count as type problems for retry purposes. A single other state in the
            // list makes CanTheParserMakeATry return false.
            switch (lvs) {
                case LadderValidationStates.InvalidTypeLeftOperand:
                case LadderValidationStates.IncompatibleLeftRightOperands:
                case LadderValidationStates.IncompatibleRightRightOperands:
                case LadderValidationStates.ValueOutOfBounds:
                case LadderValidationStates.ValueOutOfBoundsAfterConversion:
                case LadderValidationStates.InvalidTypeOp2RightOperand:
                case LadderValidationStates.InvalidTypeOp3RightOperand:
                case LadderValidationStates.ExtentionWithIndexedFunctionBlockDetected:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines whether the parser can make a try fixing the rules.
        /// </summary>
        /// <param name="ruleResult">The rule result.</param>
        /// <returns>
        ///   <c>true</c> if this instance can make a try; otherwise, <c>false</c>.
        /// </returns>
        public static bool CanTheParserMakeATry(this List<RuleResult> ruleResult) {
            // Retry is offered only when every result comes from one rule: a single result, or
            // results whose Rule values are all equal. That rule must be a TruncRule or a
            // SwapArrRule, and every state must be a type-related one. An empty list has zero
            // distinct rules, so it returns false.
            if (ruleResult.Count == 1 || ruleResult.Select(m => m.Rule).Distinct().Count() == 1) {
                if (ruleResult.Any(r => r.Rule is TruncRule || r.Rule is SwapArrRule)) {
                    return ruleResult.All(r => IsInvalidType(r.State));
                }
            }

            // Reached when results span several rules, when no TruncRule or SwapArrRule is
            // involved, or when the list is empty.
            return false;
        }

        /// <summary>
        /// Expand a collection of strings with available operators into a list of Binary operators.
        /// </summary>
        /// <param name="instructions">The list of Strings to expand.</param>
        /// <param name="useSymbol">
        ///  Whether or not to use the symbol instead of the Guid on conversions.
        ///  This is controlled by the ladder type being used.
        ///  On Unity, since we have other ways of doing Guid replacement, we can expand the list by symbol (given the correct symbol replacement beforehand),
        ///  but on other ladder types, we have to expand with the Guid, and then later replace the Guid us symbol
        /// </param>
        /// <returns>
        /// A list of BinaryInstructions containing correct binary instructions
        /// </returns>
        public static List<BinaryInstruction> BuildBinaryInstructions(List<string> instructions, bool useSymbol) {
            // One BinaryInstruction per input string, in the same order. All of them share the
            // same useSymbol setting.
            return instructions.Select(instruction => new BinaryInstruction(instruction, useSymbol)).ToList();
        }


        /// <summary>
        /// Convert a collection of Binary instructions into a structured and symmetric expression.
        /// </summary>
        /// <param name="instructions">The instructions to convert.</param>
        /// <param name="useSymbols">if set to <c>true</c> uses symbols instead of guids.</param>
        /// <returns>
        /// A string containing a symmetric binary instructions, properly separated by parentheses
        /// </returns>
        public static string ToString(this List<BinaryInstruction> instructions, bool useSymbols) {
            if (instructions.Any()) {
                var builder = new Builder(useSymbols);
                // Each instruction is rendered with ToString(false), and the symbol-or-guid choice
                // is applied only through the Builder's useSymbols setting.
                return builder.BuildExpression(instructions.Select(inst => inst.ToString(false)).ToList(), true, null);
            }

            // An empty list yields an empty string rather than an empty parenthesized expression.
            return string.Empty;
        }

        /// <summary>
        /// Gets the addresses of all Descriptors used of a simple operand (found on Variable)
        /// </summary>
        /// <param name="expression">The expression (Variable, Memory, Etc.) </param>
        /// <param name="getEquivalentDescriptors">if set to <c>true</c> [get equivalent descriptors].</param>
        /// <returns>The list of addresses of Variables used within a Simple Operand</returns>
        public static IEnumerable<string> GetSimpleOperandAddressUsed(string expression, bool getEquivalentDescriptors) {
            // The result may contain duplicates. For example, a base variable listed again by the
            // range or by its equivalents is not removed.
            var returnStr       = new List<string>();
            var simple      = new SimpleOperand(expression);

            // Non-variable operands, such as constants, fall through and yield an empty list.
            // Types outside the three groups below do the same.
            if (simple.IsVariable) { // only variables can have indirect values.
                if (simple.OperandType == SimpleOperandType.MemoryWord || simple.OperandType == SimpleOperandType.MemoryWordBitExtraction 
                    || simple.OperandType == SimpleOperandType.MemoryDoubleWord || simple.OperandType == SimpleOperandType.MemoryDoubleBitExtraction 
                    || simple.OperandType == SimpleOperandType.MemoryFloatWord || simple.OperandType == SimpleOperandType.MemoryFloatBitExtraction) {
                    // add the simple variable
                    returnStr.Add(simple.Variable.BaseVariable);
                    if (getEquivalentDescriptors) {
                        returnStr.AddRange(DescriptorUsageHelper.GetEquivalentDescriptors(simple.Variable.BaseVariable));
                    }
                } else if (simple.OperandType == SimpleOperandType.MemoryWordRange || simple.OperandType == SimpleOperandType.MemoryDoubleWordRange 
                    || simple.OperandType == SimpleOperandType.MemoryFloatWordRange) {
                    // add the range of variables
                    returnStr.Add(simple.Variable.BaseVariable);
                    returnStr.AddRange(simple.Variable.GetVariablesInRange());
                    if (getEquivalentDescriptors) {
                        // Snapshot of the list, because adding to returnStr while enumerating it
                        // would throw. The snapshot includes the base variable and every variable
                        // in the range. Equivalents found here are not themselves expanded again.
                        List<string> equiOnes = returnStr.ToList();
                        foreach (var variable in equiOnes) {
                            returnStr.AddRange(DescriptorUsageHelper.GetEquivalentDescriptors(variable));
                        }
                    }
                } else if (simple.OperandType == SimpleOperandType.MemoryWordIndex || simple.OperandType == SimpleOperandType.MemoryDoubleWordIndex 
                    || simple.OperandType == SimpleOperandType.MemoryFloatWordIndex) {
                    // add the variable + the index var
                    returnStr.Add(simple.Variable.BaseVariable);
                    if (getEquivalentDescriptors) {
                        returnStr.AddRange(DescriptorUsageHelper.GetEquivalentDescriptors(simple.Variable.BaseVariable));
                    }
                    // The index is parsed as its own simple operand, and its addresses are
                    // appended after the base variable's. A nested indexed index recurses again.
                    returnStr.AddRange(GetSimpleOperandAddressUsed(simple.Variable.Index, getEquivalentDescriptors));
                }
            }

            return returnStr;
        }

        /// <summary>
        /// Generates the token for operation.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>
        /// An instance of UnaryInstructionTokenResult or BinaryInstructionTokenResult, based on whether the expression is unary or binary
        /// The instance contains a list of Unary/Binary instructions. Unary instructions have 1 element Intructions (use only the first element in the UnaryTokens property)
        /// and binary instructions have 3 elements (Left Operator Right). This elements can be then used to edit the expression, or change it based on what the user wants.
        ///
        /// Logically, between the aunary instruction's Arguments and the binary instructions LEFT OPERATOR elements, we will have valid SimpleOperandExpressions,
        /// following the format specified on PLCSimple.ProgramValidation.SimpleOperandEntities.RegularVariableRegex entity.
        /// </returns>
        public static InstructionTokenResult GenerateTokenForOperation(string expression) {
            var resultToken     = GenerateTokenStringListForOperation(expression);
            // The string result is either unary or binary. Any other type reaches the throw at the
            // end of this method.
            var resultUnary     = resultToken as UnaryInstructionResult;
            if (resultUnary != null) {
                var return1 = new UnaryInstructionTokenResult();
                if (resultUnary.Success) {
                    var resultAnalyzer = AnalyzeTokenList(expression, resultUnary.ArgumentTokens);
                    if (resultAnalyzer.Success) {
                        return1.Success = true;
                        return1.UnaryTokens.AddRange(resultAnalyzer.Tokens);
                        // Checks run in a fixed order: operator presence, then no comparison
                        // operator, then operand count. Only the first failure is reported, each
                        // time as a single error with Success reset to false.
                        if (!ContainsUnaryOperatorToken(return1.UnaryTokens)) {
                            return1.Success = false;
                            return1.Errors.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat });
                            return return1;
                        }
                        if (ContainsComparisonOperatorToken(return1.UnaryTokens)) {
                            return1.Success = false;
                            return1.Errors.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat });
                            return return1;
                        }

                        // Operand count is checked only after the format checks pass. A malformed
                        // expression therefore never reports the MaxOperands message.
                        if (OperandMaxReached(return1.UnaryTokens)) {
                            return1.Success = false;
                            return1.Errors.Add(new RuleResult {
                                State = LadderValidationStates.MultiOperandCustomMessage, 
                                Elements = new[] { string.Format(LocalizationResources.MultiOperandMaxOperandsExceeded, MaxOperands) }
                            });
                            return return1;
                        }

                        return return1;
                    } else {
                        // Analyzer errors are passed through unchanged, and Success keeps its
                        // default value.
                        return1.Errors.AddRange(resultAnalyzer.Errors);
                        return return1;
                    } 
                } else {
                    return1.Errors.AddRange(resultUnary.Errors);
                    return return1;
                }
            } else {
                var resultBinary    = resultToken as BinaryInstructionResult;
                
                if (resultBinary != null) {
                    var return2         = new BinaryInstructionTokenResult();
                    if (resultBinary.Success) {
                        var resultAnalyzer = AnalyzeTokenList(expression, resultBinary.RightTokens);
                        if (resultAnalyzer.Success) {
                            return2.Success = true;
                            return2.LeftToken = new OperandToken(resultBinary.LeftToken);
                            return2.OperationToken = BuildToken(resultBinary.OperationToken) as BinaryInstructionToken;
                            return2.RightTokens.AddRange(resultAnalyzer.Tokens);

                            // The left operand and the ":=" token are included so the operator
                            // check sees the whole assignment, not just the right side.
                            List<IToken> listToCheck = new List<IToken> { return2.LeftToken, return2.OperationToken };
                            listToCheck.AddRange(return2.RightTokens);

                            if (!ContainsBinaryOperatorToken(listToCheck)) {
                                return2.Success = false;
                                return2.Errors.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat });
                                return return2;
                            }
                            // An assignment whose right side contains a comparison operator is
                            // rejected as an operation format error.
                            if (ContainsComparisonOperatorToken(listToCheck)) {
                                return2.Success = false;
                                return2.Errors.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat });
                                return return2;
                            }

                            // Only the right-hand tokens count towards MaxOperands, because the
                            // left side is always a single operand.
                            if (OperandMaxReached(return2.RightTokens)) {
                                return2.Success = false;
                                return2.Errors.Add(new RuleResult {
                                    State = LadderValidationStates.MultiOperandCustomMessage,
                                    Elements = new[] { string.Format(LocalizationResources.MultiOperandMaxOperandsExceeded, MaxOperands) }
                                });
                                return return2;
                            }

                            return return2;
                        } else {
                            return2.Errors.AddRange(resultAnalyzer.Errors);
                            return return2;
                        } 
                    } else {
                        return2.Errors.AddRange(resultBinary.Errors);
                        return return2;
                    }
                } else throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Generates the token for operation.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>
        /// An instance of ComparisonInstructionTokenResult.
        /// The result contains LeftTokens COMPARISONOPERATOR RightTokens.
        /// Left and Right tokens are both Operand compatible, and the comparison operator are also Comparison operators.
        /// Logically, these tokens contain lists with Valid tokens, separated by Arithmetic tokens, and should be correctly separated by PRNTHESES.
        /// The format in which the Variables are found should be as specified in PLCSimple.ProgramValidation.SimpleOperandEntities.RegularVariableRegex
        /// or the inherited ProductVariableRegex entity.
        /// </returns>
        public static InstructionTokenResult GenerateTokenForComparison(string expression) {
            var resultToken     = GenerateTokenStringListForComparison(expression);
            var returnComp  = resultToken;
            // GenerateTokenStringListForComparison is expected to return a result. A null result
            // throws instead of returning errors.
            if (returnComp != null) {
                var return1     = new ComparisonInstructionTokenResult();
                if (returnComp.Success) {
                    var resultAnalyzer1 = AnalyzeTokenList(expression, returnComp.LeftTokens);
                    var resultAnalyzer2 = AnalyzeTokenList(expression, returnComp.RightTokens);
                    // Both sides must analyze successfully. If either fails, the errors from both
                    // sides are merged below, so one failing side may add none.
                    if (resultAnalyzer1.Success && resultAnalyzer2.Success) {
                        return1.Success = true;
                        return1.LeftTokens.AddRange(resultAnalyzer1.Tokens);
                        return1.ComparisonToken = BuildToken(returnComp.ComparisonToken) as BinaryInstructionToken;
                        return1.RightTokens.AddRange(resultAnalyzer2.Tokens);

                        // The comparison token is placed first, but the check covers both sides as
                        // well, so a comparison operator anywhere passes.
                        List<IToken> listToCheck = new List<IToken> { return1.ComparisonToken };
                        listToCheck.AddRange(return1.LeftTokens);
                        listToCheck.AddRange(return1.RightTokens);

                        if (!ContainsComparisonOperatorToken(listToCheck)) {
                            return1.Success = false;
                            return1.Errors.Add(new RuleResult { State = LadderValidationStates.InvalidComparisonFormat });
                            return return1;
                        }

                        // Each side is limited to MaxOperands separately. With MaxOperands = 5,
                        // five operands on the left and five on the right is still within the
                        // limit, provided OperandMaxReached accepts five.
                        if (OperandMaxReached(return1.LeftTokens) || OperandMaxReached(return1.RightTokens)) {
                            return1.Success = false;
                            return1.Errors.Add(new RuleResult {
                                State = LadderValidationStates.MultiOperandCustomMessage,
                                Elements = new[] { string.Format(LocalizationResources.MultiOperandMaxOperandsExceeded, MaxOperands) }
                            });
                            return return1;
                        }

                        return return1;
                    } else {
                        return1.Errors.AddRange(resultAnalyzer1.Errors);
                        return1.Errors.AddRange(resultAnalyzer2.Errors);
                        return return1;
                    } 
                } else {
                    return1.Errors.AddRange(returnComp.Errors);
                    return return1;
                }    
            } else throw new InvalidOperationException();
        }

        /// <summary>
        ///  Generate a list of instructions, and their arguments into Strings,
        ///  instead of generating them directly into tokens.
        /// </summary>
        /// <param name="expressionFull">The expression to expand (to parse).</param>
        /// <returns>
        /// A List of strings containing all of the OARG operations about to be done. For example:
        /// [A = B], [B + C], [C - D], [A % C], [D + A]
        /// Where each operation is an element on the list.
        /// After using this method, the elements on the collection can be further separated as a list of ITokens,
        /// which can be easier to combine into an actual operation.
        /// The list for Unary instructions has 1 element: the Unary instruction.
        /// The list for Binary operations has 3 elements: left operator operation (A + B) and the balance always containing a comparison operator.
        /// For example [A + C, C < D], where THE PLUS SUM would be the OP, And [C,<,D] would be the Expression
        /// </returns>
        public static InstructionResult GenerateTokenStringListForOperation(string expressionFull) {
            // Get in handle of all (sub)-instructions separated by ALIA:
            var twoChars    = expressionFull.ConvertTwoCharsIntoGuid(false);
            // The split runs on the converted instruction, not the raw text. RemoveEmptyEntries
            // drops empty pieces, so a leading or trailing ":=" does not produce an extra part.
            // One part means unary, two means assignment, and three or more is rejected below.
            var strs        = twoChars.Instruction.Split(new [] { ":=" }, StringSplitOptions.RemoveEmptyEntries);

            // Unary path. The whole converted instruction is passed to ManageExpression, and each
            // piece is converted back using the converted form from the same call.
            if (strs.Count() == 1) { // if no alias, a unary operation
                var return1 = new UnaryInstructionResult {Success = true};

                // Create symmetric expression from resulting string
                var expressionSymmetry  = twoChars.Instruction;

                // Convert converted text for subinstructions into list of tokens
                // Each individual result(token) contains the instructions with lia into {OP, Result}
                foreach (var sub in ManageExpression(expressionSymmetry)) {
                    return1.ArgumentTokens.Add(twoChars.ConvertedExpression.ConvertBackTwoCharsIntoGuid(sub));
                }
                
                return return1; // last return
            } else {
                if (strs.Count() == 2) {
                    // The operation token is always the literal ":=", since that is the only
                    // separator split on.
                    var return1         = new BinaryInstructionResult {Success = true, OperationToken = ":="};

                    // Convert strings into left and right hand side tokens
                    var expr1           = strs[0];
                    // The right-hand side comes from the converted text, so every sub-expression
                    // must go through ConvertBackTwoCharsIntoGuid before it is stored.
                    var expr2           = strs[1];

                    // Assume left trimmed alia as left operand
                    return1.LeftToken = expr1.Trim();

                    // Create symmetric expression from resulting string
                    var expressionSymmetry  = expr2;

                    // Convert converted text for subinstructions into list of tokens
                    // Each individual result(token) contains the instructions with lia into {OP, Result}
                    foreach (var sub in ManageExpression(expressionSymmetry)) {
                        var token = twoChars.ConvertedExpression.ConvertBackTwoCharsIntoGuid(sub);
                        return1.RightTokens.Add(token);
                    }

                    return return1; // last return
                } else {
                    // Two or more ":=" separators, e.g. "A := B := C", give three parts and end
                    // here with InvalidOperationFormat and no tokens.
                    var return1 = new BinaryInstructionResult {Success = false};
                    return1.Errors.Add(new RuleResult { State = LadderValidationStates.InvalidOperationFormat, Elements = null });
                    return return1;
                }
            }
        }


        #endregion
    }
}
