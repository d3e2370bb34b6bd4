/*
 * Turns an expression's text and its operand strings into a typed model. The text is kept
 * unchanged and returned by ToString. Each operand string is converted once, in the constructor,
 * into a SimpleOperand of the first kind it parses as, and Operands keeps them in input order.
 */
using System.Collections.Generic;
using System.Globalization;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    public class ArithmeticExpression
    /// <summary>
    /// This class handles arithmetic expressions.
    /// </summary>
    {
        private readonly string _expression;
        /// <summary>
        /// Filled only by the constructor, with one entry per input string, duplicates included.
        /// </summary>
        private readonly List<SimpleOperand> _operands;


        public List<SimpleOperand> Operands
        {
            get { return _operands; }
        }


        public ArithmeticExpression(string expression, IEnumerable<string> operands)
        {
            _expression = expression;

            _operands = new List<SimpleOperand>();
            // Order matters: "1" becomes an int, not a bool, because bool.TryParse accepts only
            // true/false text. "1,000" fails the int parse because NumberStyles.Integer allows no
            // thousands separator, so it becomes the float 1000.
            foreach (var strOperand in operands)
            {
                SimpleOperand operand;

                bool boolean;
                int entier;
                float reel;

                if (bool.TryParse(strOperand, out boolean))
                {
                    operand = new SimpleOperand(boolean);
                }
                else if (int.TryParse(strOperand, NumberStyles.Integer, CultureInfo.InvariantCulture, out entier))
                {
                    operand = new SimpleOperand(entier);
                }
                else if (
                    float.TryParse(strOperand, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out reel))
                {
                    operand = new SimpleOperand(reel);
                }
                else if (Utils.IsStrings(strOperand))
                {
                    operand = new SimpleOperand(strOperand);
                }
                else
                {
                    // Anything else, such as abc when Utils.IsStrings rejects it, is stored
                    // upper-cased with the invariant culture, so abc becomes ABC.
                    operand = new SimpleOperand(strOperand.ToUpperInvariant());
                }

                _operands.Add(operand);
            }
        }


        public virtual string ToString()
        {
            return _expression;
        }
    }
}
