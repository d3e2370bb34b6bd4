/*
 * Parses one instruction text into either a unary form with a single ComposedOperand, or a binary
 * form with an operator and left and right ComposedOperands, and renders it back as text or
 * tokens. The constructor fixes the form once. It first checks for a PLC symbol whose address
 * contains PID, then for a leading unary keyword, then splits the text on comparison and
 * assignment characters. Operands come from ComposedOperand.ParseOperand with the same validator
 * manager. Only the unary-keyword path and binary paths that find an operator hand the finished
 * instance to the manager's optimization engine. The validity properties, ToString and ToList all
 * read the fields set there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Entities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    public class BinaryInstruction
    {

       
        /// <summary>
        /// Supplies the unary keyword table, the context for operand parsing and the optimization
        /// engine; it is injected, or taken from the ServiceLocator by the shorter constructor.
        /// </summary>
        private readonly IInstructionValidatorManager _instructionValidatorManager;

        #region Properties



        /// <summary>
        /// Only exposed through UseSymbols; rendering takes its own useSymbol argument instead.
        /// </summary>
        private readonly bool _useSymbols;
        public bool IsBinary
        {
            get
            {
                return _isBinary;
            }
        }

        public bool UseSymbols
        {
            get
            {
                return _useSymbols;
            }
        }

        /// <summary>
        /// A valid unary instruction renders as its operand's text, and a valid binary one as left,
        /// operator symbol and right separated by single spaces. Anything else renders as the raw
        /// expression, with null turned into an empty string.
        /// </summary>
        public string ToString(bool useSymbol)
        {
            if (IsValidUnaryInstruction)
                return _singleOperand.ToString(useSymbol);
            if (IsValidBinaryInstruction)
                return string.Format(CultureInfo.CurrentCulture, "{0} {1} {2}", _leftOperand.ToString(useSymbol), GetBinaryOperatorSymbol(), _rightOperand.ToString(useSymbol));
            return string.IsNullOrEmpty(_expression) ? string.Empty : _expression;
        }

        /// <summary>
        /// Same three cases as ToString, but as tokens: operands always give their symbol form
        /// (true) whatever UseSymbols holds, and an unparsed instance yields the raw expression as
        /// one token, or an empty list.
        /// </summary>
        public List<string> ToList()
        {
            if (IsValidUnaryInstruction)
                return _singleOperand.ToList(true);
            if (IsValidBinaryInstruction)
            {
                var list = new List<string>();
                list.AddRange(_leftOperand.ToList(true));
                list.Add(GetBinaryOperatorSymbol());
                list.AddRange(_rightOperand.ToList(true));
                return list;
            }

            if (!string.IsNullOrEmpty(_expression))
                return new List<string>() { _expression };
            return new List<string>();

        }

        public bool IsValidBinaryInstruction
        {
            get
            {
                // A left operand that is itself an expression is refused here, while the right one
                // may be an expression.
                return _binaryInstructionOperator != BinaryInstructionOperator.None && _leftOperand != null
                       && _rightOperand != null && _leftOperand.IsValid && _rightOperand.IsValid &&
                       !_leftOperand.IsExpression && _isBinary;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a valid comparaison.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is a valid comparaison; otherwise, <c>false</c>.
        /// </value>
        public bool IsValidComparison
        {
            get
            {
                // Also excludes assignment and expressions on either side, so an assignment with
                // an expression on the right can be a valid binary instruction but never a valid
                // comparison.
                return IsValidBinaryInstruction && _binaryInstructionOperator != BinaryInstructionOperator.Sets &&
                       !_leftOperand.IsExpression && !_rightOperand.IsExpression;
            }
        }


        /// <summary>
        /// Gets a value indicating whether this instance is a valid unary instruction.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is a valid unary instruction; otherwise, <c>false</c>.
        /// </value>
        public bool IsValidUnaryInstruction
        {
            get
            {
                // True only after the PID or unary-keyword path cleared _isBinary and the single
                // operand parsed as valid.
                return _unaryInstructionOperator != UnaryInstructionOperator.None && _singleOperand != null &&
                       _singleOperand.IsValid && !_isBinary;
            }
        }



        #endregion

        /// <summary>
        /// Resolves the validator manager from the global ServiceLocator, which must be configured
        /// before this constructor runs.
        /// </summary>
        public BinaryInstruction(string expression, bool useSymbols = false, bool isParsing = true) : this(ServiceLocator.Current.GetInstance<IInstructionValidatorManager>(), expression, useSymbols, isParsing)
        {
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryInstruction"/> class with specific expression validation
        /// </summary>
        /// <param name="instructionValidatorManager"> The specific expression validation</param>
        /// <param name="expression">The expression.</param>
        /// <param name="useSymbols">if set to <c>true</c> [use symbols].</param>
        /// <param name="isParsing">if set to <c>false</c>, the expression is only kept as written, not parsed into operands.</param>
        public BinaryInstruction(IInstructionValidatorManager instructionValidatorManager, string expression, bool useSymbols = false, bool isParsing = true)
        {
            _instructionValidatorManager = instructionValidatorManager;
            _expression = expression;
            _useSymbols = useSymbols;

            // Starts as an unrecognised binary instruction; only the unary paths below clear
            // _isBinary.
            _isBinary = true;
            _binaryInstructionOperator = BinaryInstructionOperator.None;
            _unaryInstructionOperator = UnaryInstructionOperator.None;

            // Empty input, or an expression kept without parsing, leaves the instance with no
            // operator, so it is neither valid binary nor valid unary.
            if (string.IsNullOrEmpty(expression) || !isParsing)
            {
                return;
            }

            // A name known to the PLC object table whose address contains PID becomes a unary PID
            // call. Its operand is parsed from the address rather than the name, and the
            // optimization engine is skipped.
            if (SoMachineBasicContext.Instance.PlcObjects.ContainsSymbol(expression))
            {
                var strAddr = SoMachineBasicContext.Instance.PlcObjects.GetAddress(expression);
                if (strAddr.Contains("PID"))
                {
                    _unaryInstructionOperator = UnaryInstructionOperator.Pid;
                    _isBinary = false;
                    _singleOperand = ComposedOperand.ParseOperand(_instructionValidatorManager, strAddr);
                    return;
                }
            }
            // A leading unary keyword makes the whole expression, keyword included, the single
            // operand.
            _unaryInstructionOperator = GetUnaryOperator();
            if (_unaryInstructionOperator != UnaryInstructionOperator.None)
            {
                _isBinary = false;
                _singleOperand = ComposedOperand.ParseOperand(_instructionValidatorManager, expression);
            }
            else
            {
                // The lambda puts a space after each '!' and splits on '<', '>', '=' and ':='.
                // Split uses the first separator matching at each position, so "A<=B" becomes "A",
                // "" and "B", as does "A<>B", while "A<B" and "A:=B" give two parts. The part
                // count thus tells two-character operators from single ones.
                string[] parts = Utils.ApplyActionOnString(expression,
                    str => str.Replace("!", "! ").Split(new[] { "<", ">", "=", ":=" }, StringSplitOptions.None));
                string rightPart;
                string leftPart;
                if (parts.Length == 3)
                {
                    // The first part is parsed into LeftOperand and the last into RightOperand
                    // further down, whatever the local names say.
                    rightPart = parts[0].Trim();
                    leftPart = parts[2].Trim();
                    // The operator is searched for in the original text with the last part
                    // removed, or the first part when the last is empty; each Replace starts again
                    // from the original expression.
                    string expr = expression;
                    if (!string.IsNullOrEmpty(rightPart))
                    {
                        expr = expression.Replace(rightPart, string.Empty);
                    }
                    if (!string.IsNullOrEmpty(leftPart))
                    {
                        expr = expression.Replace(leftPart, string.Empty);
                    }

                    // Only <=, >= and <> are accepted for three parts; anything else returns with
                    // no operator and no operands, so the instance stays invalid and unoptimized.
                    if (expr.Contains("<="))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.LessOrEquals;
                    }
                    else if (expr.Contains(">="))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.GreaterOrEquals;
                    }
                    else if (expr.Contains("<>"))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.Different;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (parts.Length == 2)
                {
                    rightPart = parts[0].Trim();
                    leftPart = parts[1].Trim();
                    string expr = expression;
                    if (!string.IsNullOrEmpty(rightPart))
                    {
                        expr = expression.Replace(rightPart, string.Empty);
                    }
                    if (!string.IsNullOrEmpty(leftPart))
                    {
                        expr = expression.Replace(leftPart, string.Empty);
                    }
                    // ':=' is tested before '=' because it contains it; when nothing matches, the
                    // constructor returns early as above.
                    if (expr.Contains(":="))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.Sets;
                    }
                    else if (expr.Contains("<"))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.Less;
                    }
                    else if (expr.Contains(">"))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.Greater;
                    }
                    else if (expr.Contains("="))
                    {
                        _binaryInstructionOperator = BinaryInstructionOperator.Equals;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // One part (no operator character) or four or more parts leave the instance
                    // unparsed.
                    return;
                }

                // An empty side stays null, which keeps IsValidBinaryInstruction false.
                if (!string.IsNullOrEmpty(rightPart))
                {
                    _leftOperand = ComposedOperand.ParseOperand(_instructionValidatorManager, rightPart);
                }
                if (!string.IsNullOrEmpty(leftPart))
                {
                    _rightOperand = ComposedOperand.ParseOperand(_instructionValidatorManager, leftPart);
                }
            }
            _instructionValidatorManager.OptimizationEngine.OptimizeInstruction(this);
        }

        #endregion

        #region Properties

        private ComposedOperand _singleOperand;
        public ComposedOperand SingleOperand
        {
            get
            {
                return _singleOperand;
            }
            set
            {
                _singleOperand = value;
            }
        }

        private readonly UnaryInstructionOperator _unaryInstructionOperator;
        public UnaryInstructionOperator UnaryInstructionOperator
        {
            get { return _unaryInstructionOperator; }
        }

        private ComposedOperand _leftOperand;
        public ComposedOperand LeftOperand
        {
            get
            {
                return _leftOperand;
            }
            set
            {
                _leftOperand = value;
            }
        }

        private ComposedOperand _rightOperand;
        public ComposedOperand RightOperand
        {
            get
            {
                return _rightOperand;
            }
            set
            {
                _rightOperand = value;
            }
        }

        private readonly bool _isBinary;
        
        private readonly BinaryInstructionOperator _binaryInstructionOperator;

        public BinaryInstructionOperator BinaryInstructionOperator
        {
            get { return _binaryInstructionOperator; }
        }

        #endregion

        private readonly string _expression;

        /// <summary>
        /// An operator missing from InstructionConstants.BinaryInstructions renders as an empty
        /// string.
        /// </summary>
        private string GetBinaryOperatorSymbol()
        {
            if (InstructionConstants.BinaryInstructions.ContainsKey(_binaryInstructionOperator))
            {
                return InstructionConstants.BinaryInstructions[_binaryInstructionOperator];
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the unary operator.
        /// </summary>
        /// <returns></returns>
        private UnaryInstructionOperator GetUnaryOperator()
        {
            // Splitting on spaces and '(' with empty entries dropped makes "KEY X" and "KEY(X)"
            // both yield KEY as the first part.
            string[] expressionParts = _expression.Trim().Split(new[] { " ", "(" }, StringSplitOptions.RemoveEmptyEntries);
            // A bare keyword with nothing after it is never unary; otherwise the first table entry
            // equal to the first part, ignoring case, wins.
            if (expressionParts.Length > 1)
            {
                Dictionary<UnaryInstructionOperatorEntity, string> unary = _instructionValidatorManager.UnaryInstructions;
                if (unary.Any(u => expressionParts[0].Equals(u.Value, StringComparison.OrdinalIgnoreCase)))
                    return unary.First(u => expressionParts[0].Equals(u.Value, StringComparison.OrdinalIgnoreCase)).Key.UnaryInstructionOperator;

                // EXCH1 to EXCH3 are matched in addition to the manager's table and all map to
                // Exchange.
                if (expressionParts[0].Equals("EXCH1", StringComparison.OrdinalIgnoreCase)
                    || expressionParts[0].Equals("EXCH2", StringComparison.OrdinalIgnoreCase)
                    || expressionParts[0].Equals("EXCH3", StringComparison.OrdinalIgnoreCase))
                {
                    return UnaryInstructionOperator.Exchange;
                }
            }
            return UnaryInstructionOperator.None;
        }
    }
}
