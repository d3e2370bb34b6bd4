/*
 * Defines one-operand and function-style instructions: EXPT, SQRT, ABS, LOG, EXP, LN, TRUNC, INC
 * and DEC. BuildRegex builds six patterns, each inside the optional OPER prefix and braces and
 * closed by MemorizeRegex, and each one fixes which object types may sit on the target and the
 * argument. BuildOperatorEntities adds an entity for each symbol, and the trailing count in each
 * matches the number of operands its pattern takes.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// InstructionsFactory for Arithmetical Instructions.
    /// </summary>
    public sealed class UnaryArithmeticInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnaryArithmeticInstructionsFactory"/> class.
        /// </summary>
        public UnaryArithmeticInstructionsFactory()
        {  
            // The constructor only calls the inherited InvalidateAll and calls neither build
            // method.
            InvalidateAll();
        }

        #region protected Method

        #region Regex
        /// <summary>
        /// Builds regex 
        /// </summary>
        protected override void BuildRegex()
        {
            // EXPT pattern: a writable Float target receives EXPT applied to a Float base and a
            // Word exponent.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "EXPT", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            // The comma separates the Float and Word arguments of EXPT, and it is the only
            // AddComma call in these factories.
            AddComma(0);
            AddPart(Operand3, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // SQRT and ABS on Word need the target and the argument to be the same type, and the
            // next pattern repeats this for DoubleWord.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "(SQRT|ABS)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "(SQRT|ABS)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // Float is the only type that accepts LOG, EXP and LN as well as SQRT and ABS.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            // EXP comes before LN among the alternatives, and EXPT is not one of them because it
            // has its own pattern above.
            AddPart(Operator2, "(SQRT|ABS|LOG|EXP|LN)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // The INC/DEC pattern has no Operand1 and no ":=": the operator comes right after the
            // opening brace and acts on the operand in place.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operator1, "(INC|DEC)", false);
            // The operand slot takes both a writable Word part and a writable DoubleWord part, so
            // INC and DEC apply to either type.
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            // TRUNC may write to a Float or a DoubleWord target, but its argument must be a Float.
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "TRUNC", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();
        }
        #endregion Regex

        #region Operator Entities
        /// <summary>
        /// Builds operator entities.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // INC and DEC use FunctionWithoutParenthesis, which fits a pattern that has no
            // AddOpenParenthesis.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Increment, "INC",
                BaseOperatorType.FunctionWithoutParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Decrement, "DEC",
                BaseOperatorType.FunctionWithoutParenthesis, 1));

            // INC and DEC are each added a second time as instruction entities, with the same
            // symbol, operator type and count as the expression entities above.
            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.Increment, "INC",
                BaseOperatorType.FunctionWithoutParenthesis, 1));

            OperatorEntities.Add(new UnaryInstructionOperatorEntity(UnaryInstructionOperator.Decrement, "DEC",
                BaseOperatorType.FunctionWithoutParenthesis, 1));

            // SQRT through EXP are FunctionWithParenthesis with count 1, which matches the single
            // operand each pattern puts inside the parentheses.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Sqrt, "SQRT",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Abs, "ABS",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Trunc, "TRUNC",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Log, "LOG",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Ln, "LN",
                BaseOperatorType.FunctionWithParenthesis, 1));

            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Exp, "EXP",
                BaseOperatorType.FunctionWithParenthesis, 1));

            // EXPT is a BinaryExpressionOperatorEntity with count 2 because its pattern takes two
            // arguments separated by the comma.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Power, "EXPT",
                BaseOperatorType.FunctionWithParenthesis, 2));
        }
        #endregion Operator Entities

        #endregion Protected Method
    }
}
