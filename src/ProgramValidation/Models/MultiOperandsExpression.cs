/*
 * Splits the expression of a multi-operand IL instruction into tokens and records whether every
 * token was recognised. Tokens are held in one list as BinaryExpressionOperator values,
 * SimpleOperand objects, or raw strings for parentheses and unrecognised parts. The Contains
 * methods inspect only the operand tokens, and ToString(bool) rebuilds the text from the tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Automation.SoMachineBasic.Business.Helpers.Escapes;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    public class MultiOperandsExpression
    {
        #region Atribute



        /// <summary>
        /// Holds operator enums, SimpleOperand objects and raw strings; never null, even when
        /// parsing fails.
        /// </summary>
        private readonly List<object> _items;
        private readonly bool _isValid;
        #endregion
        #region Property
        public bool IsValid { get { return _isValid; } }
        #endregion


        #region Constructor

        /// <summary>
        /// Build and validate the expression of the ILMultiOpCall instruction
        /// </summary>
        public MultiOperandsExpression(string expression)
        {
            // Tokens read before a bad part are kept, so the query methods still work on an
            // invalid expression.
            _isValid = TryParse(expression, out _items);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Like the other Contains methods, it ignores operators and raw strings.
        /// </summary>
        public bool ContainsValues()
        {
            return _items.Any(item => item is SimpleOperand && ((item as SimpleOperand).IsValue == true));
        }

        public bool ContainsVariables()
        {
            return _items.Any(item => item is SimpleOperand && ((item as SimpleOperand).IsVariable == true));
        }

        public bool ContainsSymbols()
        {
            return _items.Any(item => item is SimpleOperand && ((item as SimpleOperand).IsSymbol == true));
        }

        public bool ContainsBlks()
        {
            return _items.Any(item => item is SimpleOperand && ((item as SimpleOperand).IsFunctionBlock == true));
        }

        /// <summary>
        /// Joins tokens with single spaces. Operators are printed through
        /// InstructionConstants.BinaryOperators and operands through
        /// SimpleOperand.ToString(useSymbol), and the trailing space is trimmed. Items of any other
        /// kind are skipped.
        /// </summary>
        public string ToString(bool useSymbol)
        {
            string exp = string.Empty;
            foreach (var item in _items)
            {
                if(item is string)
                {
                    exp = exp + item + " ";
                    continue;
                }
                if(item is SimpleOperand)
                {
                    exp = exp + (item as SimpleOperand).ToString(useSymbol) + " ";
                    continue;
                }
                if(item is BinaryExpressionOperator)
                {
                    exp = exp + InstructionConstants.BinaryOperators[(BinaryExpressionOperator)item] + " ";
                    continue;
                }
            }

            return exp.Trim();
        }

        /// <summary>
        /// Returns false with an empty list for null or empty input. Otherwise every
        /// space-separated part is tried first as an exact operator, then as a valid operand, and
        /// is finally kept as a raw string. Any raw string other than a parenthesis makes the
        /// result false, but parsing continues to the end.
        /// </summary>
        public static bool TryParse(string expression, out List<object> elts)
        {
            bool isValid = true;
            string[] splitter = { " " };

            // Binary expressions
            Dictionary<string, BinaryExpressionOperator> binaries =
                new Dictionary<string, BinaryExpressionOperator>
                {
                    {"*",   BinaryExpressionOperator.Times},
                    {"/",   BinaryExpressionOperator.Divide},
                    {"+",   BinaryExpressionOperator.Plus},
                    {"-",   BinaryExpressionOperator.Minus},
                    {"REM", BinaryExpressionOperator.Remainder}
                };

            elts = new List<object>();

            if (string.IsNullOrEmpty(expression))
                return false;

            // Upper-casing lets "rem" match the REM key and makes the tokens stored for operands
            // upper case.
            string multiOp = expression.ToUpperInvariant().Trim();

            // Handle parentheses
            multiOp = multiOp.Replace("(", " ( ");
            // Padding parentheses with spaces turns them into separate tokens, e.g. "(A+B)"
            // becomes " ( A+B ) " before operators are handled.
            multiOp = multiOp.Replace(")", " ) ");

            // Escape operators
            foreach (KeyValuePair<string, BinaryExpressionOperator> binary in binaries)
            {
                // The text passes through EscapeManager once for each operator key before
                // splitting on spaces.
                multiOp = EscapeManager.Instance.Escape(multiOp, binary.Key);
            }

            string[] parts = multiOp.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            bool found;
            foreach (string part in parts)
            {
                found = false;
                // Check operator
                foreach (KeyValuePair<string, BinaryExpressionOperator> binary in binaries)
                {
                    if (binary.Key.Equals(part))
                    {
                        elts.Add(binary.Value);
                        found = true;
                        break;
                    }
                }
                // Check operand
                if (!found)
                {
                    // The validator manager is fetched from the service locator for each part that
                    // is not an operator.
                    SimpleOperand operand = SimpleOperand.ParseOperand(Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IInstructionValidatorManager>(), part);
                    if (operand.IsValid)
                    {
                        elts.Add(operand);
                        found = true;
                    }
                }

                // Check parentheses
                if (!found)
                {
                    // A part that is neither an operator nor a valid operand is acceptable only if
                    // it is a parenthesis; it is kept either way.
                    if ((!part.Equals("(")) && (!part.Equals(")")))
                    {
                        isValid = false;
                    }
                    elts.Add(part);
                }
            }
            return isValid;
        }

        #endregion

    }
}
