/*
 * Describes READ_FB assignments as regex patterns and registers the READ_FB operator entity. In
 * each assignment, a destination receives READ_FB applied to a second operand and a %UDF...RETW
 * reference. BuildRegex emits three patterns of the same shape that differ only in object types:
 * word, double word and float. Each pattern runs from an optional OPER prefix through a body
 * between AddOpenBrace and AddCloseBrace, then ends with MemorizeRegex.
 */
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.Patterns;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.OperatorEntities;
using JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.Enums;

namespace JaldeMex.Automation.SoMachineBasic.Business.ProgramValidation.InstructionBuilder.InstructionsFactory
{
    /// <summary>
    /// Building and management of the instruction "READ_FB" ( read indexed function block)
    /// </summary>
    public class ReadIndexedFunctionBlockFactory : InstructionsBaseFactory
    {
        public ReadIndexedFunctionBlockFactory()
        {
            // InvalidateAll is the constructor's only step, and nothing in this class calls the
            // two overrides directly.
            this.InvalidateAll();
        }

        protected override void BuildRegex()
        {
            //Word instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

            // The destination is requested with Write access and the READ_FB argument with
            // ReadWrite access. In this word case, a plain word destination pairs with a
            // WordWithAxis argument.
            this.AddPart(Operand1, ObjectType.Word, ObjectAccessType.Write);
            this.AddPart(Operator1, ":=", false);
            this.AddPart(Operator2, @"READ_FB", false);
            this.AddOpenParenthesis();

                //Parameter 2
                this.AddPart(Operand2, ObjectType.WordWithAxis, ObjectAccessType.ReadWrite);
                // After the comma, the third argument is matched by a raw pattern instead of an
                // object type, so a text such as %UDF2.RETW0 fits.
                this.AddComma(0);

                //Parameter 3
                this.AddPart(Operand3, @"%UDF\d+\.RETW\d+", false);

            this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();

            //DWord instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

            // In the double word case, the destination and the READ_FB argument are both
            // DoubleWord, unlike the word case above.
            this.AddPart(Operand1, ObjectType.DoubleWord, ObjectAccessType.Write);
            this.AddPart(Operator1, ":=", false);
            this.AddPart(Operator2, @"READ_FB", false);
            this.AddOpenParenthesis();

                //Parameter 2
                this.AddPart(Operand2, ObjectType.DoubleWord, ObjectAccessType.ReadWrite);
                this.AddComma(0);

                //Parameter 3
                this.AddPart(Operand3, @"%UDF\d+\.RETW\d+", false);

            this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();

            //Float instruction case
            this.AddPart(UnaryOperator, "(OPER)?", false);
            this.AddOpenBrace();

            // The float case follows the same shape, with Float for both the destination and the
            // READ_FB argument.
            this.AddPart(Operand1, ObjectType.Float, ObjectAccessType.Write);
            this.AddPart(Operator1, ":=", false);
            this.AddPart(Operator2, @"READ_FB", false);
            this.AddOpenParenthesis();

                //Parameter 2
                this.AddPart(Operand2, ObjectType.Float, ObjectAccessType.ReadWrite);
                this.AddComma(0);

                //Parameter 3
                this.AddPart(Operand3, @"%UDF\d+\.RETW\d+", false);

            this.AddCloseParenthesis();
            this.AddCloseBrace();
            this.MemorizeRegex();
        }

        protected override void BuildOperatorEntities()
        {
            // This single entity is added for all three patterns, and its trailing 2 equals the
            // number of arguments each pattern puts inside READ_FB's parentheses.
            this.OperatorEntities.Add(new UnaryExpressionOperatorEntity(UnaryExpressionOperator.ReadFb, "READ_FB", BaseOperatorType.FunctionWithParenthesis, 2));
        }
    }
}
