/*
 * Base for operator descriptions that turn an operator name, a BaseOperatorType and an argument
 * count into text patterns. StringFormat gives a composite-format template for writing the
 * operator, HasCorrectFormat tests whether an expression has that shape, and GetParameters pulls
 * the trimmed operand texts out of a matching expression. Both of the last two build their regular
 * expressions on every call, matching case-insensitively and culture-invariantly. An operand is
 * either a double-quoted run of 2 to 510 ASCII characters or a run of word, digit and a few
 * punctuation characters. HasCorrectFormat can require non-empty operands, while GetParameters
 * always allows empty ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Escapes;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities
{
    /// <summary>
    /// Definition of base operator entity (abstract class)
    /// </summary>
    public abstract class BaseOperatorEntity : IBaseOperatorEntity
    {
        #region private fields

        /// <summary>
        /// Quoted operand: a double quote, 2 to 510 characters in the ASCII range, then a closing
        /// double quote.
        /// </summary>
        private const string TwoCharsOrStringsOperand = "\"[\x00-\x7F]{2,510}\"";
        /// <summary>
        /// One character of a plain operand; the verbatim string's doubled quotes put a double
        /// quote in the class, and the comma is included too, so commas between arguments are split
        /// by backtracking.
        /// </summary>
        private const string GlobalOperand = @"[""""\w\d\.%\[\]:\#\-\+\,]";
        /// <summary>
        /// Used when strict is false: the plain form may be zero characters long, so "F()" matches
        /// a one-argument pattern.
        /// </summary>
        private const string EmptyOperand = TwoCharsOrStringsOperand + "|" + GlobalOperand + "*"; // empty operand allowed
        /// <summary>
        /// Used when strict is true: the plain form needs at least one character.
        /// </summary>
        private const string NotEmptyOperand = TwoCharsOrStringsOperand + "|" + GlobalOperand + "+"; // empty operand not allowed

        /// <summary>
        /// Set only through the four-argument constructor; it changes how the name is matched for
        /// OperatorWithLeftAndRightOperand.
        /// </summary>
        private readonly bool _escape;

        #endregion

        #region constructors

        /// <summary>
        /// base operator entity constructor (functions)
        /// </summary>
        /// <param name="name">name of the operator</param>
        /// <param name="baseOperatorType">the type of the operator</param>
        /// <param name="argumentCount">number of argument of the operator</param>
        protected BaseOperatorEntity(string name, BaseOperatorType baseOperatorType, int argumentCount) : this(name, baseOperatorType, argumentCount, false) { }
        
        /// <summary>
        /// base operator entity constructor (functions, binary expressions)
        /// </summary>
        /// <param name="name">name of the operator</param>
        /// <param name="baseOperatorType">the type of the operator</param>
        /// <param name="argumentCount">number of argument of the operator</param>
        /// <param name="escape">indicator of escape needed</param>
        protected BaseOperatorEntity(string name, BaseOperatorType baseOperatorType, int argumentCount, bool escape)
        {
            this.Name = name;
            this.IsSingleOperator = false;
            this.IsNotSingleOperator = false;
            // Only these four types describe a function-like operator; BasicOperator is the one
            // type left out.
            this.IsFunctionOperator = (baseOperatorType == BaseOperatorType.FunctionWithParenthesis || baseOperatorType == BaseOperatorType.FunctionWithoutParenthesis  ||
                                       baseOperatorType == BaseOperatorType.OperatorWithLeftAndRightOperand || baseOperatorType == BaseOperatorType.Exchange);
            this.BaseOperatorType = baseOperatorType;
            this._escape = escape;
            this.ArgumentCount = argumentCount;
        }

        /// <summary>
        /// base operator entity constructor (binary expressions)
        /// </summary>
        /// <param name="name">name of the operator</param>
        /// <param name="single">indicator that the operator needs a single argument</param>
        protected BaseOperatorEntity(string name, bool single)
        {
            this.Name = name;
            this.IsSingleOperator = single;
            this.IsNotSingleOperator = !single;
            this.IsFunctionOperator = false;
            this.BaseOperatorType = BaseOperatorType.BasicOperator;
            this._escape = false;
            // The single/not-single constructor always makes a BasicOperator with no argument
            // count, and HasCorrectFormat and GetParameters give false and an empty array for that
            // type.
            this.ArgumentCount = -1;
        }
        #endregion


        #region abstract methods

        /// <summary>
        /// Get operator's name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// True for function-with-or-without-parenthesis, left-and-right-operand and exchange
        /// operators, set in the constructor.
        /// </summary>
        public bool IsFunctionOperator
        {
            get;
            private set;
        }
        /// <summary>
        /// True only when built by the name-and-single constructor with single set; the
        /// three-argument constructors leave both flags false.
        /// </summary>
        public bool IsSingleOperator
        {
            get;
            private set;
        }
        public bool IsNotSingleOperator
        {
            get;
            private set;
        }
        public BaseOperatorType BaseOperatorType { get; set; }


        public int ArgumentCount { get; private set; }
        /// <summary>
        /// Returns the format of the operator.
        /// {0} operator name
        /// {1} first operand between {OPERAND} and ()
        /// {2} second operand between {OPERAND} and ()
        /// </summary>
        /// <returns>string format</returns>
        public string StringFormat()
        {
            // Index {0} is always the name and operands start at {1}, matching the order
            // GetParameters returns for most types.
            switch (this.BaseOperatorType)
            {
                case BaseOperatorType.OperatorWithLeftAndRightOperand:
                    return @"{1} {0} {2}";

                case BaseOperatorType.FunctionWithoutParenthesis:
                    // Only a one-argument form has a template without parentheses; any other count
                    // throws.
                    if (this.ArgumentCount != 1)
                    {
                        throw new InvalidOperationException();
                    }

                    return @"{0} {1}";

                case BaseOperatorType.FunctionWithParenthesis:
                    List<string> args = new List<string>();
                    // For ArgumentCount 3 this gives "{0}({1}, {2}, {3})"; a count of 0 or -1
                    // gives "{0}()".
                    for (int i = 0; i < this.ArgumentCount; i++)
                    {
                        args.Add("{" + (i + 1) + "}");
                    }
                    return @"{0}(" + string.Join(", ", args) + ")";

                case BaseOperatorType.Exchange:
                  return @"{0} {1}";

                default:
                    // BasicOperator, and any type not listed, has no template and yields an empty
                    // string.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Detect if the expression is like that StringFormatted and check non Empty operand
        /// </summary>
        /// <param name="expression">the expression to test</param>
        /// <param name="strict">determines if empty operands are permitted</param>
        /// <returns>true or false if the expression match</returns>
        public bool HasCorrectFormat(string expression, bool strict = true)
        {
            // Every operand slot below uses this alternative, so strict decides for all operands
            // at once whether an empty plain operand is accepted.
            string oneOrMoreChars = strict ? NotEmptyOperand : EmptyOperand;
            switch (this.BaseOperatorType)
            {
                case BaseOperatorType.BasicOperator:
                {
                    return false;
                }

                case BaseOperatorType.FunctionWithoutParenthesis:
                {
                    if (this.ArgumentCount == 1)
                    {
                        var reg = new System.Text.RegularExpressions.Regex(@"^\s*(" + this.Name + @")\s*(" + oneOrMoreChars + ")\\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                        return reg.IsMatch(expression);
                    }
                    // A FunctionWithoutParenthesis operator is only supported with exactly one
                    // argument; any other count throws.
                    throw new InvalidOperationException("Cannot occurs ? ....");
                }

                case BaseOperatorType.FunctionWithParenthesis:
                    var regionParmList = new List<string>();
                    string regionsParms;
                    if (this.ArgumentCount >= 1)
                    {
                        for (int i = 0; i < this.ArgumentCount; i++)
                        {
                            // One group per argument, joined with escaped commas; for two
                            // arguments the pattern reads Name( op , op ) with optional spaces.
                            regionParmList.Add(@"\s*(" + oneOrMoreChars + @")\s*");
                        }

                        regionsParms = string.Join(@"\,", regionParmList);
                    }
                    else
                    {
                        // With no positive argument count only the name followed by empty
                        // parentheses matches.
                        regionsParms = @"\s*";
                    }

                    string regionPattern = @"^\s*(" + this.Name + @")\s*\(" + regionsParms + @"\)\s*$";


                    var regionParm = new System.Text.RegularExpressions.Regex(regionPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    return regionParm.IsMatch(expression);

                case BaseOperatorType.OperatorWithLeftAndRightOperand:
                {
                    // With _escape the name is matched literally through Regex.Escape; without it
                    // the name is used as pattern text.
                    if (this._escape)
                    {
                        var req = new System.Text.RegularExpressions.Regex(@"^\s*(" + oneOrMoreChars + @")\s*(" + System.Text.RegularExpressions.Regex.Escape(this.Name) + @")\s*(" + oneOrMoreChars + @")\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                        return req.IsMatch(expression);
                    }
                    else
                    {
                        var req = new System.Text.RegularExpressions.Regex(@"^\s*(" + oneOrMoreChars + @")\s*(" + this.Name + @")\s*(" + oneOrMoreChars + @")\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                        return req.IsMatch(expression);
                    }
                }
                case BaseOperatorType.Exchange:
                {
                    // Exchange puts the name before its single operand, like
                    // FunctionWithoutParenthesis but without the one-argument check.
                    var req = new System.Text.RegularExpressions.Regex(@"^\s*(" + this.Name + @")\s*(" + oneOrMoreChars + @")\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    return req.IsMatch(expression);
                }

                default:
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Parse the expression and get the parameters given to the function.
        /// The BaseOperatorType must be OperatorWithLeftAndRightOperand, FunctionWithParenthesis, FunctionWithoutParenthesis or Exchange
        /// </summary>
        /// <param name="expression">the expression to parse</param>
        /// <returns>function parameters in the expression</returns>
        public string[] GetParameters(string expression)
        {
            switch (this.BaseOperatorType)
            {
                case BaseOperatorType.FunctionWithParenthesis:
                {
                    var regionParmList = new List<string>();
                    string regionsParms;
                    if (this.ArgumentCount >= 1)
                    {
                        for (int i = 0; i < this.ArgumentCount; i++)
                        {
                            // Always uses the empty-allowed operand form, so an expression can
                            // pass here even if HasCorrectFormat in strict mode would reject it.
                            regionParmList.Add(@"\s*(" + TwoCharsOrStringsOperand + @"|" + GlobalOperand + @"*)\s*");
                        }

                        regionsParms = string.Join(@"\,", regionParmList);
                    }
                    else
                    {
                        regionsParms = @"\s*";
                    }

                    string regionPattern = @"^\s*(" + this.Name + @")\s*\(" + regionsParms + @"\)\s*$";


                    var reg = System.Text.RegularExpressions.Regex.Match(expression, regionPattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    if (reg.Success)
                    {
                        List<string> retour = new List<string>();
                        // Group 1 holds the name, so arguments start at group 2. Because the first
                        // operand is greedy and commas are operand characters, "F(a,b,c)" with two
                        // arguments yields "a,b" and "c".
                        for (int i = 2; i < reg.Groups.Count; i++)
                        {
                            retour.Add(reg.Groups[i].Value.Trim());
                        }
                        return retour.ToArray();
                    }
                    // A non-matching expression falls out of the switch and returns an empty
                    // array, the same result as BasicOperator.
                    break;
                }

                case BaseOperatorType.FunctionWithoutParenthesis:
                {
                    var req = System.Text.RegularExpressions.Regex.Match(expression, @"^\s*(" + this.Name + @")\s*(" + TwoCharsOrStringsOperand + @"|" + GlobalOperand + @"*)\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    if (req.Success)
                    {
                        return new string[] { req.Groups[2].Value.Trim() };
                    }
                    break;
                }

                case BaseOperatorType.OperatorWithLeftAndRightOperand:
                {
                    if (this._escape)
                    {
                        // Before matching, the expression is passed through EscapeManager together
                        // with the name; the name itself is always escaped in the pattern below.
                        expression = EscapeManager.Instance.Escape(expression, Name);
                    }
                    var req = System.Text.RegularExpressions.Regex.Match(expression, @"^\s*(" + TwoCharsOrStringsOperand + @"|" + GlobalOperand + @"*)\s*(" + System.Text.RegularExpressions.Regex.Escape(this.Name) + @")\s*(" + TwoCharsOrStringsOperand + @"|" + GlobalOperand + @"*)\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    if (req.Success)
                    {
                        // Groups 1 and 3 are the left and right operands; group 2 is the operator
                        // name.
                        return new string[] { req.Groups[1].Value.Trim(), req.Groups[3].Value.Trim() };
                    }
                    break;
                }
                case BaseOperatorType.Exchange:
                {
                    var req = System.Text.RegularExpressions.Regex.Match(expression, @"^\s*(" + this.Name + @")\s*(" + TwoCharsOrStringsOperand + @"|" + GlobalOperand + @"*)\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
                    if (req.Success)
                    {
                        // The operand comes first and the name second, so "NAME x" yields {"x",
                        // "NAME"}.
                        return new string[] { req.Groups[2].Value.Trim(), req.Groups[1].Value.Trim() };
                    }
                    break;
                }
                case BaseOperatorType.BasicOperator:
                {
                    return new string[0];
                }

                default:
                {
                    // Types outside the handled set throw rather than return an empty array.
                    throw new NotImplementedException();
                }
            }
            return new string[0];
        }

        #endregion
    }
}
