/*
 * Describes shift and rotate assignments of the form dest := OP(source, count), where OP is SHL,
 * SHR, ROL or ROR. BuildRegex builds two patterns, one for word objects and one for double-word
 * objects. Each has an optional OPER prefix outside braces and is closed by MemorizeRegex, and the
 * two differ only in object type and allowed count. BuildOperatorEntities registers the four
 * operators as binary expression entities written with parentheses and taking two operands, which
 * correspond to the source and count arguments.
 */
namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    #region Namespaces used
    using Enums;
    using OperatorEntities;
    using Patterns;

    #endregion

    /// <summary>
    /// Factory for Shift Instructions.
    /// </summary>
    public sealed class ShiftInstructionsFactory : InstructionsBaseFactory
    {
        #region Constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        public ShiftInstructionsFactory()
            : base()
        {
            InvalidateAll();
        }
        #endregion

        #region IInstructionsFactory Members

        /// <summary>
        /// Method building regex according to the Programming Rules.
        /// </summary>
        protected override void BuildRegex()
        {
            // Base instruction patterns
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "(SHL|SHR|ROL|ROR)", false);
            AddOpenParenthesis();
            // The destination is added with Write access and the source with ReadWrite access.
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddComma(0);
            // The count for a word is 0 to 16: [0-9] gives 0–9 and 1[0-6] gives 10–16.
            AddPart(Operand3, "([0-9]|1[0-6])", false);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // Base instruction patterns for DWORD
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            // Both operands use DoubleWord here, just as both use Word in the first form.
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "(SHL|SHR|ROL|ROR)", false);
            AddOpenParenthesis();
            
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddComma(0);
            // The count for a double word is 0 to 32: [0-2]?[0-9] covers 0–29, also with a leading
            // zero as in 07, and 3[0-2] covers 30–32.
            AddPart(Operand3, "([0-2]?[0-9]|3[0-2])", false);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

        }

        /// <summary>
        /// Method building the Solver Operators.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Function SHL
            OperatorEntities.Add(
                new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Shl,
                                   "SHL", BaseOperatorType.FunctionWithParenthesis, 2));

            // Function SHR
            OperatorEntities.Add(
                new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Shr,
                                   "SHR", BaseOperatorType.FunctionWithParenthesis, 2));

            // Function ROL
            OperatorEntities.Add(
                new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Rol,
                                   "ROL", BaseOperatorType.FunctionWithParenthesis, 2));

            // Function ROR
            OperatorEntities.Add(
                new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Ror,
                                   "ROR", BaseOperatorType.FunctionWithParenthesis, 2));
        }

        #endregion
    }
}
