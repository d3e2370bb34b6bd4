using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    /// <summary>
    /// Pairs a single operand with the bracket strings around it, so the validation code can handle
    /// bracketed and plain operands the same way.
    /// </summary>
    public class MultiOperand
    {
        #region private variables

        /// <summary>
        /// The opening bracket of a multioperand
        /// </summary>
        private string _leftParentheses;


        /// <summary>
        /// The closing bracket of a multioperand
        /// </summary>
        private string _rightParentheses;
        /// <summary>
        /// Holds the wrapped operand; it is set once in the constructor and never replaced.
        /// </summary>
        private SimpleOperand _operand;

        #endregion


        #region public variables

        /// <summary>
        /// Returns the left parenthesis string of the multioperand
        /// </summary>
        public string LeftParentheses
        {
            get { return _leftParentheses; }
        }

        /// <summary>
        /// Returns the closing parenthesis of the multioperand
        /// </summary>
        public string RightParentheses
        {
            get { return _rightParentheses; }
        }

        public SimpleOperand Operand
        {
            get { return _operand; }
        }

        #endregion


        /// <summary>
        /// Setups the string representing the multioperand so that it can be factorized in the main ladder validation code
        /// </summary>
        /// <param name="operand">the operand of the multioperand</param>
        /// <param name="leftParentheses">the opening bracket of the multioperand</param>
        /// <param name="rightParentheses">the closing bracket of the multioperand</param>
        public MultiOperand(SimpleOperand operand, string leftParentheses, string rightParentheses)
        {
            this._operand = operand;
            this._leftParentheses = leftParentheses;
            this._rightParentheses = rightParentheses;
        }
    }
}
