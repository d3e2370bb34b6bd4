/*
 * Describes, as ordered regex parts, the instruction forms in which a conversion or
 * bit-manipulation function result is assigned to a destination operand, and registers an operator
 * entity for each function name those forms use. BuildRegex builds every form in the same order:
 * an optional OPER prefix, an opening brace, a typed destination with Write access, the :=
 * operator, the function name, parenthesised source operands with ReadWrite access, a closing
 * brace, and finally MemorizeRegex. BuildOperatorEntities pairs each function name with an enum
 * value, a call style and an argument count. Neither override is called in this class;
 * InstructionsBaseFactory decides when they run.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Sealed, so the set of forms is fixed by the two overrides below. Every function name used in
    /// a BuildRegex form has an entity in BuildOperatorEntities, so a new form with a new name
    /// needs an entry in both methods.
    /// </summary>
    public sealed class UnaryConversionInstructionsFactory : InstructionsBaseFactory
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="UnaryConversionInstructionsFactory"/> class.
        /// </summary>        
        public UnaryConversionInstructionsFactory()
        {
            // InvalidateAll is the constructor's only step; no regex part or entity is built here
            // directly.
            this.InvalidateAll();
        }

        protected override void BuildRegex()
        {
            // The (OPER)? prefix is optional, so each form accepts the instruction with or without
            // a leading OPER. Literal parts in this file always pass false, while typed operands
            // take an ObjectType and an ObjectAccessType instead.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            // The ROUND destination is a RangeWord rather than a plain Word. Only destinations get
            // Write access; every source operand in this file gets ReadWrite.
            AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"ROUND", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddComma(0);
            // The second ROUND argument is the character class [1-8], so it takes one digit from 1
            // to 8. ROUND(x, 3) fits, while 0 or 9 do not. Unlike the other operands it carries no
            // ObjectType.
            AddPart(Operand3, @"[1-8]", false);
            AddCloseParenthesis();
            AddCloseBrace();
            // Closes the ROUND form, so the parts added next start the CONCATW form.
            MemorizeRegex();

            // CONCATW writes a DoubleWord from two Word sources separated by a comma. It is one of
            // only two forms with a second argument.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"CONCATW", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddComma(0);
            AddPart(Operand3, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // NOT is the only form here whose source and destination are both plain Word with a
            // single fixed name.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"NOT", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // ASCII_TO_FLOAT reads a single Word source and writes a Float. Its counterpart
            // FLOAT_TO_ASCII writes a RangeWord instead.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"ASCII_TO_FLOAT", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // The text-producing forms, FLOAT_TO_ASCII here and INT_TO_ASCII below, take a
            // RangeWord destination. The ASCII_TO_FLOAT and ASCII_TO_INT forms read only a Word
            // source.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"FLOAT_TO_ASCII", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"ASCII_TO_INT", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"INT_TO_ASCII", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // INT_TO_REAL and DINT_TO_REAL both write a Float. The source type decides which name
            // is accepted: Word here, DoubleWord in the next form.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"INT_TO_REAL", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"DINT_TO_REAL", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // REAL_TO_INT and REAL_TO_DINT mirror the previous pair. Both read a Float, and they
            // write a Word and a DoubleWord respectively.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"REAL_TO_INT", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"REAL_TO_DINT", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // The alternation (LW|HW) lets one form accept both names, each reading a DoubleWord
            // and writing a Word. BuildOperatorEntities still registers LW and HW as separate
            // entities.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"(LW|HW)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // DWORD runs the other way from LW and HW: it reads a Word and writes a DoubleWord.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"DWORD", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // DEG_TO_RAD and RAD_TO_DEG share one form with Float on both sides.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"(DEG_TO_RAD|RAD_TO_DEG)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // BTI and ITB appear in two forms, this Word-to-Word one and the
            // DoubleWord-to-DoubleWord one after it. Neither form accepts a Word on one side and a
            // DoubleWord on the other.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"(BTI|ITB)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"(BTI|ITB)", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();

            // SWAP is the only form whose source is a RangeWord, and it writes a RangeWord as
            // well.
            AddPart(UnaryOperator, @"(OPER)?", false);
            AddOpenBrace();
            AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);
            AddPart(Operator1, @":=", false);
            AddPart(Operator2, @"SWAP", false);
            AddOpenParenthesis();
            AddPart(Operand2, ObjectType.RangeWord, ObjectAccessType.ReadWrite);
            AddCloseParenthesis();
            AddCloseBrace();
            MemorizeRegex();
        }

        /// <summary>
        /// Entities are listed separately from the patterns. Each alternative inside one regex,
        /// such as LW and HW, gets its own entry here.
        /// </summary>
        protected override void BuildOperatorEntities()
        {
            // Each single-source name is a UnaryExpressionOperatorEntity using
            // FunctionWithParenthesis with an argument count of 1. That matches the one
            // parenthesised source in its form.
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Not, "NOT", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.AsciiToFloat, "ASCII_TO_FLOAT", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.FloatToAscii, "FLOAT_TO_ASCII", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.AsciiToInt, "ASCII_TO_INT", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.IntToAscii, "INT_TO_ASCII", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.IntToReal, "INT_TO_REAL", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.DIntToReal, "DINT_TO_REAL", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.RealToInt, "REAL_TO_INT", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.RealToDInt, "REAL_TO_DINT", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Lw, "LW", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Hw, "HW", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Dword, "DWORD", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.DegToRad, "DEG_TO_RAD", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.RadToDeg, "RAD_TO_DEG", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Bti, "BTI", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Itb, "ITB", BaseOperatorType.FunctionWithParenthesis, 1));
            OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.Swap, "SWAP", BaseOperatorType.FunctionWithParenthesis, 1));
            // ROUND and CONCATW are the forms that use a comma and a second argument. They are
            // therefore registered as BinaryExpressionOperatorEntity with a count of 2, not as
            // unary entries.
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.Round, "ROUND", BaseOperatorType.FunctionWithParenthesis, 2));
            OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.ConcatW, "CONCATW", BaseOperatorType.FunctionWithParenthesis, 2));
        }
    }
}
