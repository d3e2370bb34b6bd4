/*
 * Turns ladder operation text into checked token sequences. GenerateTokenStringListForComparison
 * splits a comparison at its operator and breaks each side into string pieces with
 * ManageExpression. AnalyzeTokenList takes such a list of pieces and maps each one to a typed
 * token through BuildToken. It rejoins pieces that belong to one quoted string or one negative
 * number, then rejects unknown tokens and bracket errors before handing the tokens to
 * ManageTokenPriority. BuildToken and AnalyzeTokenList read ISoMachineBasicContext and
 * IInstructionValidatorManager from ServiceLocator.Current, which must be set up before they run.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Helpers
{
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Practices.ServiceLocation;

    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Results;
    using JaldeMex.Automation.SoMachineBasic.Business.OperationParser.Tokens;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
    using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models.Rules;
    using static JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Utils;
    using JaldeMex.Automation.SoMachineBasic.Common.CommonResources;
    using JaldeMex.Automation.SoMachineBasic.Entities;
    using JaldeMex.Automation.SoMachineBasic.Entities.Program;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects;
    using JaldeMex.Automation.SoMachineBasic.Entities.PLCObjects.FunctionBlocks;
    using JaldeMex.Automation.SoMachineBasic.Business.Helpers;

    /// <summary>
    /// Multi Operand helper.
    /// </summary>
    public static partial class MultiOperandHelper
    {
        /// <summary>
        /// Generates the token string list for comparison.
        /// </summary>
        /// <param name="expressionFull">The expression full.</param>
        /// <returns>Comparison instruction result.</returns>
        public static ComparisonInstructionResult GenerateTokenStringListForComparison(string expressionFull)
        {
            // The splitting below works on the converted text, and every piece found is turned
            // back with ConvertBackTwoCharsIntoGuid against the same ConvertedExpression, so
            // callers get the pieces in their original form.
            var workingExpression = expressionFull.ConvertTwoCharsIntoGuid(false);
            // Order matters here. The two-character operators are tried before "<", ">" and "=",
            // so "A <= B" splits on "<=" into "A " and " B" rather than on "<". ":=" is tried
            // before "=" so an assignment is caught instead of being split at "=" with a trailing
            // colon left over.
            var comparisonTokenList = new List<string>() { "<>", "<=", ">=", "<", ">", ":=", "=" };
            foreach (var token in comparisonTokenList)
            {
                string[] subexpressions = workingExpression.Instruction.Split(new[] { token }, System.StringSplitOptions.RemoveEmptyEntries);
                // Only an exact split into two non-empty parts counts. "A < B < C" gives three
                // parts on "<", so the loop moves on to the next operator; if none fits, the
                // method ends with InvalidComparisonFormat.
                if (subexpressions.Count() == 2)
                {
                    if (token == ":=")
                    {
                        // An assignment is not a comparison, so it fails at once instead of trying
                        // the operators after it.
                        return new ComparisonInstructionResult { Success = false, Errors = { new RuleResult { State = LadderValidationStates.InvalidComparisonFormat, Elements = null } } };
                    }
                    else
                    {
                        var result = new ComparisonInstructionResult
                        {
                            Success = true, 
                            ComparisonToken = token
                        };
                        string leftOperand = subexpressions[0];
                        string rightOperand = subexpressions[1];

                        // Each side is tokenized separately with ManageExpression, and each token
                        // list keeps the order produced there.
                        foreach (string tok in MultiOperandHelper.ManageExpression(leftOperand))
                        {
                            result.LeftTokens.Add(workingExpression.ConvertedExpression.ConvertBackTwoCharsIntoGuid(tok));
                        }

                        foreach (string tok in MultiOperandHelper.ManageExpression(rightOperand))
                        {
                            result.RightTokens.Add(workingExpression.ConvertedExpression.ConvertBackTwoCharsIntoGuid(tok));
                        }

                        return result;
                    }
                }
            }

            return new ComparisonInstructionResult { Success = false, Errors = { new RuleResult { State = LadderValidationStates.InvalidComparisonFormat, Elements = null } } };
        }

       
        /// <summary>
        /// Analyzes the token list.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="tokensList">The tokens list.</param>
        /// <returns>Token analyze result.</returns>
        public static TokenParseResult AnalyzeTokenList(string expression, IList<string> tokensList)
        {
            IList<IToken> tokens = new List<IToken>();

            // i is also advanced inside the body when several raw pieces are merged into one
            // token, so one pass can consume up to four pieces.
            for (int i = 0; i < tokensList.Count; i++)
            {
                var item = tokensList[i];
                IToken prevToken = null;
                if (i > 0)
                {
                    // prevToken is built from the raw previous piece, not from the last entry of
                    // tokens, which may already be a merged token.
                    prevToken = MultiOperandHelper.BuildToken(tokensList[i - 1]);
                }

                IToken currentToken = MultiOperandHelper.BuildToken(item);

                // Check if it's a quote issue
                if (i > 0 && (currentToken.Expression.Equals(")") || currentToken.Expression.Equals("(")))
                {
                    // Counts the pieces before position i that open a quote without also closing
                    // it. An odd count means this bracket sits inside an open string literal
                    // rather than being a real bracket.
                    var reducedArray = tokensList.Where((token, index) => index < i).Where(tk => tk.StartsWith("\""));
                    var openingQuotes = reducedArray.Count(tk => !tk.EndsWith("\""));

                    if (openingQuotes % 2 != 0)
                    {
                        // Rebuilds the literal from the previous raw piece, this bracket and the
                        // following pieces up to the first one ending with a quote. The result
                        // overwrites the last emitted token. For pieces "A, ( and B" the three are
                        // joined into one operand that replaces the token built from "A.
                        var subResultOperand = tokensList[i - 1] + currentToken.Expression;
                        bool tokenStringParsed = false;
                        int k = 0;
                        if (i + 1 <= tokensList.Count - 1)
                        {
                            k = i + 1;
                            for (; k < tokensList.Count; k++)
                            {
                                subResultOperand += MultiOperandHelper.BuildToken(tokensList[k]);
                                if (tokensList[k].EndsWith("\""))
                                {
                                    tokens[tokens.Count - 1] = MultiOperandHelper.BuildToken(subResultOperand);
                                    tokenStringParsed = true;
                                    break;
                                }
                            }
                        }

                        // If no closing piece is found, tokens is left unchanged and the bracket
                        // falls through to normal handling below.
                        if (tokenStringParsed)
                        {
                            if (k > tokensList.Count - 1)
                            {
                                continue;
                            }
                            else
                            {
                                // Setting i to k lets the loop's own increment resume right after
                                // the closing-quote piece.
                                i = k;
                                continue;
                            }
                        }
                    }
                }

                IToken nextToken = null;
                if (i + 1 < tokensList.Count)
                {
                    nextToken = MultiOperandHelper.BuildToken(tokensList[i + 1]);
                }

                // Looking ahead up to three pieces lets the string rules below recognize a literal
                // split across three or four raw pieces.
                IToken nextPlusOneToken = null; // We need an ugly variant for now because the string tokens and negative operands
                if (i + 2 < tokensList.Count)
                {
                    nextPlusOneToken = MultiOperandHelper.BuildToken(tokensList[i + 2]);
                }

                IToken nextPlusTwoToken = null; // We need an ugly variant for now because the string tokens and negative operands
                if (i + 3 < tokensList.Count)
                {
                    nextPlusTwoToken = MultiOperandHelper.BuildToken(tokensList[i + 3]);
                }

                bool tokenParsed = false;

                // Normal flow are Substraction Operator with right operand positive number
                if (currentToken.TokenType == TokenType.BinaryExpressionOperator && currentToken.Expression == "-" && nextToken != null && nextToken.TokenType == TokenType.Operand && OperandTypeHelpers.IsNumber(nextToken.Expression))
                {
                    // Special flow All the operators following by a negative operand must be seen as this not as Substraction.
                    if (prevToken == null || prevToken.TokenType == TokenType.BinaryExpressionOperator || tokens.Last().TokenType == TokenType.LeftBracket || tokens.Last().TokenType == TokenType.Comma)
                    {
                        // A "-" followed by a number is read as a sign rather than as subtraction
                        // when it opens the list, follows another binary operator, or follows "("
                        // or ",". So "(", "-", "5" yield "(" and operand "-5", while "A", "-", "5"
                        // stay a subtraction. The i++ skips the number piece that was just
                        // absorbed.
                        tokens.Add(new OperandToken(currentToken.Expression + nextToken.Expression));
                        tokenParsed = true;

                        // Skip next token, because we have just treated it.
                        i++;
                    }
                }
                else if (currentToken.TokenType == TokenType.Operand
                    && !currentToken.IsValid
                    && currentToken.Expression.StartsWith("\"")
                    && nextToken != null)
                {
                    // A quoted literal split into three pieces (the opening piece, any middle
                    // piece and the closing piece) is joined into one operand, and i skips the two
                    // absorbed pieces.
                    if (nextPlusOneToken != null
                        && nextPlusOneToken.TokenType == TokenType.Operand
                        && !nextPlusOneToken.IsValid
                        && nextPlusOneToken.Expression.EndsWith("\""))
                    {
                        tokens.Add(new OperandToken(currentToken.ToString() + nextToken.ToString() + nextPlusOneToken.ToString()));
                        tokenParsed = true;
                        i = i + 2;
                    }
                    else if (nextPlusOneToken != null
                        && nextPlusOneToken.TokenType == TokenType.BinaryExpressionOperator
                        && nextPlusTwoToken != null
                        && nextPlusTwoToken.TokenType == TokenType.Operand
                        && !nextPlusTwoToken.IsValid
                        && nextPlusTwoToken.Expression.EndsWith("\""))
                    {
                        // In the second shape, the third piece is a binary operator and the fourth
                        // closes the quote, as in a literal whose text contains an operator. The
                        // four pieces become one operand and i moves past three of them.
                        tokens.Add(new OperandToken(currentToken.ToString() + nextToken.ToString() + nextPlusOneToken.ToString() + nextPlusTwoToken.ToString()));
                        tokenParsed = true;
                        i = i + 3;
                    }
                }

                if (!tokenParsed)
                {
                    // Pieces not absorbed by any rule are kept exactly as BuildToken produced
                    // them.
                    tokens.Add(currentToken);
                } 
            }

            // A lone symbol operand is resolved through the PLC object context. If it addresses a
            // Pid block, the list is replaced by the PID unary operator followed by the block's
            // index, so a symbol naming a Pid with Index 2 becomes PID then operand "2".
            if (tokens.Count == 1)
            {
                OperandToken firstToken = tokens.First() as OperandToken;
                if (firstToken != null && firstToken.SimpleOperand.OperandType == SimpleOperandType.Symbol)
                {
                    var operand = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetAddress(firstToken.Expression);
                    var plcObject = ServiceLocator.Current.GetInstance<ISoMachineBasicContext>().PlcObjects.GetPlcObject(operand, false, true);
                    if (plcObject != null)
                    {
                        Pid pidObject = plcObject as Pid;
                        if (pidObject != null)
                        {
                            tokens.Clear();
                            tokens.Add(new UnaryExpressionToken(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().UnaryExpressions.First(b => b.Key.UnaryExpressionOperator == UnaryExpressionOperator.Pid).Key));
                            tokens.Add(new OperandToken(pidObject.Index.ToString()));
                        }
                    }
                }
            }

            // Each invalid token gives its own error entry, so all unknown pieces are reported
            // together and no further checks run.
            IList<IToken> invalidSubExpAndTokens = MultiOperandHelper.GetInvalidToken(tokens);
            if (invalidSubExpAndTokens.Any())
            {
                var erroredParsedToken = new TokenParseResult { Success = false };

                foreach (var notMatchToken in invalidSubExpAndTokens)
                {
                    erroredParsedToken.Errors.Add(new RuleResult
                    {
                        State = LadderValidationStates.MultiOperandCustomMessage,
                        Elements = new[] { string.Format(LocalizationResources.MultiOperandUnexpectedToken, notMatchToken.ToString()) }
                    });
                }

                return erroredParsedToken;
            }

            // Bracket balance is checked before function parentheses, and only the first check
            // that fails is reported.
            var tokenializer = new Tokenizer(tokens.ToList());

            // Now we can connect to the validation Engine.
            if (MultiOperandHelper.BracketIssue(tokenializer))
            {
                var erroredParsedToken = new TokenParseResult { Success = false };
                erroredParsedToken.Errors.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { LocalizationResources.MultiOperandTooMuchBrackets } });

                return erroredParsedToken;
            }

            // A new Tokenizer over the same token list is built for this check instead of reusing
            // the one passed to BracketIssue.
            var wrongToken = MultiOperandHelper.FunctionBracketIssue(new Tokenizer(tokens.ToList()));
            if (wrongToken != null)
            {
                var erroredParsedToken = new TokenParseResult { Success = false };
                erroredParsedToken.Errors.Add(new RuleResult { State = LadderValidationStates.MultiOperandCustomMessage, Elements = new[] { string.Format(LocalizationResources.MultiOperandMissingFunctionParenthesis, wrongToken.Expression) } });

                return erroredParsedToken;
            }

            // Only a list that passed every check above reaches ManageTokenPriority, and its
            // result is returned as is.
            return MultiOperandHelper.ManageTokenPriority(tokens);
        }

        /// <summary>
        /// Builds the token.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns>Basic token.</returns>
        public static IToken BuildToken(string token)
        {
            // Punctuation is matched exactly before any name lookup.
            if (token == "(")
            {
                return new LeftBracketToken();
            }

            if (token == ")")
            {
                return new RightBracketToken();
            }

            if (token == ",")
            {
                return new CommaToken();
            }

            // Names are compared with the uppercased piece, so input matching ignores case. Binary
            // expressions are searched first, then unary expressions, then binary instructions, so
            // a name present in more than one table takes the first kind found. Anything else
            // becomes an operand, whose validity is checked later through IsValid.
            if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().BinaryExpressions.Any(b => b.Key.Name.Equals(token.ToUpperInvariant())))
            {
                return new BinaryExpressionToken(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().BinaryExpressions.First(b => b.Key.Name.Equals(token.ToUpperInvariant())).Key);
            }

            if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().UnaryExpressions.Any(b => b.Key.Name.Equals(token.ToUpperInvariant())))
            {
                return new UnaryExpressionToken(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().UnaryExpressions.First(b => b.Key.Name.Equals(token.ToUpperInvariant())).Key);
            }

            if (ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().BinaryInstructions.Any(b => b.Key.Name.Equals(token.ToUpperInvariant())))
            {
                return new BinaryInstructionToken(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>().BinaryInstructions.First(b => b.Key.Name.Equals(token.ToUpperInvariant())).Key);
            }

            return new OperandToken(token);
        }

        /// <summary>
        /// Gets the invalid token and subexpression.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns>List of invalid itoken and subexpression.</returns>
        public static IList<IToken> GetInvalidToken(IList<IToken> tokens)
        {
            // Returns a new list, which is empty when every token is valid.
            return tokens.Where(t => !t.IsValid).ToList();
        }

        /// <summary>
        /// Manages the expression.
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <returns>Tokenized expression.</returns>
        public static List<string> ManageExpression(string expression)
        {
            // Pieces from TokenRegex are trimmed and empty ones dropped before the merge pass.
            var pieces = TokenRegex.Split(expression).Select(t => t.Trim()).Where(t => !string.IsNullOrEmpty(t)).ToList();
            var finalPieces = new List<string>();
            var tempPieces = new List<string>();

            for (int i = 0; i < pieces.Count; i++)
            {
                var piece = pieces[i];

                if (!string.IsNullOrEmpty(piece))
                {
                    // A name with a trailing comma is split into the name and a separate ","
                    // piece. This check comes before the bracket checks.
                    if (piece.Length > 1 && piece.EndsWith(","))
                    {
                        finalPieces.Add(piece.Substring(0, piece.Length - 1));
                        finalPieces.Add(",");
                    }
                    else if (piece.StartsWith("[") && i > 0)
                    {
                        // An indexer opening after a name pulls that name back out of finalPieces
                        // and starts collecting. For example, "%MW0" then "[2]" become "%MW0[2]"
                        // at once, because the same piece also closes.
                        finalPieces.RemoveAt(finalPieces.Count - 1);
                        tempPieces.Add(pieces[i - 1]);
                        tempPieces.Add(pieces[i]);

                        if (piece.EndsWith("]"))
                        {
                            finalPieces.Add(tempPieces.Aggregate((m, n) => { return m + n; }));
                            tempPieces.Clear();
                        }
                    }
                    else if (piece.EndsWith("]"))
                    {
                        // A closing piece ends the collection, and the collected pieces are joined
                        // with no spaces between them. For example, "%MW", "[%MW1", "+", "2]"
                        // become "%MW[%MW1+2]".
                        tempPieces.Add(pieces[i]);
                        finalPieces.Add(tempPieces.Aggregate((m, n) => { return m + n; }));
                        tempPieces.Clear();
                    }
                    else if (tempPieces.Any())
                    {
                        // While an indexer is open, pieces go to tempPieces instead of
                        // finalPieces.
                        tempPieces.Add(piece);
                    }
                    else
                    {
                        finalPieces.Add(piece);
                    }
                }
            }

            return finalPieces;
        }
    }
}
