/*
 * Describes the table and array functions (FIND_EQR/GTR/LTR, EQUAL_ARR, OCCUR_ARR, LKUP,
 * SUM/MAX/MIN_ARR and MEAN) so that program lines using them can be validated. BuildRegex
 * assembles one pattern per allowed operand-type combination. Each pattern is a run of AddPart and
 * bracket calls ending in MemorizeRegex, so a new block starts only after the previous one has
 * been memorized. BuildOperatorEntities maps each function name to an expression operator and the
 * number of arguments it takes inside its parentheses.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using P = JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Factory for Table instructions.
    /// </summary>
    public sealed class TableInstructionsFactory : InstructionsBaseFactory
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TableInstructionsFactory()
        {
            // Calls the base class's InvalidateAll when the factory is constructed.
            InvalidateAll();
        }

        #endregion

        #region Implementation of InstructionsBaseFactory

        /// <summary>
        /// Builds the regular expressions for an instruction.
        /// </summary>
        protected override void BuildRegex()
        {
            // Every pattern has the same shape: an optional OPER prefix, then inside braces a
            // result operand, ":=", the function name and its parenthesised arguments. This first
            // pattern is a Word result of FIND over a double-word range and a double-word value.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            // A single alternation covers all three search variants, so EQR, GTR and LTR accept
            // exactly the same operand types.
            AddPart(Operator2, "FIND_(EQR|GTR|LTR)", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeDoubleWord, P.ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.DoubleWord, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // Float form of the search: a float range searched with a float value. The result is
            // still a Word, as in the double-word form.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "FIND_(EQR|GTR|LTR)", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeFloat, P.ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.Float, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // EQUAL_ARR takes two ranges of the same type. Mixing a double-word range with a float
            // range matches neither this pattern nor the next one.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "EQUAL_ARR", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeDoubleWord, P.ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.RangeDoubleWord, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // Float form of EQUAL_ARR, with both ranges float and a Word result.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "EQUAL_ARR", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeFloat, P.ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.RangeFloat, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // OCCUR_ARR takes a range plus a single value of the same element type, like FIND, and
            // returns a Word.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "OCCUR_ARR", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeDoubleWord, P.ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.DoubleWord, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // Float form of OCCUR_ARR.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "OCCUR_ARR", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeFloat, P.ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.Float, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // LKUP differs from the other two-argument functions: neither argument is a range. The
            // first argument is a Float with Write access and the second is a Word.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Word, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "LKUP", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.Float, P.ObjectAccessType.Write);
            AddComma(0);
            AddPart(Operand3, P.ObjectType.Word, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // SUM, MAX and MIN take one range argument. The result type follows the element type,
            // so a double-word range needs a DoubleWord result here.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.DoubleWord, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, @"(SUM|MAX|MIN)_ARR", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeDoubleWord, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // Float form of SUM, MAX and MIN: a float range needs a Float result.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Float, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, @"(SUM|MAX|MIN)_ARR", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeFloat, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // MEAN has only this float form. A MEAN over a double-word range matches no pattern in
            // this factory.
            AddPart(UnaryOperator, "(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, P.ObjectType.Float, P.ObjectAccessType.Write);
            AddPart(Operator1, ":=", false);
            AddPart(Operator2, "MEAN", false);
            AddOpenParenthesis();
            AddPart(Operand2, P.ObjectType.RangeFloat, P.ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();
        }

        /// <summary>
        /// Builds list of operator entities.
        /// The new list will contain all the entities defined in this Instructions Factory
        /// that will be checked first (called "head entities") and all entities defined in the "base" Instructions Factory.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // The name strings must match the function texts accepted in BuildRegex. The trailing
            // count equals the number of comma-separated arguments in the matching pattern: 2 for
            // the binary entities and 1 for the unary ones.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Equal, "EQUAL_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
            // FIND_(EQR|GTR|LTR) is one alternation in the patterns, but each name gets its own
            // entity because each maps to a different BinaryExpressionOperator value.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.FirstEqual, "FIND_EQR", BaseOperatorType.FunctionWithParenthesis, 2));
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.FirstGreater, "FIND_GTR", BaseOperatorType.FunctionWithParenthesis, 2));
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.FirstLess, "FIND_LTR", BaseOperatorType.FunctionWithParenthesis, 2));
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Occurrences, "OCCUR_ARR", BaseOperatorType.FunctionWithParenthesis, 2));
            // LKUP is registered as the Interpolate operator with two arguments, matching the two
            // operands in its pattern.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Interpolate, "LKUP", BaseOperatorType.FunctionWithParenthesis, 2));
            // The (SUM|MAX|MIN)_ARR alternation is likewise split into three unary entities, one
            // per UnaryExpressionOperator value.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Sum, "SUM_ARR", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Maximum, "MAX_ARR", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Minimum, "MIN_ARR", BaseOperatorType.FunctionWithParenthesis, 1));
            // MEAN is unary with one argument, matching its single-range pattern.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Mean, "MEAN", BaseOperatorType.FunctionWithParenthesis, 1));
        }

        #endregion
    }
}
