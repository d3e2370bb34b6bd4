/*
 * Holds the outcome of parsing an arithmetic expression: the operand strings found and an error
 * message.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    using System.Collections.Generic;

    public class ArithmeticExpressionParsingResult
    {
        private readonly List<string> _operands;

        private string _error;

        public ArithmeticExpressionParsingResult()
        {
            // The list is created once and has no setter, so callers add operands to it rather
            // than replacing it; Error stays null until set.
            _operands = new List<string>();
        }

        public List<string> Operands
        {
            get
            {
                return _operands;
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }

            set
            {
                _error = value;
            }
        }
    }
}
