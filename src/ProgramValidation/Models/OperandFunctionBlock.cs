/*
 * Holds a function block operand as a base name with an optional extension, and prints it in
 * dotted form.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Models
{
    public class OperandFunctionBlock
    /// <summary>
    /// This class handles function block operands
    /// </summary>
    {
        private readonly string _baseVariable;
        private readonly string _extension;
        /// <summary>
        /// Set by whichever constructor is used, so callers test this flag rather than _extension,
        /// which stays null in the one-argument form.
        /// </summary>
        private readonly bool _hasExtension;


        public string BaseVariable
        {
            get { return _baseVariable; }
        }


        public string Extension
        {
            get { return _extension; }
        }


        public bool HasExtension
        {
            get { return _hasExtension; }
        }


        public OperandFunctionBlock(string baseVariable)
        {
            _baseVariable = baseVariable;
            _hasExtension = false;
        }


        public OperandFunctionBlock(string baseVariable, string extension)
        {
            _baseVariable = baseVariable;
            _extension = extension;
            _hasExtension = true;
        }


        public override string ToString()
        {
            // Example: base X1 with extension V gives X1.V, and without an extension only X1 is
            // returned.
            return _hasExtension ? string.Format("{0}.{1}", _baseVariable, _extension) : _baseVariable;
        }
    }
}
