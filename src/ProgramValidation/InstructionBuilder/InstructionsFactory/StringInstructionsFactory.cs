/*
 * Describes five string assignments as regex patterns and registers one operator entity for each:
 * CONCAT, EQUAL_STR, LENGTH, DINT_TO_ASCII and ASCII_TO_DINT. BuildRegex repeats one shape per
 * function: an optional OPER prefix, an opening brace, a destination with Write access, :=, the
 * function name and its parenthesized arguments, a closing brace, and then MemorizeRegex to store
 * the pattern. The object types chosen for the destination and arguments are what set the forms
 * apart from each other.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Building and management of the instructions ":=CONCAT", "=:EQUAL_STR", ":=LENGTH", ":=DINT_TO_ASCII" and ":=ASCII_TO_DINT" 
    /// </summary>
    public sealed class StringInstructionsFactory : InstructionsBaseFactory
    {
        #region Constructor

        public StringInstructionsFactory()
        {
            // Only InvalidateAll runs here, since the regex parts and entities are added by the
            // two overrides below.
            this.InvalidateAll();
        }

        #endregion

        protected override void BuildRegex()
        {
            // The prefix group ends in ?, so an instruction fits the pattern with or without a
            // leading OPER.
            this.AddPart(UnaryOperator, "(OPER)?", false);	
            this.AddOpenBrace();

                //Destination
                this.AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);

                //String concatenation operator
                this.AddPart(Operator1, @":=", false);
                // CONCAT works on word ranges throughout: the destination and both arguments are
                // RangeWord.
                this.AddPart(Operator2, @"CONCAT", false);
                this.AddOpenParenthesis();

                    //Parameter 1
                    this.AddPart(Operand2, ObjectType.RangeWord, ObjectAccessType.ReadWrite);
                    // The comma separates the two CONCAT arguments. The single-argument functions
                    // below add no comma.
                    this.AddComma(0);

                    //Parameter 2
                    this.AddPart(Operand3, ObjectType.RangeWord, ObjectAccessType.ReadWrite);

                this.AddCloseParenthesis();

            this.AddCloseBrace();
            this.MemorizeRegex();

            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

                //Destination
                this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);

                //Equality between strings operator
                this.AddPart(Operator1, @":=", false);
                // EQUAL_STR compares two word ranges but stores into a single word, so its
                // destination type differs from its argument types.
                this.AddPart(Operator2, @"EQUAL_STR", false);
                this.AddOpenParenthesis();

                    //String 1
                    this.AddPart(Operand2, ObjectType.RangeWord, ObjectAccessType.ReadWrite);
                    this.AddComma(0);

                    //String 2
                    this.AddPart(Operand3, ObjectType.RangeWord, ObjectAccessType.ReadWrite);

                this.AddCloseParenthesis();

            this.AddCloseBrace();
            this.MemorizeRegex();

            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

                //Destination
                this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
                this.AddPart(Operator1, @":=", false);

                // LENGTH also reads a word range into a single word, but takes only one argument.
                this.AddPart(Operator2, @"LENGTH", false);
                this.AddOpenParenthesis();

                    //String
                    this.AddPart(Operand2, ObjectType.RangeWord, ObjectAccessType.ReadWrite);

                this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();

            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

                //Destination
                this.AddPart(Operand1, ObjectType.RangeWord, ObjectAccessType.Write);
                this.AddPart(Operator1, @":=", false);

                // DINT_TO_ASCII reads a double word and stores into a word range.
                this.AddPart(Operator2, @"DINT_TO_ASCII", false);
                this.AddOpenParenthesis();

                    //Value
                    this.AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);

                this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();

            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

                //Destination
                this.AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
                this.AddPart(Operator1, @":=", false);

                // ASCII_TO_DINT goes the other way from DINT_TO_ASCII, storing into a double word,
                // and its argument is requested as ObjectType.Word.
                this.AddPart(Operator2, @"ASCII_TO_DINT", false);
                this.AddOpenParenthesis();

                    //String
                    this.AddPart(Operand2, ObjectType.Word, ObjectAccessType.ReadWrite);

                this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
            // CONCAT and EQUAL_STR are binary entities with a trailing 2, while the other three
            // are unary with a trailing 1, which matches the argument counts in the patterns
            // above. The entity names are the bare function names without :=.
            this.OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.StringConcat, "CONCAT", BaseOperatorType.FunctionWithParenthesis, 2));
            this.OperatorEntities.Add(new BinaryExpressionOperatorEntity(BinaryExpressionOperator.StringEqual, "EQUAL_STR", BaseOperatorType.FunctionWithParenthesis, 2));
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.StringLength, "LENGTH", BaseOperatorType.FunctionWithParenthesis, 1));
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.AsciiToDInt, "ASCII_TO_DINT", BaseOperatorType.FunctionWithParenthesis, 1));
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.DIntToAscii, "DINT_TO_ASCII", BaseOperatorType.FunctionWithParenthesis, 1));
        }
    }
}
