/*
 * Models one expression node that is either binary (an operator entity with a left and a right
 * ComposedOperand) or unary (an operator entity with a list of operands). It renders the node
 * either as one formatted string or as a list of tokens. The public constructors decide which
 * shape the node has, and each one first runs the private constructor so the operand list always
 * exists. ToString fills the operator entity's format string with its name and the operands' own
 * strings. ToList builds tokens by recursing through ComposedOperand.ToList, and useSymbol is only
 * passed down to the operands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using BaseOperatorType = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities.BaseOperatorType;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    /// <summary>
    /// Represents Composed expression not only composed by only one symbol or one constant.
    ///  For example it can be composed by an operator (with one or two operands)
    ///  and one or two symbols. With this class we can represent : X, x+X, x&lt;X...
    /// </summary>
    public class OperandExpression
    {
        #region Fields

        /// <summary>
        /// Set only by the binary constructor; it stays null in unary expressions.
        /// </summary>
        private readonly BinaryExpressionOperatorEntity _binaryExpressionOperatorEntity;
        private readonly ComposedOperand _leftOperand;
        private readonly ComposedOperand _rightOperand;
        private readonly UnaryExpressionOperatorEntity _unaryExpressionOperatorEntity;
        /// <summary>
        /// Holds the unary operands in the order they were given. In binary expressions it is empty
        /// rather than null.
        /// </summary>
        private readonly List<ComposedOperand> _singleOperand;

        /// <summary>
        /// Fixed at construction: true only through the binary constructor, and false in both unary
        /// ones.
        /// </summary>
        private readonly bool _isBinary;

        #endregion

        #region Properties

        public bool IsBinary
        {
            get { return _isBinary; }
        }

        public bool IsUnary
        {
            get { return !_isBinary; }
        }

        public BinaryExpressionOperatorEntity BinaryExpressionOperatorEntity
        {
            get { return _binaryExpressionOperatorEntity; }

        }

        public BinaryExpressionOperator BinaryExpressionOperator
        {
            get
            {
                // Returns None for unary expressions, so callers can compare the value without
                // checking for null.
                if (_binaryExpressionOperatorEntity == null) return BinaryExpressionOperator.None;
                return _binaryExpressionOperatorEntity.BinaryExpressionOperator;
            }
        }

        public ComposedOperand LeftOperand
        {
            get { return _leftOperand; }
        }

        public ComposedOperand RightOperand
        {
            get { return _rightOperand; }
        }

        public UnaryExpressionOperatorEntity UnaryExpressionOperatorEntity
        {
            get { return _unaryExpressionOperatorEntity; }
        }

        public UnaryExpressionOperator UnaryExpressionOperator
        {
            get
            {
                // Returns None for binary expressions, mirroring BinaryExpressionOperator.
                if (_unaryExpressionOperatorEntity == null) return UnaryExpressionOperator.None;
                return _unaryExpressionOperatorEntity.UnaryExpressionOperator;
            }
        }

        /// <summary>
        /// Exposes the field itself, so adding to the returned list changes what ToString and
        /// ToList render.
        /// </summary>
        public List<ComposedOperand> SingleOperand
        {
            get { return _singleOperand; }
        }


        #endregion

        #region Constructors

        /// <summary>
        /// Arguments are stored without checks. If either operand is null, ToString returns an
        /// empty string and ToList returns an empty list, because the unary entity is also null.
        /// </summary>
        public OperandExpression(BinaryExpressionOperatorEntity binaryExpressionOperatorEntity, ComposedOperand leftOperand, ComposedOperand rightOperand)
            : this()
        {
            _isBinary = true;
            _binaryExpressionOperatorEntity = binaryExpressionOperatorEntity;
            _leftOperand = leftOperand;
            _rightOperand = rightOperand;
        }

        public OperandExpression(UnaryExpressionOperatorEntity unaryExpressionOperatorEntity, ComposedOperand operand)
            : this()
        {
            _isBinary = false;
            _unaryExpressionOperatorEntity = unaryExpressionOperatorEntity;
            _singleOperand.Add(operand);
        }

        /// <summary>
        /// AddRange throws ArgumentNullException when operands is null, while null items are kept
        /// as they are.
        /// </summary>
        public OperandExpression(UnaryExpressionOperatorEntity unaryExpressionOperatorEntity, List<ComposedOperand> operands)
            : this()
        {
            _isBinary = false;
            _unaryExpressionOperatorEntity = unaryExpressionOperatorEntity;
            _singleOperand.AddRange(operands);
        }


        /// <summary>
        /// Chained by every public constructor so the operand list exists before Add or AddRange
        /// runs.
        /// </summary>
        private OperandExpression()
        {
            _singleOperand = new List<ComposedOperand>();
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Tries the binary shape first and then the unary cases in a fixed order. The first match
        /// wins.
        /// </summary>
        public string ToString(bool useSymbol)
        {
            if (_isBinary && _leftOperand != null && _rightOperand != null)
            {
                if (_binaryExpressionOperatorEntity.BaseOperatorType == OperatorEntities.BaseOperatorType.OperatorWithLeftAndRightOperand)
                {
                    // The name goes in as {0}, the left operand as {1} and the right operand as
                    // {2}. For example, a format "{1}{0}{2}" with name "+" and operands x and X
                    // gives "x+X".
                    return string.Format(CultureInfo.CurrentCulture, _binaryExpressionOperatorEntity.StringFormat(),
                           _binaryExpressionOperatorEntity.Name, _leftOperand.ToString(useSymbol), _rightOperand.ToString(useSymbol));
                }
                if (_binaryExpressionOperatorEntity.BaseOperatorType == OperatorEntities.BaseOperatorType.FunctionWithParenthesis)
                {
                    // A parenthesised function used as a binary expression must declare exactly
                    // two arguments, or rendering fails.
                    if (_binaryExpressionOperatorEntity.ArgumentCount != 2) throw new InvalidOperationException();
                    return string.Format(CultureInfo.CurrentCulture, _binaryExpressionOperatorEntity.StringFormat(),
                                                          _binaryExpressionOperatorEntity.Name, _leftOperand.ToString(useSymbol),
                                                          _rightOperand.ToString(useSymbol));
                }
                // Any other operator type on a complete binary expression is rejected, not
                // silently rendered.
                throw new InvalidOperationException();
            }
            if (_unaryExpressionOperatorEntity != null)
            {
                // Operators that take no argument render only their name, even if operands were
                // supplied.
                if (_unaryExpressionOperatorEntity.ArgumentCount == 0)
                    return string.Format(CultureInfo.CurrentCulture, _unaryExpressionOperatorEntity.StringFormat(), _unaryExpressionOperatorEntity.Name);
                // An Exchange operator with exactly one operand formats the name with that
                // operand. With more operands it falls through to the general case below.
                if (_unaryExpressionOperatorEntity.BaseOperatorType == BaseOperatorType.Exchange && _singleOperand.Count == 1)
                    return string.Format(CultureInfo.CurrentCulture, _unaryExpressionOperatorEntity.StringFormat(), _unaryExpressionOperatorEntity.Name, _singleOperand.First().ToString(useSymbol));
                if (_singleOperand.Any())
                {
                    // The name is always argument {0} and the operands follow it, so two operands
                    // fill {1} and {2}.
                    var arguments = new List<object> { _unaryExpressionOperatorEntity.Name };
                    arguments.AddRange(_singleOperand.Select(op => op.ToString(useSymbol)));
                    return string.Format(CultureInfo.CurrentCulture, _unaryExpressionOperatorEntity.StringFormat(),
                        arguments.ToArray());
                }
            }
            // Reached when a binary expression lacks an operand, or a unary one has no operands
            // and no zero-argument operator.
            return string.Empty;
        }

        /// <summary>
        /// Produces flat tokens rather than one string. Unlike ToString, it returns an empty list
        /// for operator types it does not handle instead of throwing.
        /// </summary>
        public List<string> ToList(bool useSymbol)
        {
            var aStringList = new List<string>();

            if (_isBinary && _leftOperand != null && _rightOperand != null)
            {
                if (_binaryExpressionOperatorEntity.BaseOperatorType == OperatorEntities.BaseOperatorType.FunctionWithParenthesis)
                {
                    if (_binaryExpressionOperatorEntity.ArgumentCount != 2)
                        throw new InvalidOperationException();
                    
                    // The opening parenthesis is attached to the name token. For a function F the
                    // result is "F(", the left tokens, ",", the right tokens, ")".
                    aStringList.Add(_binaryExpressionOperatorEntity.Name + "(");
                    aStringList.AddRange(_leftOperand.ToList(useSymbol));
                    aStringList.Add(",");
                    aStringList.AddRange(_rightOperand.ToList(useSymbol));
                    aStringList.Add(")");
                }
                else if (_binaryExpressionOperatorEntity.BaseOperatorType == OperatorEntities.BaseOperatorType.OperatorWithLeftAndRightOperand)
                {
                    // Infix order: left tokens, then the operator name, then the right tokens.
                    aStringList.AddRange(_leftOperand.ToList(useSymbol));
                    aStringList.Add(_binaryExpressionOperatorEntity.Name);
                    aStringList.AddRange(_rightOperand.ToList(useSymbol));
                }
            }
            else if (_singleOperand != null && _unaryExpressionOperatorEntity != null)
            {
                // The name comes first, followed by the operands separated by "," tokens with no
                // parentheses. Other unary operator types, including Exchange and zero-argument
                // ones, add no tokens here.
                if (_unaryExpressionOperatorEntity.BaseOperatorType == BaseOperatorType.FunctionWithoutParenthesis)
                {
                    aStringList.Add(_unaryExpressionOperatorEntity.Name);
                    for (var i = 0; i < _singleOperand.Count; i++)
                    {
                        if (i != 0) aStringList.Add(",");
                        aStringList.AddRange(_singleOperand[i].ToList(useSymbol));
                    }
                }
                else if (_unaryExpressionOperatorEntity.BaseOperatorType == BaseOperatorType.FunctionWithParenthesis)
                {
                    // Same as the previous case but enclosed as "Name(" … ")". No operands gives
                    // just "Name(" and ")".
                    aStringList.Add(_unaryExpressionOperatorEntity.Name + "(");
                    for (var i = 0; i < _singleOperand.Count; i++)
                    {
                        if (i != 0) aStringList.Add(",");
                        aStringList.AddRange(_singleOperand[i].ToList(useSymbol));
                    }
                    aStringList.Add(")");
                }
            }
            return aStringList;
        }
        #endregion

    }
}
